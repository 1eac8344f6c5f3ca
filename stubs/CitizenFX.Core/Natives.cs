// Stand-in for CitizenFX.Core.Native (FiveM's game natives): the natives that the scripts call,
// working on GameHost's world, resource folder and key-value store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CitizenFX.Core.Native
{
	public enum Hash : ulong
	{
		LOAD_RESOURCE_FILE,
	}

	public static class Function
	{
		/// <summary>LOAD_RESOURCE_FILE(resource, file): the file's text, or null when it is missing.</summary>
		public static T Call<T>(Hash hash, params object[] args)
		{
			// This stub ignores the hash and treats every call as LOAD_RESOURCE_FILE, reading the
			// file from GameHost's resources folder, whereas CitizenFX's Function.Call invokes
			// whichever native the hash names.
			string path = Path.Combine(GameHost.Current.ResourcesFolder, (string)args[0], (string)args[1]);
			return (T)(object)(File.Exists(path) ? File.ReadAllText(path) : null);
		}
	}

	public static class API
	{
		static GameHost Host => GameHost.Current;

		public static string GetCurrentResourceName() => Host.ResourceName;

		/// <summary>
		/// The restricted flag is ignored here, so any command may run; in FiveM a restricted
		/// command needs an ACE permission.
		/// </summary>
		public static void RegisterCommand(string commandName, Delegate handler, bool restricted) => Host.Commands[commandName] = handler;

		public static void RegisterKeyMapping(string commandString, string description, string defaultMapper, string defaultParameter)
		{
			Host.KeyMappings[defaultParameter] = commandString;
			Host.Show("key mapping: " + defaultParameter + " runs " + commandString + " (" + description + ")");
		}

		static Dictionary<string, string> Kvp() => File.Exists(Host.KvpFile)
			? File.ReadAllLines(Host.KvpFile).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1])
			: new Dictionary<string, string>();

		public static string GetResourceKvpString(string key) => Kvp().TryGetValue(key, out var value) ? value : null;

		public static void SetResourceKvp(string key, string value)
		{
			var kvp = Kvp();
			kvp[key] = value;
			File.WriteAllLines(Host.KvpFile, kvp.Select(p => p.Key + "=" + p.Value));
			Host.Show("kvp saved: " + key + "=" + value);
		}

		/// <summary>The control counts as held for this frame.</summary>
		public static void SetControlNormal(int padIndex, int control, float amount) => Host.HeldControls.Add(control);

		/// <summary>Hands the message to the resource's page.</summary>
		public static void SendNuiMessage(string jsonString) => Host.Show("nui: " + jsonString);

		public static void SetTextComponentFormat(string format) => Host.HelpText = "";

		public static void AddTextComponentString(string text) => Host.HelpText += text;

		public static void DisplayHelpTextFromStringLabel(int p0, bool p1, bool beep, int duration) => ShowHelp();

		public static void EndTextCommandDisplayHelp(int p0, bool loop, bool beep, int duration) => ShowHelp();

		static void ShowHelp()
		{
			if (Host.HelpText != "")
			{
				Host.Show("help: " + Host.HelpText);
				Host.HelpText = "";
			}
		}

		/// <summary>Jenkins' one-at-a-time hash of the lower-cased name.</summary>
		public static int GetHashKey(string name)
		{
			uint hash = 0;
			foreach (char c in name.ToLowerInvariant())
			{
				hash += c;
				hash += hash << 10;
				hash ^= hash >> 6;
			}
			hash += hash << 3;
			hash ^= hash >> 11;
			hash += hash << 15;
			Host.HashNames[hash] = name;
			return (int)hash;
		}

		public static void RequestAnimDict(string animDict) => Host.Request("anim:" + animDict);

		public static bool HasAnimDictLoaded(string animDict) => Host.IsLoaded("anim:" + animDict);

		public static void RequestModel(uint model) => Host.Request("model:" + model);

		public static bool HasModelLoaded(uint model) => Host.IsLoaded("model:" + model);

		public static void SetModelAsNoLongerNeeded(uint model) => Host.Requested.Remove("model:" + model);

		/// <summary>Plays only an animation whose dictionary has loaded.</summary>
		public static void TaskPlayAnim(int ped, string animDictionary, string animationName, float blendInSpeed, float blendOutSpeed, int duration, int flag, float playbackRate, bool lockX, bool lockY, bool lockZ)
		{
			if (ped == Host.PlayerPed.Handle && HasAnimDictLoaded(animDictionary))
			{
				Host.PlayerPed.Animation = animDictionary + "/" + animationName;
				Host.Show("animation played: " + Host.PlayerPed.Animation);
			}
		}

		/// <summary>A new object of a loaded model, else 0.</summary>
		public static int CreateObject(int modelHash, float x, float y, float z, bool isNetwork, bool netMissionEntity, bool doorFlag)
		{
			if (!HasModelLoaded((uint)modelHash))
			{
				return 0;
			}
			int handle = Host.NextHandle++;
			Host.Objects[handle] = ((uint)modelHash, new Vector3(x, y, z), 0);
			Host.Show("object " + handle + " created: " + Host.HashNames[(uint)modelHash]);
			return handle;
		}

		/// <summary>
		/// This stub gives back the bone id itself, while the game's native maps the bone id to
		/// that ped's bone index, a different number.
		/// </summary>
		public static int GetPedBoneIndex(int ped, int boneId) => boneId;

		public static int GetPedInVehicleSeat(int vehicle, int index) => index == -1 && Host.PlayerPed.CurrentVehicle?.Handle == vehicle ? Host.PlayerPed.CurrentVehicle.Driver.Handle : 0;

		public static void AttachEntityToEntity(int entity1, int entity2, int boneIndex, float xPos, float yPos, float zPos, float xRot, float yRot, float zRot, bool p9, bool useSoftPinning, bool collision, bool isPed, int vertexIndex, bool fixedRot)
		{
			if (Host.Objects.TryGetValue(entity1, out var o))
			{
				Host.Objects[entity1] = (o.Model, o.Position, entity2);
				Host.Show(string.Format(CultureInfo.InvariantCulture, "object {0} attached to ped {1} at {2}, {3}, {4} turned {5}, {6}, {7}", entity1, entity2, xPos, yPos, zPos, xRot, yRot, zRot));
			}
		}

		/// <summary>The nearest object of that model within the radius, or 0.</summary>
		public static int GetClosestObjectOfType(float x, float y, float z, float radius, uint modelHash, bool isMission, bool p6, bool p7)
		{
			return Host.Objects.Where(o => o.Value.Model == modelHash)
				.Select(o => (Handle: o.Key, Position: new Prop(o.Key).Position))
				.Select(o => (o.Handle, Distance: Math.Sqrt(Math.Pow(o.Position.X - x, 2) + Math.Pow(o.Position.Y - y, 2) + Math.Pow(o.Position.Z - z, 2))))
				.Where(o => o.Distance <= radius).OrderBy(o => o.Distance).Select(o => o.Handle).FirstOrDefault();
		}

		public static void DeleteEntity(ref int entity)
		{
			new Prop(entity).Delete();
			entity = 0;
		}
	}
}
