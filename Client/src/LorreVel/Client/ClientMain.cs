/*
 * Client side of a radio-talking animation. After a handshake with the server, it registers chat
 * commands, a push-to-talk key mapping and a menu that pick a radio position and switch the
 * feature on or off. Pressing the key runs AnimStart, which plays the chosen animation, or an
 * in-vehicle handset animation with an attached prop, plus optional NUI click sounds; releasing it
 * runs AnimStop. The chosen position is saved in the resource KVP "BDRadioAnim" and restored at
 * start. Fields such as Dict, Anim, RadioModel, the prop offsets and isTalking carry state between
 * commands, ticks and the async animation methods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CitizenFX.Core;
using CitizenFX.Core.Native;
using Config.Reader;
using MenuAPI;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelleRen.Utilities.Client;

namespace LorreVel.Client
{
	public class ClientMain : BaseScript
	{
		/// <summary>
		/// Settings are read once, when the script instance is created; every later config call
		/// reads the cached dictionary.
		/// </summary>
		iniconfig config = new iniconfig("TelleRen-RadioAnimation", "settings.ini");
		CommonFunctions utils = new CommonFunctions();
		/// <summary>
		/// Filled by DesyncReturn with the server's reply; StartScript polls it until it is
		/// non-empty.
		/// </summary>
		string DesyncKey = "";
		/// <summary>
		/// isStarted makes StartScript run its handshake only once. desynced is set by the Desync
		/// event and stops every later AnimStart.
		/// </summary>
		bool isStarted = false, desynced = false;
		bool RadioIsOn = false;
		/// <summary>
		/// GlobalUseSounds is the config switch that enables the sound menu option; UseSounds is
		/// the player's current choice.
		/// </summary>
		bool UseSounds = false, GlobalUseSounds = false;
		/// <summary>
		/// True from key press until AnimStop. The async AnimStart re-checks it after each await,
		/// so releasing the key during loading cancels the animation.
		/// </summary>
		bool isTalking = false;
		int TheKey = -1;
		/// <summary>
		/// Dict/Anim hold the on-foot animation for the chosen position and vDict/vAnim the
		/// in-vehicle one, so AnimStop can clear whichever one was played.
		/// </summary>
		private string Dict = "";
		private string Anim = "";
		private string vDict = "";
		private string vAnim = "";
		private string RadioModel = "";
		Vector3 PropOffsetCoords = Vector3.Zero;
		Vector3 PropOffsetRotation = Vector3.Zero;
		/// <summary>
		/// Handle of the attached radio object; AnimStop deletes it only when the handle is
		/// positive.
		/// </summary>
		private int RadioProp = -1;
		private bool inVehicle = false;
		string kvp = "";
		Menu menu = new Menu("Radio Animation", "Radio Animation Controls");

		public ClientMain()
        {
			EventHandlers["TelleRen-RadioAnimation:StartScript"] += new Action<string>(StartScript);
			EventHandlers["TelleRen-RadioAnimation:DesyncReturn"] += new Action<string>(DesyncReturn);
			EventHandlers["TelleRen-RadioAnimation:Desync"] += new Action(Desync);
			EventHandlers["TelleRen-RadioAnimation:ToggleTalking"] += new Action<bool, bool>(ToggleTalking);
			// One-shot tick: OnPlayerSpawned removes itself after its first run.
			Tick += OnPlayerSpawned;
		}

		private void DesyncReturn(string s)
        {
			DesyncKey = s;
        }

		/// <summary>
		/// Sends the configured key to the server, waits for DesyncReturn, and calls Start only
		/// when the reply equals prophandle. On a mismatch isStarted is still set, so later
		/// StartScript events do nothing.
		/// </summary>
		private async void StartScript(string prophandle)
        {
			if (!isStarted)
			{
				DesyncKey = "";
				TriggerServerEvent("TelleRen-RadioAnimation:DesyncProtector", config.GetStringValue("settings", "DesyncKey", "111111111111"));
				// Delay(1) yields to a later frame; the loop keeps waiting until a non-empty reply
				// arrives.
				while(DesyncKey == "")
                {
					await Delay(1);
                }
				if(prophandle != DesyncKey)
                {
                    isStarted = true;
					Debug.WriteLine("Not started");
					return;
				}
				Start();
				isStarted = true;
				Debug.WriteLine("Started");
			}
        }

		private async Task OnPlayerSpawned()
		{
			// Waits 1.2 s after the first tick before notifying the server that the player
			// spawned.
			await Delay(1200);
			TriggerServerEvent("TelleRen-RadioAnimation:PlayerSpawned");
			Tick -= OnPlayerSpawned;
		}

		private void Desync()
		{
			desynced = true;
		}

		/// <summary>
		/// Talking toggle driven by the server. inVeh is stored so that AnimStart treats the player
		/// as in a vehicle even when CurrentVehicle is null.
		/// </summary>
		private void ToggleTalking(bool toggle, bool inVeh)
        {
			inVehicle = inVeh;
			if (toggle)
            {
				if (RadioIsOn) AnimStart();
			}
			else
            {
				if (RadioIsOn) AnimStop();
			}
        }
		
		/// <summary>
		/// Registers all commands and the menu, applies config defaults and restores the saved
		/// position. It must run only once, which the isStarted check in StartScript ensures.
		/// </summary>
		private void Start()
        {
			Dict = config.GetStringValue("settings", "shoulderDict", "telleren_radio2");
			Anim = config.GetStringValue("settings", "shoulderAnim", "radio_anim2");
			RadioModel = "";
			API.RegisterCommand(config.GetStringValue("locales", "menuCommand", "radioanim"), new Action(CreateMenu), false);
			TriggerEvent("chat:addSuggestion", "/" + config.GetStringValue("locales", "menuCommand", "radioanim"), config.GetStringValue("locales", "menuCommandHint", "Radio Animation Menu."));
			API.RegisterCommand("ra", new Action(CreateMenu), false);
			TriggerEvent("chat:addSuggestion", "/ra", config.GetStringValue("locales", "menuCommandHint", "Radio Animation Menu."));
			// Position commands: when the radio is already on they only switch the animation; when
			// it is off they select the position and turn the radio on.
			API.RegisterCommand("shoulderradio", new Action<int, List<object>, string>((source, args, rawCommand) => {
				if (RadioIsOn)
				{
					ToggleRadio1(false);
					DisplayHelpText("Now using Shoulder Radio");
				}
				else
				{
					ToggleRadio1(true);
				}
			}), false);
			TriggerEvent("chat:addSuggestion", "/shoulderradio", "Left Shoulder Radio.");
			API.RegisterCommand("rshoulderradio", new Action<int, List<object>, string>((source, args, rawCommand) => {
				if (RadioIsOn)
				{
					ToggleRadio4(false);
					DisplayHelpText("Now using Right Shoulder Radio");
				}
				else
				{
					ToggleRadio4(true);
				}
			}), false);
			TriggerEvent("chat:addSuggestion", "/rshoulderradio", "Right Shoulder Radio.");
			API.RegisterCommand("chestradio", new Action<int, List<object>, string>((source, args, rawCommand) => {
				if (RadioIsOn)
                {
					ToggleRadio2(false);
					DisplayHelpText("Now using Chest Radio");
                }
				else
				{
					ToggleRadio2(true);
				}
			}), false);
			TriggerEvent("chat:addSuggestion", "/chestradio", "Chest Radio.");
			API.RegisterCommand("handheldradio", new Action<int, List<object>, string>((source, args, rawCommand) => {
				if (RadioIsOn)
				{
					ToggleRadio3(false);
					DisplayHelpText("Now using Hand Held Radio");
				}
				else
				{
					ToggleRadio3(true);
				}
			}), false);
			TriggerEvent("chat:addSuggestion", "/handheldradio", "Hand Held Radio.");
			API.RegisterCommand(config.GetStringValue("locales", "soundCommand", "radiosounds"), new Action(ToggleSounds), false);
			TriggerEvent("chat:addSuggestion", "/" + config.GetStringValue("locales", "soundCommand", "radiosounds"), "Toggle Radio Clicks.");

			// The + and - pair is the press/release command used by the key mapping below. Both do
			// nothing while the radio is off.
			API.RegisterCommand("+ToggleRadio", new Action(() => {
				if (RadioIsOn) AnimStart();
			}), false);
			API.RegisterCommand("-ToggleRadio", new Action(() => {
				if (RadioIsOn) AnimStop();
			}), false);

			// The default binding is left Alt ("LMENU"); players can rebind it in their key
			// settings.
			API.RegisterKeyMapping("+ToggleRadio", config.GetStringValue("locales", "keybindTitle", "RADIO PTT Key"), "keyboard", "LMENU");
			Tick += TalkSync;
			
			if (TheKey > -1)
			{
				Debug.WriteLine("Radio Animation started.");
			}
			// Forcing RadioIsOn to false first ensures the toggle turns the radio on and
			// subscribes CleanUp.
			if (config.GetBoolValue("settings", "onByDefault", false))
            {
				RadioIsOn = false;
				ToggleRadioOnAndOff();
            }

			GlobalUseSounds = config.GetBoolValue("settings", "useSounds", true);
			UseSounds = GlobalUseSounds;

			// Disables the library's own menu toggle key, so the menu opens only through the
			// commands.
			MenuController.MenuToggleKey = (Control)(-1);
			MenuController.MenuAlignment = MenuController.MenuAlignmentOption.Right;
			MenuController.EnableMenuToggleKeyOnController = false;

			MenuController.AddMenu(menu);
			// Items are matched by their display text, so these locale lookups must return the
			// same strings CreateMenu used as item labels.
			menu.OnItemSelect += async (_menu, _item, _index) =>
			{
				if (_item.Text == config.GetStringValue("locales", "toggleOption", "Toggle Radio"))
				{
					ToggleRadioOnAndOff();
					menu.CloseMenu();
				}
				else if (_item.Text == config.GetStringValue("locales", "shoulderOption", "Use Left Shoulder"))
				{
					if (RadioIsOn)
					{
						ToggleRadio1(false);
						DisplayHelpText(config.GetStringValue("locales", "nowUsingShoulder", "Now using Left Shoulder Radio"));
					}
					else
					{
						ToggleRadio1(true);
					}
					menu.CloseMenu();
				}
				else if (_item.Text == config.GetStringValue("locales", "rshoulderOption", "Use Right Shoulder"))
				{
					if (RadioIsOn)
					{
						ToggleRadio4(false);
						DisplayHelpText(config.GetStringValue("locales", "nowUsingRShoulder", "Now using Right Shoulder Radio"));
					}
					else
					{
						ToggleRadio4(true);
					}
					menu.CloseMenu();
				}
				else if (_item.Text == config.GetStringValue("locales", "chestOption", "Use Chest"))
				{
					if (RadioIsOn)
					{
						ToggleRadio2(false);
						DisplayHelpText(config.GetStringValue("locales", "nowUsingChest", "Now using Chest Radio"));
					}
					else
					{
						ToggleRadio2(true);
					}
					menu.CloseMenu();
				}
				else if (_item.Text == config.GetStringValue("locales", "handheldOption", "Use Handheld"))
				{
					if (RadioIsOn)
					{
						ToggleRadio3(false);
						DisplayHelpText(config.GetStringValue("locales", "nowUsingHandheld", "Now using Handheld Radio"));
					}
					else
					{
						ToggleRadio3(true);
					}
					menu.CloseMenu();
				}
				else if (_item.Text == config.GetStringValue("locales", "soundOption", "Toggle Sounds"))
				{
					// When sounds are disabled in config, the option is greyed out and selecting
					// it changes nothing.
					if (GlobalUseSounds)
					{
						ToggleSounds();
					}
					menu.CloseMenu();
				}
			};

			// GetAwaiter() without awaiting starts these loads but does not wait for them;
			// AnimStart loads its dictionary again before playing.
			utils.LoadAnim(config.GetStringValue("settings", "shoulderDict", "telleren_radio")).GetAwaiter();
			utils.LoadAnim(config.GetStringValue("settings", "chestDict", "telleren_radio2")).GetAwaiter();
			utils.LoadAnim(config.GetStringValue("settings", "rshoulderDict", "radiotalk3@animation")).GetAwaiter();
			utils.LoadAnim(config.GetStringValue("settings", "handheldDict", "ultra@walkie_talkie")).GetAwaiter();
			try
            {
				// Restores the last chosen position with toggle false, so the radio stays off
				// unless onByDefault turned it on. Values other than "1" to "4" are ignored.
				kvp = API.GetResourceKvpString("BDRadioAnim");
				if (!string.IsNullOrEmpty(kvp))
				{
					if (kvp == "1")
					{
						ToggleRadio1(false);
					}
					else if (kvp == "2")
					{
						ToggleRadio2(false);
					}
					else if (kvp == "3")
					{
						ToggleRadio3(false);
					}
					else if (kvp == "4")
					{
						ToggleRadio4(false);
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Runs every frame; while talking it holds control 249 at full value.
		/// </summary>
		private async Task TalkSync()
		{
			if (isTalking)
			{
				API.SetControlNormal(0, 249, 1.0f);
			}
		}

		private async void AnimStart()
        {
			// Once the server has sent Desync, talking never starts again.
			if (desynced) return;

			isTalking = true;
			if (!Game.PlayerPed.IsFalling && !Game.PlayerPed.IsDead && isTalking)
			{
				if(UseSounds) API.SendNuiMessage(JsonConvert.SerializeObject(new NuiMessage("PlaySound", "on", false, "")));
				// 0 means on foot. 1 means driver (the Driver check or seat -1). 2 means any other
				// occupant, or the server-reported inVehicle flag. Cases 1 and 2 take the same
				// branch below.
				int vStatus = 0;
				if (Game.PlayerPed.CurrentVehicle != null || inVehicle)
				{
					if (Game.PlayerPed.CurrentVehicle != null && (Game.PlayerPed.CurrentVehicle.Driver == Game.PlayerPed || (API.GetPedInVehicleSeat(Game.PlayerPed.CurrentVehicle.Handle, -1) == Game.PlayerPed.Handle)))
					{
						vStatus = 1;
					}
					else
					{
						vStatus = 2;
					}
				}
				else
				{
					vStatus = 0;
				}
				// AnimStop may have run during an await. Each of these checks stops a released key
				// from starting the animation or creating a prop.
				if (!isTalking) return;
				if (vStatus == 1 || vStatus == 2)
				{
					await utils.LoadModel(config.GetStringValue("settings", "incarModel", "telleren_police_radio_handset"));
					vDict = config.GetStringValue("settings", "lhandheldDict", "ultra@walkie_talkie");
					vAnim = config.GetStringValue("settings", "lhandheldAnim", "walkie_talkie");
					await utils.LoadAnim(vDict);
					if (!isTalking) return;
					API.TaskPlayAnim(Game.PlayerPed.Handle, vDict, vAnim, 8.0f, 0.0f, -1, 49, 1.0f, false, false, false);
					string sRadioModel = config.GetStringValue("settings", "incarModel", "telleren_police_radio_handset");
					// The object is created at the origin and then attached, so its final
					// placement comes only from the offsets.
					RadioProp = API.CreateObject(API.GetHashKey(sRadioModel), 0, 0, 0, true, true, false);

					string offsetText = config.GetStringValue("settings", "incarOffset", "0.14,0.03,-0.01,116,-239,31");
					// Expects six comma-separated values: the default
					// "0.14,0.03,-0.01,116,-239,31" gives position (0.14, 0.03, -0.01) and
					// rotation (116, -239, 31). Invariant culture keeps '.' as the decimal
					// separator. With too few or bad values, the error is logged and whichever
					// vector failed keeps its last assigned value.
					string[] offsets = offsetText.Split(',');
					try
					{
						PropOffsetCoords = new Vector3(float.Parse(offsets[0], CultureInfo.InvariantCulture), float.Parse(offsets[1], CultureInfo.InvariantCulture), float.Parse(offsets[2], CultureInfo.InvariantCulture));
						PropOffsetRotation = new Vector3(float.Parse(offsets[3], CultureInfo.InvariantCulture), float.Parse(offsets[4], CultureInfo.InvariantCulture), float.Parse(offsets[5], CultureInfo.InvariantCulture));
					}
					catch (Exception e) { Debug.WriteLine(e.Message + e.StackTrace); }

					int bone = API.GetPedBoneIndex(Game.PlayerPed.Handle, 18905);

					API.AttachEntityToEntity(RadioProp, Game.PlayerPed.Handle, bone, PropOffsetCoords.X, PropOffsetCoords.Y, PropOffsetCoords.Z, PropOffsetRotation.X, PropOffsetRotation.Y, PropOffsetRotation.Z, true, false, false, false, 2, true);
					// Releases the model reference; the object already created stays attached.
					API.SetModelAsNoLongerNeeded((uint)API.GetHashKey(sRadioModel));
				}
				else
				{
					await utils.LoadAnim(Dict);
					if (!isTalking) return;
					API.TaskPlayAnim(Game.PlayerPed.Handle, Dict, Anim, 8.0f, 0.0f, -1, 49, 1.0f, false, false, false);

					// Only ToggleRadio3 and ToggleRadio5 set RadioModel, and they also set the
					// offsets used here.
					if (RadioModel != "")
					{
						await utils.LoadModel(RadioModel);
						await Delay(100);
						if (!isTalking) return;
						RadioProp = API.CreateObject(API.GetHashKey(RadioModel), 0, 0, 0, true, true, false);
						int bone = API.GetPedBoneIndex(Game.PlayerPed.Handle, 18905);

						kvp = API.GetResourceKvpString("BDRadioAnim");

						API.AttachEntityToEntity(RadioProp, Game.PlayerPed.Handle, bone, PropOffsetCoords.X, PropOffsetCoords.Y, PropOffsetCoords.Z, PropOffsetRotation.X, PropOffsetRotation.Y, PropOffsetRotation.Z, true, false, false, false, 2, true);
						API.SetModelAsNoLongerNeeded((uint)API.GetHashKey(RadioModel));
					}
				}
			}
		}

		/// <summary>
		/// Runs on every key release while the radio is on, and from CleanUp. It clears both
		/// animation pairs because it does not track which branch of AnimStart ran.
		/// </summary>
		private async void AnimStop()
        {
			if (UseSounds) API.SendNuiMessage(JsonConvert.SerializeObject(new NuiMessage("PlaySound", "off", false, "")));
			Game.PlayerPed.Task.ClearAnimation(Dict, Anim);
			Game.PlayerPed.Task.ClearAnimation(vDict, vAnim);
			isTalking = false;
			if (RadioProp > 0)
            {
				API.DeleteEntity(ref RadioProp);
            }
        }

		/// <summary>
		/// Tick handler active while the radio is on. When the player is not talking, it finds a
		/// handheld or in-car radio object within 0.5 units that is attached to the player, deletes
		/// it and runs AnimStop. The final 1 s delay spaces out the checks.
		/// </summary>
		private async Task CleanUp()
        {
			if (!isTalking)
            {
				int handle = API.GetClosestObjectOfType(Game.PlayerPed.Position.X, Game.PlayerPed.Position.Y, Game.PlayerPed.Position.Z, 0.5f, (uint)API.GetHashKey(config.GetStringValue("settings", "handheldModel", "prop_cs_hand_radio")), false, false, false);
				
				if (handle > 0)
				{
					Prop p = new Prop(handle);
					if (p != null && Game.PlayerPed.IsAttachedTo(p))
					{
						p.Delete();
						AnimStop();
					}
				}
				handle = API.GetClosestObjectOfType(Game.PlayerPed.Position.X, Game.PlayerPed.Position.Y, Game.PlayerPed.Position.Z, 0.5f, (uint)API.GetHashKey(config.GetStringValue("settings", "incarModel", "telleren_police_radio_handset")), false, false, false);
				if (handle > 0)
				{
					Prop p = new Prop(handle);
					if (p != null && Game.PlayerPed.IsAttachedTo(p))
					{
						p.Delete();
						AnimStop();
					}
				}
			}
			await Delay(1000);
        }

		/// <summary>
		/// Rebuilt on each open so the descriptions show the current state; for example, "Toggle
		/// Animation ON" appears while the radio is off.
		/// </summary>
		private async void CreateMenu()
		{
			menu.ClearMenuItems();
			menu.AddMenuItem(new MenuItem(config.GetStringValue("locales", "toggleOption", "Toggle Radio"), "Toggle Animation "+(RadioIsOn ? "OFF" : "ON")) { Enabled = true });
			menu.AddMenuItem(new MenuItem(config.GetStringValue("locales", "shoulderOption", "Use Left Shoulder"), "Use Left Shoulder Radio Animation") { Enabled = true });
			menu.AddMenuItem(new MenuItem(config.GetStringValue("locales", "rshoulderOption", "Use Right Shoulder"), "Use Right Shoulder Radio Animation") { Enabled = true });
			menu.AddMenuItem(new MenuItem(config.GetStringValue("locales", "chestOption", "Use Chest"), "Use Chest Radio Animation") { Enabled = true });
			menu.AddMenuItem(new MenuItem(config.GetStringValue("locales", "handheldOption", "Use Handheld"), "Use Handheld Animation") { Enabled = true });
			menu.AddMenuItem(new MenuItem(config.GetStringValue("locales", "soundOption", "Toggle Sounds"), "Toggle Radio Clicks "+(UseSounds ? "OFF" : "ON")) { Enabled = GlobalUseSounds });
			menu.OpenMenu();
        }

		/// <summary>
		/// Each ToggleRadioN saves its number to the KVP for the next start, selects its dictionary
		/// and clip, and toggles the radio only when toggle is true.
		/// </summary>
		private void ToggleRadio1(bool toggle = true)
        {
			API.SetResourceKvp("BDRadioAnim", "1");
			Dict = config.GetStringValue("settings", "shoulderDict", "telleren_radio2");
			Anim = config.GetStringValue("settings", "shoulderAnim", "radio_anim2");
			// An empty RadioModel stops AnimStart from attaching a prop on foot for this position.
			RadioModel = "";
			if (toggle) ToggleRadioOnAndOff();
		}

		private void ToggleRadio2(bool toggle = true)
        {
			API.SetResourceKvp("BDRadioAnim", "2");
			Dict = config.GetStringValue("settings", "chestDict", "telleren_radio3");
			Anim = config.GetStringValue("settings", "chestAnim", "radio_anim3");
			RadioModel = "";
			if (toggle) ToggleRadioOnAndOff();
		}

		private void ToggleRadio3(bool toggle = true)
        {
			API.SetResourceKvp("BDRadioAnim", "3");
			Dict = config.GetStringValue("settings", "handheldDict", "telleren_radio");
			Anim = config.GetStringValue("settings", "handheldAnim", "radio_anim");
			RadioModel = config.GetStringValue("settings", "handheldModel", "prop_cs_hand_radio");

			// Uses the same six-value offset format as incarOffset in AnimStart.
			string offsetText = config.GetStringValue("settings", "handheldOffset", "0.14,0.03,-0.01,116,-239,31");
			string[] offsets = offsetText.Split(',');
			try
			{
				PropOffsetCoords = new Vector3(float.Parse(offsets[0], CultureInfo.InvariantCulture), float.Parse(offsets[1], CultureInfo.InvariantCulture), float.Parse(offsets[2], CultureInfo.InvariantCulture));
				PropOffsetRotation = new Vector3(float.Parse(offsets[3], CultureInfo.InvariantCulture), float.Parse(offsets[4], CultureInfo.InvariantCulture), float.Parse(offsets[5], CultureInfo.InvariantCulture));
			}
			catch (Exception e) { Debug.WriteLine(e.Message + e.StackTrace); }

			if (toggle) ToggleRadioOnAndOff();
		}

		private void ToggleRadio4(bool toggle = true)
        {
			API.SetResourceKvp("BDRadioAnim", "4");
			Dict = config.GetStringValue("settings", "rshoulderDict", "radiotalk3@animation");
			Anim = config.GetStringValue("settings", "rshoulderAnim", "radiotalk3_clip");
			RadioModel = "";
			if (toggle) ToggleRadioOnAndOff();
		}

		private void ToggleRadio5(bool toggle = true)
		{
			API.SetResourceKvp("BDRadioAnim", "5");
			Dict = config.GetStringValue("settings", "lhandheldDict", "ultra@walkie_talkie");
			Anim = config.GetStringValue("settings", "lhandheldAnim", "walkie_talkie");
			RadioModel = config.GetStringValue("settings", "lhandheldModel", "prop_cs_hand_radio");
			string offsetText = config.GetStringValue("settings", "lhandheldOffset", "0.14,0.03,-0.01,116,-239,31");
			string[] offsets = offsetText.Split(',');
			try
			{
				PropOffsetCoords = new Vector3(float.Parse(offsets[0], CultureInfo.InvariantCulture), float.Parse(offsets[1], CultureInfo.InvariantCulture), float.Parse(offsets[2], CultureInfo.InvariantCulture));
				PropOffsetRotation = new Vector3(float.Parse(offsets[3], CultureInfo.InvariantCulture), float.Parse(offsets[4], CultureInfo.InvariantCulture), float.Parse(offsets[5], CultureInfo.InvariantCulture));
			}
			catch (Exception e) { Debug.WriteLine(e.Message + e.StackTrace); }
			if (toggle) ToggleRadioOnAndOff();
		}

		/// <summary>
		/// Only flips the state and the CleanUp subscription; a running animation keeps playing
		/// until AnimStop.
		/// </summary>
		private void ToggleRadioOnAndOff()
        {
			if(!RadioIsOn)
            {
				Tick += CleanUp;
				DisplayHelpText(config.GetStringValue("locales", "toggleOn", "Radio Animation Toggled ON"));
            }
            else
            {
				Tick -= CleanUp;
				DisplayHelpText(config.GetStringValue("locales", "toggleOff", "Radio Animation Toggled OFF"));
			}
			RadioIsOn = !RadioIsOn;
		}

		private void ToggleSounds()
		{
			// Changes only this player's click setting; GlobalUseSounds stays as configured.
			UseSounds = !UseSounds;
			if (UseSounds)
			{
				DisplayHelpText(config.GetStringValue("locales", "toggleSoundOn", "Radio Sounds Toggled ON"));
			}
			else
			{
				DisplayHelpText(config.GetStringValue("locales", "toggleSoundOff", "Radio Sounds Toggled OFF"));
			}
		}

		/// <summary>
		/// Shows str as a game help message through the "STRING" text component.
		/// </summary>
		private void DisplayHelpText(string str)
		{
			API.SetTextComponentFormat("STRING");
			API.AddTextComponentString(str);
			API.DisplayHelpTextFromStringLabel(0, false, false, -1);
			API.EndTextCommandDisplayHelp(0, false, false, 2000);
		}

		/// <summary>
		/// Serialized by Newtonsoft with the property names as they are, for example
		/// {"action":"PlaySound","value":"on","toggle":false,"message":""}.
		/// </summary>
		private class NuiMessage
		{
			public string action { get; set; }
			public string value { get; set; }
			public bool toggle { get; set; }
			public string message { get; set; }

			public NuiMessage(string action, string value, bool toggle, string message)
			{
				this.action = action;
				this.value = value;
				this.toggle = toggle;
				this.message = message;
			}
		}
	}
}
