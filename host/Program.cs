/*
 * Starts the game as the player would and reads commands from standard input, one a line:
 * press, toggle, type, key, tap, pause, wait, show, quit (see README). End of input quits as well.
 */
using System;

public static class Program
{
	public static void Main()
	{
		GameHost.Setup();
		GameHost.Start();

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			if (!GameHost.Execute(line))
				return;
		}
		GameHost.Execute("quit");
	}
}
