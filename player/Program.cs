// Starts the game as Unity would (scene 0) and plays it from commands read from a script file or standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.RegisterAll();
		Commands.pump.Run(() => EngineHost.LoadScene(0));
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		for (string line; (line = input.ReadLine()) != null;)
		{
			Console.WriteLine("> " + line);
			if (!Commands.Run(line, Console.Out)) break;
		}
	}
}
