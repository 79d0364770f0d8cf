// The start: plays Unity's part on the stand-in engine. Arguments: the night to start (as the main
// menu sets it) and a seed for Random. Then each typed line is mapped to what the game's buttons
// and dev console call; end of input ends the run.
using System;
using System.Globalization;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Util.DevCon;

namespace ZenleVia.FiveNightsHosBengansMormor.Example
{
	/// <summary>
	/// Runs in the scene's place: the command-line arguments set up a seeded night, then each typed
	/// line becomes one of the calls the game's buttons or dev console make.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			// int.Parse throws on a non-number argument, which ends the run before any scene is
			// loaded.
			int night = args.Length > 0 ? int.Parse(args[0]) : 0;
			int seed = args.Length > 1 ? int.Parse(args[1]) : Environment.TickCount;
			Console.WriteLine($"Night {night}, seed {seed}.");
			// Seeding comes before HouseScene.Load so that any draw in the first frame, which Load
			// runs, already uses this seed; passing the printed seed back in repeats a run.
			UnityEngine.Random.InitState(seed);
			HouseScene.Load(night, Console.WriteLine);

			string line;
			// Console.ReadLine gives null at end of input, which ends the loop and the run.
			while ((line = Console.ReadLine()) != null)
			{
				// The echo keeps each typed command in the transcript just before the event lines
				// it causes.
				Console.WriteLine($"> {line}");
				Handle(line.Trim());
			}
		}

		private static void Handle(string line)
		{
			FNHBMManager manager = FNHBMManager.Instance;
			CameraManager cameras = CameraManager.Instance;
			// Only the second word is read as the argument, so any words after it are ignored by
			// the built-in commands.
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string argument = words.Length > 1 ? words[1] : "";
			switch (words.Length > 0 ? words[0].ToLowerInvariant() : "")
			{
				case "":
					break;
				case "left":
					manager.ToggleLeftDoor();
					break;
				case "right":
					manager.ToggleRightDoor();
					break;
				case "desk":
					cameras.SwitchCamera(cameras.DeskCameraEntry);
					break;
				case "monitor":
					cameras.SwitchCamera(cameras.MonitorCameraEntry);
					break;
				case "cam":
					// HouseScene.Cameras compares names ignoring case, so "cam kitchen" finds
					// Kitchen; a missing argument looks up "" and finds nothing.
					if (HouseScene.Cameras.TryGetValue(argument, out CameraEntry camera)) cameras.SwitchCamera(camera);
					else Console.WriteLine($"No camera in '{argument}'.");
					break;
				case "wait":
					// The invariant culture makes "0.5" parse whatever the locale. Wait rounds to
					// whole 0.1-second frames, so "wait 3" runs 30 frames and "wait 0.04" runs
					// none.
					if (float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) HouseScene.Wait(seconds);
					else Console.WriteLine("Usage: wait <seconds>");
					break;
				case "restart":
					manager.RestartCurrentNight();
					break;
				case "night":
					if (int.TryParse(argument, out int number)) manager.StartNight(number);
					else Console.WriteLine("Usage: night <n>");
					break;
				case "status":
					Console.WriteLine($"Night {manager.CurrentNight}, hour {manager.CurrentHour}, power {manager.Power.ToString("F1", CultureInfo.InvariantCulture)}, usage {manager.CurrentUsage}, " +
						$"left door {(manager.LeftDoorOpen ? "open" : "closed")}, right door {(manager.RightDoorOpen ? "open" : "closed")}, camera {cameras.CurrentEntry.name}");
					foreach (var entity in manager.GetEntities())
						Console.WriteLine($"  {entity.Name} in {entity.CurrentRoom.Name}, threat {entity.ThreatLevel}");
					break;
				default:
					// Any other first word passes the whole trimmed line to DevConsole, which
					// matches [ConsoleCommand] names ignoring case and reports an unknown name
					// itself.
					DevConsole.Execute(line);
					break;
			}
		}
	}
}
