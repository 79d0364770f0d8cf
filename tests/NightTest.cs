using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ZenleVia.FiveNightsHosBengansMormor;
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.FiveNightsHosBengansMormor.Example;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Util.DevCon;

// The engine's state is static: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenleVia.FiveNightsHosBengansMormor.Tests
{
	/// <summary>
	/// Loads the example's house scene with a fixed seed and keeps the lines the example prints for
	/// the manager's events.
	/// </summary>
	public abstract class NightTest : IDisposable
	{
		protected readonly List<string> Events = new();

		protected static FNHBMManager Manager => FNHBMManager.Instance;

		protected void Start(int night)
		{
			UnityEngine.Random.InitState(1);
			HouseScene.Load(night, Events.Add);
		}

		protected static void Wait(float seconds) => HouseScene.Wait(seconds);

		protected static MapNode Room(string name) => Manager.GameMap[name];

		protected static Entity Entity(string name) => Manager.GetEntities().Single(entity => entity.Name == name);

		protected static List<(string Message, bool Success)> Console(string line) => DevConsole.Execute(line);

		protected static void Calm(params string[] entityNames)
		{
			foreach (string name in entityNames) Console($"SetThreatLevel {name} 0");
		}

		/// <summary>
		/// "desk", "monitor" or a room's camera, as the buttons switch them.
		/// </summary>
		protected static void Camera(string view)
		{
			CameraManager cameras = CameraManager.Instance;
			cameras.SwitchCamera(view == "desk" ? cameras.DeskCameraEntry : view == "monitor" ? cameras.MonitorCameraEntry : HouseScene.Cameras[view]);
		}

		public void Dispose() => Engine.UnloadScene();
	}
}
