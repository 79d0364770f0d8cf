// Stand-in for the Unity engine's own part, which cannot run here; the example and the tests call it
// in Unity's place. It loads a scene built in code, sends the behaviours their messages by
// reflection as Unity does, runs frames of game time with their coroutines, and sets serialized
// fields as Unity's loader does. Its state is static: one scene at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private static readonly List<GameObject> objects = new();
		private static readonly List<MonoBehaviour> behaviours = new();
		private static readonly HashSet<MonoBehaviour> enabled = new();
		private static readonly HashSet<MonoBehaviour> started = new();
		private static readonly List<Coroutine> coroutines = new();
		private static bool loading;
		private static int frame;
		private static double time;

		/// <summary>
		/// The scene the game last asked SceneManager.LoadScene for since a scene was loaded here.
		/// </summary>
		public static string RequestedScene { get; internal set; }

		/// <summary>
		/// Unloads the current scene, runs build to create the new one's objects and set their
		/// fields, then sends Awake and OnEnable to each behaviour in execution order.
		/// </summary>
		public static void LoadScene(Action build)
		{
			UnloadScene();
			RequestedScene = null;
			loading = true;
			try
			{
				build();
			}
			finally
			{
				loading = false;
			}
			foreach (var behaviour in Ordered()) Enable(behaviour);
		}

		public static void UnloadScene()
		{
			foreach (var obj in objects.ToList()) Destroy(obj);
			objects.Clear();
			behaviours.Clear();
			enabled.Clear();
			started.Clear();
			coroutines.Clear();
		}

		/// <summary>
		/// One frame: Start where not yet sent, Update of each live behaviour, then the coroutines
		/// that are due.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			frame++;
			time += deltaTime;
			Time.deltaTime = deltaTime;
			foreach (var behaviour in Ordered())
				if (behaviour && started.Add(behaviour)) Send(behaviour, "Start");
			foreach (var behaviour in Ordered())
				if (behaviour) Send(behaviour, "Update");
			foreach (var coroutine in coroutines.ToList())
			{
				if (!coroutine.owner) coroutine.stopped = true;
				if (!coroutine.stopped && frame >= coroutine.resumeFrame && time + 1e-6 >= coroutine.resumeTime) Step(coroutine);
			}
			coroutines.RemoveAll(coroutine => coroutine.stopped);
		}

		public static void Run(float seconds, float deltaTime)
		{
			for (int i = (int)Math.Round(seconds / deltaTime); i > 0; i--) Frame(deltaTime);
		}

		/// <summary>
		/// Sets a serialized field by name, a plain field or a [field: SerializeField] property's
		/// backing field, in the target's class or a base class.
		/// </summary>
		public static void SetSerializedField(object target, string name, object value)
		{
			const BindingFlags declared = AnyInstance | BindingFlags.DeclaredOnly;
			for (var type = target.GetType(); type != null; type = type.BaseType)
			{
				var field = type.GetField(name, declared) ?? type.GetField($"<{name}>k__BackingField", declared);
				if (field == null) continue;
				field.SetValue(target, value);
				return;
			}
			throw new ArgumentException($"{target.GetType().Name} has no field '{name}'.");
		}

		internal static void Register(GameObject obj) => objects.Add(obj);

		internal static void Register(MonoBehaviour behaviour)
		{
			// Kept in execution order, so frames need not sort them again.
			int order = ExecutionOrder(behaviour);
			int index = behaviours.FindLastIndex(other => ExecutionOrder(other) <= order) + 1;
			behaviours.Insert(index, behaviour);
			if (!loading) Enable(behaviour);
		}

		internal static Object Find(Type type) => behaviours.FirstOrDefault(behaviour => behaviour && type.IsInstanceOfType(behaviour));

		internal static void Destroy(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject gameObject)
				foreach (var component in gameObject.components) Destroy(component);
			if (obj is MonoBehaviour behaviour && enabled.Remove(behaviour)) Send(behaviour, "OnDisable");
			obj.destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var coroutine = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (var coroutine in coroutines)
				if (coroutine.owner == owner) coroutine.stopped = true;
		}

		/// <summary>
		/// Runs a coroutine to its next yield: null resumes next frame, WaitForSeconds once that
		/// much game time has passed.
		/// </summary>
		private static void Step(Coroutine coroutine)
		{
			if (!coroutine.routine.MoveNext())
			{
				coroutine.stopped = true;
				return;
			}
			coroutine.resumeFrame = frame + 1;
			coroutine.resumeTime = time + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0);
		}

		private static void Enable(MonoBehaviour behaviour)
		{
			Send(behaviour, "Awake");
			if (!behaviour) return;
			enabled.Add(behaviour);
			Send(behaviour, "OnEnable");
		}

		private static List<MonoBehaviour> Ordered() => behaviours.ToList();

		private static int ExecutionOrder(MonoBehaviour behaviour) => behaviour.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;

		private static void Send(MonoBehaviour behaviour, string message) =>
			behaviour.GetType().GetMethod(message, AnyInstance, Type.EmptyTypes)?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
	}
}
