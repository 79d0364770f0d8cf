// Stand-in for the Unity engine's scripting API, which cannot run here: only the members the game's
// scripts call, written from those calls. Engine.cs beside it plays the engine's own part (scenes,
// messages, frames and coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string ownName;
		internal bool destroyed;

		/// <summary>
		/// A behaviour's name is its GameObject's name, as in Unity.
		/// </summary>
		public string name
		{
			get => this is MonoBehaviour behaviour ? behaviour.gameObject.name : ownName;
			set
			{
				if (this is MonoBehaviour behaviour) behaviour.gameObject.name = value;
				else ownName = value;
			}
		}

		/// <summary>
		/// A destroyed object counts as null, as Unity's do.
		/// </summary>
		public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aMissing = !a, bMissing = !b;
			if (aMissing || bMissing) return aMissing && bMissing;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public override bool Equals(object other) => other is Object obj ? this == obj : other is null && !this;

		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// Finds a component in the loaded scene, even one whose Awake has not run yet.
		/// </summary>
		public static T FindAnyObjectByType<T>() where T : Object => (T)Engine.Find(typeof(T));

		public static void Destroy(Object obj) => Engine.Destroy(obj);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<MonoBehaviour> components = new();

		public GameObject(string name)
		{
			this.name = name;
			Engine.Register(this);
		}

		public T AddComponent<T>() where T : MonoBehaviour
		{
			T component = Activator.CreateInstance<T>();
			component.gameObject = this;
			components.Add(component);
			Engine.Register(component);
			return component;
		}
	}

	public class MonoBehaviour : Object
	{
		public GameObject gameObject { get; internal set; }

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

		public void StopAllCoroutines() => Engine.StopAllCoroutines(this);
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int resumeFrame;
		internal double resumeTime;
		internal bool stopped;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);

		public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");

		public static void LogError(object message) => Console.WriteLine($"Error: {message}");
	}

	public static class Random
	{
		private static System.Random generator = new();

		public static void InitState(int seed) => generator = new System.Random(seed);

		public static float value => (float)generator.NextDouble();

		/// <summary>
		/// The max is exclusive for ints and inclusive for floats.
		/// </summary>
		public static int Range(int min, int max) => min >= max ? min : generator.Next(min, max);

		public static float Range(float min, float max) => min + (max - min) * value;
	}

	public static class Mathf
	{
		public static int Max(int a, int b) => Math.Max(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static int Min(int a, int b) => Math.Min(a, b);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public struct Vector2
	{
		public float x;
		public float y;
	}

	/// <summary>
	/// Kept in memory for the run.
	/// </summary>
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, int> ints = new();

		public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int value) ? value : defaultValue;

		public static void SetInt(string key, int value) => ints[key] = value;

		public static void Save() { }
	}

	public class AudioClip : Object { }

	public class Sprite : Object { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultExecutionOrder : Attribute
	{
		public int order { get; }

		public DefaultExecutionOrder(int order)
		{
			this.order = order;
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioResource : Object { }
}

namespace UnityEngine.UI
{
	public class Button : MonoBehaviour { }
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>
		/// No scenes exist here: the name asked for is recorded in Engine.RequestedScene and printed.
		/// </summary>
		public static void LoadScene(string sceneName)
		{
			Engine.RequestedScene = sceneName;
			Debug.Log($"Loading scene '{sceneName}'.");
		}
	}
}
