/*
 * Reads the command-line options, builds a Game from them, prints its first screen, then passes
 * each non-blank stdin line to Game.Do and prints the reply. The loop stops on a "quit" line, at
 * end of input, or once Host.QuitRequested is set. game.End runs in all three cases before the
 * program exits with 0.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace PlanetsDefense
{
	// The console program: plays the host's part for Planets Defense.
	// dotnet run --project example [-- --prefs FILE] [--seed N] [--platform NAME]; then one command a line on stdin.
	public static class Program
	{
		public static int Main(string[] args)
		{
			// Setting both the current thread's culture and the default for new threads makes
			// number formatting and parsing the same whatever the machine's locale.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

			string prefsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".planets_defense_prefs");
			// Without --seed, each run starts from a different tick count, so the games differ.
			int seed = Environment.TickCount;
			RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--prefs" && i + 1 < args.Length)
				{
					// The pre-increment consumes the option's value, so the loop does not read it
					// again as an option.
					prefsFile = args[++i];
				}
				else if (args[i] == "--seed" && i + 1 < args.Length)
				{
					if (!int.TryParse(args[++i], NumberStyles.Integer, CultureInfo.InvariantCulture, out seed))
					{
						Console.Error.WriteLine("--seed needs a whole number");
						return 2;
					}
				}
				else if (args[i] == "--platform" && i + 1 < args.Length)
				{
					// Enum.TryParse also accepts numeric strings such as "999", so IsDefined is
					// what rejects numbers that name no platform.
					if (!Enum.TryParse(args[++i], true, out platform) || !Enum.IsDefined(typeof(RuntimePlatform), platform))
					{
						Console.Error.WriteLine("--platform is one of " + string.Join(", ", Enum.GetNames(typeof(RuntimePlatform))));
						return 2;
					}
				}
				else
				{
					// Any unknown option, or one given as the last argument without its value,
					// ends here with exit code 2.
					Console.Error.WriteLine("usage: PlanetsDefense [--prefs FILE] [--seed N] [--platform IPhonePlayer|Android|LinuxPlayer]");
					return 2;
				}
			}

			Game game = new Game(prefsFile, seed, platform);
			Console.WriteLine(game.Screen());
			string line;
			while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0)
				{
					continue;
				}
				if (line == "quit")
				{
					break;
				}
				Console.WriteLine(game.Do(line));
			}
			game.End();
			return 0;
		}
	}
}
