// The example's scene: what Unity's scene file and the game's assets would hold, built in code on
// the stand-in engine. The start and the tests load it.
using System;
using System.Collections.Generic;
using UnityEngine;
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.FiveNightsHosBengansMormor.Managers;

namespace ZenleVia.FiveNightsHosBengansMormor.Example
{
	public static class HouseScene
	{
		/// <summary>
		/// Game time per frame.
		/// </summary>
		public const float FrameSeconds = 0.1f;

		private static readonly string[] Rooms =
		{
			"BedroomDoorLeft", "BedroomDoorRight", "LeftCorridorNear", "LeftCorridorFar", "RightCorridorNear", "RightCorridorFar",
			"LivingRoom", "Hall", "Bathroom", "MormorsBedroom", "Kitchen", "FrontPorch", "DiningRoom", "Garage"
		};

		/// <summary>
		/// The loaded scene's room cameras, each named after its room.
		/// </summary>
		public static Dictionary<string, CameraEntry> Cameras { get; } = new(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Loads the scene with night as FNHBMManager.InitialNight (as the main menu sets it), hands
		/// each event the manager raises to announce as a line, and runs the first frame, in which
		/// the night starts.
		/// </summary>
		public static void Load(int night, Action<string> announce)
		{
			FNHBMManager.InitialNight = night;
			Engine.LoadScene(Build);
			Announce(FNHBMManager.Instance, announce);
			Engine.Frame(FrameSeconds);
		}

		public static void Wait(float seconds) => Engine.Run(seconds, FrameSeconds);

		private static void Build()
		{
			var cameras = new GameObject("CameraManager").AddComponent<CameraManager>();
			Engine.SetSerializedField(cameras, nameof(CameraManager.DeskCameraEntry), new GameObject("Desk").AddComponent<CameraEntry>());
			Engine.SetSerializedField(cameras, nameof(CameraManager.MonitorCameraEntry), new GameObject("Monitor").AddComponent<CameraEntry>());
			Cameras.Clear();
			foreach (string room in Rooms) Cameras[room] = new GameObject(room).AddComponent<CameraEntry>();

			var manager = new GameObject("FNHBMManager").AddComponent<FNHBMManager>();
			Engine.SetSerializedField(manager, "leftDoor", new GameObject("LeftDoor").AddComponent<Door>());
			Engine.SetSerializedField(manager, "rightDoor", new GameObject("RightDoor").AddComponent<Door>());
			Engine.SetSerializedField(manager, "nights", Nights());
		}

		/// <summary>
		/// Night 0: the wanderer alone. Night 1: all four, their threat rising through the night.
		/// </summary>
		private static NightEntry[] Nights()
		{
			var wanderer = Define<EntityDefinition>("Wanderer", "Garage", "Bathroom");
			return new[]
			{
				new NightEntry { Hours = 6, HourDurationSeconds = 30f, Entities = new[] { Entry(wanderer, 10) } },
				new NightEntry
				{
					Hours = 6,
					HourDurationSeconds = 90f,
					Entities = new[]
					{
						Entry(wanderer, 3, (4, 8)),
						Entry(Define<AimoDefinition>("Aimo", "DiningRoom"), 2, (3, 6)),
						Entry(Define<BenganDefinition>("Bengan", "Hall"), 5, (4, 12)),
						Entry(Define<HermelinDefinition>("Hermelin", "MormorsBedroom"), 1)
					}
				}
			};
		}

		private static T Define<T>(string name, string startRoom, params string[] forbiddenRooms) where T : EntityDefinition
		{
			var definition = ScriptableObject.CreateInstance<T>();
			Engine.SetSerializedField(definition, nameof(EntityDefinition.EntityName), name);
			Engine.SetSerializedField(definition, nameof(EntityDefinition.StartRoomName), startRoom);
			Engine.SetSerializedField(definition, nameof(EntityDefinition.ForbiddenRooms), forbiddenRooms);
			return definition;
		}

		private static EntityEntry Entry(EntityDefinition definition, int aggressiveness, params (int Hour, int Level)[] increases)
		{
			return new EntityEntry
			{
				Definition = definition,
				Aggressiveness = aggressiveness,
				AggressivenessIncreases = Array.ConvertAll(increases, increase => new EntityEntry.AggressivenessIncreaseEntry { Hour = increase.Hour, NewBaseAggressiveness = increase.Level })
			};
		}

		private static void Announce(FNHBMManager manager, Action<string> announce)
		{
			manager.OnEntityMoved += (entity, from, to, isQuiet) => announce($"[moved] {entity.Name}: {from?.Name} -> {to.Name}{(isQuiet ? " (quiet)" : "")}");
			manager.OnEntityBlocked += entity => announce($"[blocked] {entity.Name}");
			manager.OnEntityJumpscared += entity => announce($"[jumpscare] {entity.Name}");
			manager.OnBenganRunTriggered += (bengan, attackLeft, runDuration, visualConfirm) =>
				announce($"[bengan run] {bengan.Name} from the {(attackLeft ? "left" : "right")} in {runDuration}s{(visualConfirm ? ", seen" : "")}");
			manager.OnEntityStateUpdated += (entity, state) => announce($"[state] {entity?.Name} stage {state}");
			manager.OnRandomSoundEffectTriggered += (sounds, node) => announce($"[sound] in {node.Name}");
			manager.OnHourChanged += hour => announce($"[hour] {hour}");
			manager.OnNightStarted += () => announce($"[night started] {manager.CurrentNight}");
			manager.OnNightEnded += () => announce($"[night ended] {manager.CurrentNight}");
			manager.OnPowerDepleted += () => announce("[power depleted]");
			manager.OnUsageChanged += usage => announce($"[usage] {usage}");
		}
	}
}
