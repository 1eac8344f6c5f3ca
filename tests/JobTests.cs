extern alias server;
using System.Globalization;
using System.IO;
using System.Linq;
using CitizenFX.Core;
using LorreVel.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the resource's server and client scripts through the stand-in's host, on a
/// settings.ini of its own, and reads what the player would see and hear.
/// </summary>
public class JobTests
{
	/// <summary>
	/// Also the name that GetCurrentResourceName returns and that Start passes with
	/// onResourceStart, so ResourceStart's equality check passes.
	/// </summary>
	public const string Resource = "TelleRen-RadioAnimation";
	const string ToggleTalking = "TelleRen-RadioAnimation:ToggleTalking";

	/// <summary>A clientSettings file is the client's own settings.ini, read after the server has read its own.</summary>
	static GameHost Boot(string settings = "", string folder = null, int wait = 1500, string clientSettings = null)
	{
		// Without a folder, each boot gets an empty temporary directory, so no .kvp file from an
		// earlier test carries over; passing a folder reuses it, as the restart test does.
		folder ??= Directory.CreateTempSubdirectory().FullName;
		var file = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, Resource)).FullName, "settings.ini");
		File.WriteAllText(file, settings);
		var host = new GameHost(folder, Resource);
		host.Start(() => new server::LorreVel.Server.ServerMain(), () =>
		{
			// Only the client sees this text, because Start builds the server script before
			// calling this factory; with no clientSettings both sides read the same file.
			File.WriteAllText(file, clientSettings ?? settings);
			return new ClientMain();
		});
		// Each frame is 10 ms, so the default 1500 ms is 150 frames for queued events and Delays
		// to run; with wait 0 no frame runs at all.
		host.Wait(wait);
		return host;
	}

	static string[] Type(GameHost host, params string[] lines)
	{
		host.Log.Clear();
		foreach (var line in lines)
		{
			host.Command(line);
		}
		return host.Log.ToArray();
	}

	static string[] Talk(GameHost host)
	{
		host.Log.Clear();
		// Press runs the command mapped to LMENU, and Release runs it again with its first
		// character swapped for '-'; 200 ms holds it for 20 frames.
		host.Press("LMENU");
		host.Wait(200);
		host.Release("LMENU");
		return host.Log.ToArray();
	}

	static void Select(GameHost host, int number)
	{
		// Opening the menu first sets GameHost.MenuSelect; without it SelectMenuItem only prints
		// that no menu is open.
		host.Command("ra");
		host.SelectMenuItem(number);
	}

	[Fact]
	public void ClientStartsAfterTheHandshake()
	{
		var host = Boot();
		Assert.Contains("Started", host.Log);
		Assert.Contains("menu: Radio Animation - Radio Animation Controls", Type(host, "radioanim"));
	}

	[Fact]
	public void ClientWithAnotherDesyncKeyDoesNotStart()
	{
		var host = Boot(clientSettings: "[settings]\nDesyncKey=222");
		Assert.Contains("Not started", host.Log);
		// Lines are compared whole, so the logged "Not started" does not count as "Started".
		Assert.DoesNotContain("Started", host.Log);
		// The host prints its own "No such command" line, so this expects that no 'ra' command was
		// registered.
		Assert.Equal(new[] { "No such command ra." }, Type(host, "ra"));
	}

	[Fact]
	public void MenuShowsSixItemsAndDisablesSoundsWhenTheyAreOff()
	{
		var host = Boot("[settings]\nuseSounds=false");
		var expected = new[]
		{
			"menu: Radio Animation - Radio Animation Controls",
			"  1. Toggle Radio - Toggle Animation ON",
			"  2. Use Left Shoulder - Use Left Shoulder Radio Animation",
			"  3. Use Right Shoulder - Use Right Shoulder Radio Animation",
			"  4. Use Chest - Use Chest Radio Animation",
			"  5. Use Handheld - Use Handheld Animation",
			"  6. Toggle Sounds - Toggle Radio Clicks ON (disabled)",
		};
		Assert.Equal(expected, Type(host, "radioanim"));
		Assert.Equal(expected, Type(host, "ra"));
		host.Log.Clear();
		host.SelectMenuItem(6);
		Assert.Empty(host.Log);
	}

	[Fact]
	public void MenuTogglesTheRadioAndSwitchesStyleWhileOn()
	{
		var host = Boot();
		Select(host, 1);
		Assert.Contains("help: Radio Animation Toggled ON", host.Log);
		host.Log.Clear();
		Select(host, 4);
		// Skip(7) drops the seven lines printed by reopening the menu, its title and six items,
		// leaving what choosing item 4 caused.
		Assert.Equal(new[] { "kvp saved: BDRadioAnim=2", "help: Now using Chest Radio", "menu closed" }, host.Log.Skip(7));
		Assert.Contains("  1. Toggle Radio - Toggle Animation OFF", Type(host, "ra"));
		Assert.Contains("animation played: telleren_radio3/radio_anim3", Talk(host));
		Select(host, 1);
		Assert.Contains("help: Radio Animation Toggled OFF", host.Log);
	}

	[Fact]
	public void StyleCommandsPickSaveAndTurnOnThenOnlySwitch()
	{
		var host = Boot();
		var styles = new[]
		{
			("shoulderradio", "1", "Shoulder Radio", "telleren_radio2/radio_anim2"),
			("rshoulderradio", "4", "Right Shoulder Radio", "radiotalk3@animation/radiotalk3_clip"),
			("chestradio", "2", "Chest Radio", "telleren_radio3/radio_anim3"),
			("handheldradio", "3", "Hand Held Radio", "telleren_radio/radio_anim"),
		};
		foreach (var (command, number, name, animation) in styles)
		{
			var saved = "kvp saved: BDRadioAnim=" + number;
			// Each command is typed twice: the first time saves the style number and turns the
			// radio on, the second saves it again and only reports the switch. Selecting item 1 at
			// the end turns the radio off before the next style.
			Assert.Equal(new[] { saved, "help: Radio Animation Toggled ON", saved, "help: Now using " + name }, Type(host, command, command));
			Assert.Contains("animation played: " + animation, Talk(host));
			Select(host, 1);
		}
	}

	[Fact]
	public void SoundsCommandTurnsTheClicksOffAndOn()
	{
		var host = Boot();
		Type(host, "shoulderradio");
		Assert.Contains("nui: {\"action\":\"PlaySound\",\"value\":\"on\",\"toggle\":false,\"message\":\"\"}", Talk(host));
		Assert.Equal(new[] { "help: Radio Sounds Toggled OFF" }, Type(host, "radiosounds"));
		// With sounds off, no NUI message at all is expected while talking.
		Assert.DoesNotContain(Talk(host), line => line.StartsWith("nui:"));
		Assert.Equal(new[] { "help: Radio Sounds Toggled ON" }, Type(host, "radiosounds"));
		Assert.Contains("nui: {\"action\":\"PlaySound\",\"value\":\"off\",\"toggle\":false,\"message\":\"\"}", Talk(host));
	}

	[Fact]
	public void PushToTalkPlaysTheStyleOnFootAndTheHandsetInACar()
	{
		var culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		const string offsets = "attached to ped 1 at 0.14, 0.03, -0.01 turned 116, -239, 31";
		var host = Boot();
		Assert.Empty(Talk(host));
		Type(host, "handheldradio");
		host.Press("LMENU");
		host.Wait(200);
		Assert.Equal("telleren_radio/radio_anim", host.PlayerPed.Animation);
		// HeldControls is cleared at the start of every frame, so control 249 is present only
		// while the client keeps setting it; one 10 ms frame after release it is gone.
		Assert.Contains(249, host.HeldControls);
		Assert.Equal(1, host.Objects.Single().Value.AttachedTo);
		Assert.Contains(host.Log, line => line.EndsWith(offsets));
		host.Release("LMENU");
		host.Wait(10);
		Assert.Null(host.PlayerPed.Animation);
		Assert.Empty(host.Objects);
		Assert.Empty(host.HeldControls);

		host.ToggleVehicle();
		host.Press("LMENU");
		host.Wait(200);
		Assert.Equal("ultra@walkie_talkie/walkie_talkie", host.PlayerPed.Animation);
		Assert.Contains(host.Log, line => line.EndsWith("created: telleren_police_radio_handset"));
		// The log was not cleared since the on-foot press, so the on-foot attachment and the
		// in-car attachment each contribute one line with the same offsets.
		Assert.Equal(2, host.Log.Count(line => line.EndsWith(offsets)));
		host.Release("LMENU");
		// No Wait is needed: Release runs the command at once inside the host and drains the
		// queued events.
		Assert.Null(host.PlayerPed.Animation);
		Assert.Empty(host.Objects);
		CultureInfo.CurrentCulture = culture;
	}

	[Fact]
	public void CleanUpDeletesAPropLeftOnThePlayer()
	{
		var host = Boot();
		Type(host, "handheldradio");
		host.Press("LMENU");
		host.Wait(20);
		host.Release("LMENU");
		host.Press("LMENU");
		host.Wait(200);
		host.Release("LMENU");
		// A short press followed by a second press leaves one prop still attached after release;
		// the next 1000 ms, a hundred frames, must delete it.
		Assert.Equal(1, host.Objects.Single().Value.AttachedTo);
		host.Wait(1000);
		Assert.Empty(host.Objects);
	}

	[Fact]
	public void RestartRestoresTheSavedStyleAndOnByDefaultTurnsTheRadioOn()
	{
		var first = Boot();
		Type(first, "chestradio");
		var folder = first.ResourcesFolder;
		// The second boot reuses the first folder, so the .kvp file holding the chest style is
		// read again; only settings.ini is rewritten.
		var host = Boot("[settings]\nonByDefault=true", folder);
		Assert.Contains("help: Radio Animation Toggled ON", host.Log);
		Assert.Contains("animation played: telleren_radio3/radio_anim3", Talk(host));
	}

	[Fact]
	public void DesyncStopsPushToTalk()
	{
		var host = Boot();
		Type(host, "shoulderradio");
		host.ServerEvent("TelleRen-RadioAnimation:Desync");
		Assert.DoesNotContain(Talk(host), line => line.StartsWith("animation played"));
	}

	[Fact]
	public void AppsyncStartsThePlayerWithThatServerId()
	{
		var host = Boot(wait: 0);
		// Argument 1 is the local player's server id, the only id that PlayerList resolves to a
		// player.
		host.ServerEvent("TelleRen-RadioAnimation:appsync", 1);
		host.Wait(20);
		Assert.Contains("Started", host.Log);
	}

	[Fact]
	public void ToggleTalkingStartsAndStopsTheAnimationAndItsFlagPicksTheHandset()
	{
		var host = Boot();
		host.ClientEvent(ToggleTalking, true, false);
		host.Wait(200);
		// Before any style has been chosen, the event is expected to play nothing.
		Assert.Null(host.PlayerPed.Animation);
		Type(host, "shoulderradio");
		host.ClientEvent(ToggleTalking, true, false);
		host.Wait(200);
		Assert.Equal("telleren_radio2/radio_anim2", host.PlayerPed.Animation);
		host.ClientEvent(ToggleTalking, false, false);
		Assert.Null(host.PlayerPed.Animation);
		// The second argument true selects the walkie-talkie animation instead of the chosen
		// style.
		host.ClientEvent(ToggleTalking, true, true);
		host.Wait(200);
		Assert.Equal("ultra@walkie_talkie/walkie_talkie", host.PlayerPed.Animation);
		host.ClientEvent(ToggleTalking, false, false);
		Assert.Null(host.PlayerPed.Animation);
	}
}
