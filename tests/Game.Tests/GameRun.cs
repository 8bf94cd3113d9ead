// Runs the game as examples/Play does: the host in its own process on a data folder of its own,
// fed commands on standard input, against the game server's stand-in started in this process.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;

namespace Game.Tests
{
	public sealed class GameRun : IDisposable
	{
		static readonly Lazy<string> Server = new Lazy<string>(() => StandInServer.Start(0));

		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		public string ServerUrl = Server.Value;
		/// <summary>
		/// The device's locale (LANG) when set; else this process's.
		/// </summary>
		public string Locale;

		/// <summary>
		/// Starts the game (on its first scene), carries out the commands, quits, and returns what it
		/// printed.
		/// </summary>
		public string PlayFrom(string firstScene, params string[] commands)
		{
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Play.dll") + (firstScene == null ? "" : " " + firstScene))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = AppContext.BaseDirectory,
			};
			start.Environment["GAME_DATA"] = DataDir;
			start.Environment["GAME_SERVER"] = ServerUrl;
			if (Locale != null)
			{
				start.Environment["LANG"] = Locale;
			}
			using (Process game = Process.Start(start))
			{
				var error = game.StandardError.ReadToEndAsync();
				var output = game.StandardOutput.ReadToEndAsync();
				foreach (string command in commands.Append("quit"))
				{
					game.StandardInput.WriteLine(command);
				}
				game.StandardInput.Close();
				if (!game.WaitForExit(120000))
				{
					game.Kill(true);
				}
				return output.Result + error.Result;
			}
		}

		public string Play(params string[] commands)
		{
			return PlayFrom(null, commands);
		}

		/// <summary>
		/// The server's record of the player that the game logged in as.
		/// </summary>
		public PlayerState Player(string output)
		{
			Guid id = Guid.Parse(Regex.Matches(output, @"\[Crashlytics\] user (\S+)").Last().Groups[1].Value);
			return StandInServer.Players.Single(p => p.Id == id);
		}

		public void Dispose()
		{
			if (Directory.Exists(DataDir))
			{
				Directory.Delete(DataDir, true);
			}
		}
	}
}
