// Stand-in for the maker's developer console (ZenleVia.Util.DevCon), which is not part of this
// project: the attribute the game's commands carry, and a console that runs a typed line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ZenleVia.Util.DevCon
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ConsoleCommandAttribute : Attribute
	{
		public string Name { get; }
		public string Description { get; }

		public ConsoleCommandAttribute(string name, string description)
		{
			Name = name;
			Description = description;
		}
	}

	public static class DevConsole
	{
		private const BindingFlags AnyMember = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>
		/// Runs "Name arg1 arg2": finds the [ConsoleCommand] method by name, whatever the case,
		/// converts the words to the parameters after its leading response callback and calls it,
		/// an instance method on the live object of its type. Prints each response and returns them.
		/// </summary>
		public static List<(string Message, bool Success)> Execute(string line)
		{
			var responses = new List<(string Message, bool Success)>();
			void Respond(string message, bool success)
			{
				responses.Add((message, success));
				Console.WriteLine($"{(success ? "[OK]" : "[ERROR]")} {message}");
			}

			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return responses;

			MethodInfo method = Commands().FirstOrDefault(m => string.Equals(m.GetCustomAttribute<ConsoleCommandAttribute>().Name, words[0], StringComparison.OrdinalIgnoreCase));
			if (method == null)
			{
				Respond($"Unknown command '{words[0]}'.", false);
				return responses;
			}

			ParameterInfo[] parameters = method.GetParameters().Skip(1).ToArray();
			var args = new object[parameters.Length + 1];
			args[0] = new Action<string, bool>(Respond);
			try
			{
				if (words.Length - 1 != parameters.Length) throw new FormatException();
				for (int i = 0; i < parameters.Length; i++)
					args[i + 1] = Convert.ChangeType(words[i + 1], parameters[i].ParameterType, CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
			{
				string usage = string.Join(" ", parameters.Select(p => $"<{p.Name}>"));
				Respond($"Usage: {method.GetCustomAttribute<ConsoleCommandAttribute>().Name} {usage}", false);
				return responses;
			}

			object target = null;
			if (!method.IsStatic)
			{
				target = Engine.Find(method.DeclaringType);
				if (target == null)
				{
					Respond($"No live {method.DeclaringType.Name} for '{words[0]}'.", false);
					return responses;
				}
			}

			method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			return responses;
		}

		private static IEnumerable<MethodInfo> Commands()
		{
			string consoleAssembly = typeof(ConsoleCommandAttribute).Assembly.GetName().Name;
			return AppDomain.CurrentDomain.GetAssemblies()
				.Where(assembly => assembly.GetReferencedAssemblies().Any(reference => reference.Name == consoleAssembly))
				.SelectMany(assembly => assembly.GetTypes())
				.SelectMany(type => type.GetMethods(AnyMember))
				.Where(method => method.IsDefined(typeof(ConsoleCommandAttribute)));
		}
	}
}
