// Does the game's part for the resource: loads its server and client scripts through the
// stand-in's host and feeds them what a player types, line by line, until the end or "quit".
using System;
using System.IO;
using System.Linq;
using CitizenFX.Core;

string resources = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "../../../../resources");
var host = new GameHost(Path.GetFullPath(resources), "TelleRen-RadioAnimation");
host.Start(() => new LorreVel.Server.ServerMain(), () => new LorreVel.Client.ClientMain());
string line;
while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
{
	if (Console.IsInputRedirected)
	{
		Console.WriteLine("> " + line);
	}
	var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	try
	{
		switch (words.FirstOrDefault())
		{
			case null:
				break;
			case "wait":
				host.Wait(int.Parse(words[1]));
				break;
			case "press":
				host.Press(words[1]);
				break;
			case "release":
				host.Release(words[1]);
				break;
			case "menu":
				host.SelectMenuItem(int.Parse(words[1]));
				break;
			case "vehicle":
				host.ToggleVehicle();
				break;
			case "server":
				host.ServerEvent(words[1], words.Skip(2).ToArray<object>());
				break;
			case "client":
				host.ClientEvent(words[1], words.Skip(2).ToArray<object>());
				break;
			default:
				host.Command(line.TrimStart('/'));
				break;
		}
	}
	catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
	{
		Console.WriteLine("usage: wait MS | press KEY | release KEY | menu N | vehicle | server EVENT ARGS | client EVENT ARGS | COMMAND ARGS | quit");
	}
}
