using System;
using UnityEngine;

/// <summary>
/// Starts the game and plays it from commands typed one a line on standard input; after each, the
/// screen is printed. The log goes to standard error.
/// </summary>
public static class Program
{
	public static void Main()
	{
		GameHost.Load();
		Console.WriteLine(GameHost.Screen());
		string line;
		while (!Application.isQuitting && (line = Console.ReadLine()) != null)
		{
			if (line.Trim() != "")
			{
				Console.WriteLine("> " + line.Trim());
				try
				{
					Console.WriteLine(GameHost.Execute(line));
				}
				catch (Exception e) when (e is FormatException || e is ArgumentException)
				{
					Console.WriteLine("cannot read: " + line.Trim());
				}
			}
		}
		if (!Application.isQuitting)
		{
			Application.Quit();
		}
	}
}
