// The host's part of the game, standing in for the engine's player and the scene files: it starts
// the game server's stand-in, registers the scene table, opens the first scene with the GameManager,
// runs frames and carries out the commands that examples/Play reads from standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Velrolia.CodyCross.Controller;

namespace Play
{
	public static class Host
	{
		static readonly Assembly GameAssembly = typeof(GameManager).Assembly;
		static bool startedServer;
		const int ServerPort = 5150;

		/// <summary>
		/// Starts the game on its first scene: a scene of the table, or a component type opened as Unity
		/// opens a scene holding it.
		/// </summary>
		public static void Start(string firstScene = "Launch")
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")))
			{
				// A fixed port, so that the addresses a returning player keeps (the internet check's)
				// still answer; any free one where it is taken.
				string url;
				try
				{
					url = GameServer.StandInServer.Start(ServerPort);
				}
				catch (System.Net.HttpListenerException)
				{
					url = GameServer.StandInServer.Start(0);
				}
				Environment.SetEnvironmentVariable("GAME_SERVER", url);
				startedServer = true;
			}
			Scenes.Register(firstScene, FindType);
			Engine.OpenFirstScene(firstScene);
			Engine.Frame();
		}

		public static void Stop()
		{
			Engine.Reset();
			if (startedServer)
			{
				GameServer.StandInServer.Stop();
				Environment.SetEnvironmentVariable("GAME_SERVER", null);
				startedServer = false;
			}
		}

		/// <summary>
		/// Carries out one command line; false when the game should quit.
		/// </summary>
		public static bool Execute(string line)
		{
			string[] words = Split(line);
			if (words.Length == 0) return true;
			string rest = line.Trim().Substring(words[0].Length).Trim();
			switch (words[0])
			{
				case "call": Call(words.Skip(1).ToArray()); break;
				case "tap": if (!Engine.Tap(rest)) Console.WriteLine("[host] nothing to tap named " + rest); break;
				case "gui": Engine.Gui(rest); break;
				case "back": Engine.Back(); break;
				case "wait": Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture)); return !Engine.QuitRequested;
				case "pause": Engine.Pause(true); break;
				case "resume": Engine.Pause(false); break;
				case "screen": Console.Write(Engine.Describe()); return true;
				// uitest Class [Test]: runs that UITest class's tests (or the one named) through UITestRunner, one
				// "[UITest] ... PASSED|FAILED" line each.
				case "uitest": if (FindType(words.ElementAtOrDefault(1) ?? "") is Type test) UITestRunner.Run(test, words.ElementAtOrDefault(2)); else Console.WriteLine("[host] no such type: " + rest); break;
				case "quit": return false;
				default: Console.WriteLine("[host] unknown command: " + words[0]); return true;
			}
			Engine.Frame();
			return !Engine.QuitRequested;
		}

		/// <summary>
		/// call Type[#n].Method [arg…]: a public method of the first (or n-th) active component of that
		/// type, as a button's listener in a scene calls it; a static method where the type is no
		/// component.
		/// </summary>
		static void Call(string[] words)
		{
			int dot = words.Length > 0 ? words[0].LastIndexOf('.') : -1;
			// Type#n: the n-th active component of the type, as `tap Name#n` taps the n-th object.
			string[] typeAndIndex = dot > 0 ? words[0].Substring(0, dot).Split('#') : new string[1];
			int index = typeAndIndex.Length > 1 ? int.Parse(typeAndIndex[1]) : 1;
			Type type = dot > 0 ? FindType(typeAndIndex[0]) : null;
			if (type == null) { Console.WriteLine("[host] no such type: " + (words.Length > 0 ? words[0] : "")); return; }
			string name = words[0].Substring(dot + 1);
			string[] args = words.Skip(1).ToArray();
			MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
				.FirstOrDefault(m => m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
			if (method == null) { Console.WriteLine("[host] no method " + words[0] + " taking " + args.Length + " arguments"); return; }
			object target = null;
			if (!method.IsStatic)
			{
				target = UnityEngine.Object.FindObjectsOfType(type).ElementAtOrDefault(index - 1);
				if (target == null) { Console.WriteLine("[host] no active " + type.Name); return; }
			}
			ParameterInfo[] parameters = method.GetParameters();
			object[] values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
			try
			{
				method.Invoke(target, values);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		static object Convert(string text, Type type)
		{
			if (type.IsEnum) return Enum.Parse(type, text, true);
			if (type == typeof(Guid)) return Guid.Parse(text);
			// An object argument of a listener (e.g. a Text) is named: the active object of that name.
			if (typeof(Component).IsAssignableFrom(type)) return GameObject.Find(text)?.GetComponent(type);
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		static Type FindType(string name)
		{
			return GameAssembly.GetTypes().FirstOrDefault(t => t.FullName == name)
				?? GameAssembly.GetTypes().FirstOrDefault(t => t.Name == name);
		}

		/// <summary>
		/// Words split at spaces; a word in double quotes may hold spaces.
		/// </summary>
		static string[] Split(string line)
		{
			return System.Text.RegularExpressions.Regex.Matches(line ?? "", "\"([^\"]*)\"|(\\S+)")
				.Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
		}
	}
}
