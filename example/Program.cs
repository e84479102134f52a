// The example plays the engine's host: it loads the first scene, runs the loop and reads typed
// commands from standard input in place of touches.
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Host.Start();
		Engine.Run(1f);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			if (!Host.Command(line)) break;
		}
	}
}
