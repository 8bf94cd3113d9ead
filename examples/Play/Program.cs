// examples/Play: starts the game (optional argument: the first scene, default Launch) and reads one
// command a line from standard input until `quit` or its end.
using System;

namespace Play
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Host.Start(args.Length > 0 ? args[0] : "Launch");
			string line;
			while ((line = Console.ReadLine()) != null && Host.Execute(line))
			{
			}
			Host.Stop();
		}
	}
}
