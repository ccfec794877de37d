// The start: plays Unity's part for HappyRacing. Builds the boot scene in code, runs the player loop at 60 frames a
// second of game time with no real waiting, and reads one command a line from standard input until its end.
using System;
using UnityEngine;

namespace HappyRacingStart
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HAPPYRACING_SERVER")))
			{
				Environment.SetEnvironmentVariable("HAPPYRACING_SERVER", GameServer.Server.Start(0).Url);
			}
			Scene.Build();
			Commands commands = new Commands(Console.Out);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				commands.Run(line);
			}
			EngineHost.ApplicationQuit();
			return 0;
		}
	}
}
