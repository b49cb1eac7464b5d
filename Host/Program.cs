// The start: does the engine's part. Registers a builder for each scene the scripts load, builds
// "Title", runs the frame loop and turns typed commands (standard input or a script file) into
// the player's input.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string script = null;
			string data = Path.Combine(AppContext.BaseDirectory, "data");
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--data": data = args[++i]; break;
					case "--lang": Engine.Language = args[++i].StartsWith("ja") ? SystemLanguage.Japanese : SystemLanguage.English; break;
					default: script = args[i]; break;
				}
			}
			Engine.DataFolder = Path.GetFullPath(data);
			Scenes.RegisterAll();
			Engine.LoadSceneNow("Title");

			TextReader input = script == null ? Console.In : new StreamReader(script);
			Commands commands = new Commands(Console.Out);
			string line;
			while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				if (!commands.Run(line)) break;
			}
			// Leaving the start closes the app: the scripts get OnApplicationQuit, as on the device.
			Application.Quit();
			return 0;
		}
	}
}
