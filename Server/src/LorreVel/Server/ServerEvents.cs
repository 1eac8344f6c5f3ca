using CitizenFX.Core;
using CitizenFX.Core.Native;

namespace LorreVel.Server
{
	public partial class ServerMain
	{
		/// <summary>
		/// Only this resource's own start hands out the handle.
		/// </summary>
		private void ResourceStart(string resourceName)
		{
			if (API.GetCurrentResourceName() != resourceName) return;
			prophandle = prophash;
			synchronized = true;
		}

		private void OnPlayerSpawned([FromSource] Player player)
		{
			if (synchronized) player.TriggerEvent("TelleRen-RadioAnimation:StartScript", prophandle);
		}

		/// <summary>
		/// A client gets the handle back only when its settings.ini key is the server's own.
		/// </summary>
		private void DesyncProtector([FromSource] Player player, string key)
		{
			player.TriggerEvent("TelleRen-RadioAnimation:DesyncReturn", key == config.GetStringValue("settings", "DesyncKey", "111111111111") ? prophandle : "none");
		}

		private void Desync()
		{
			synchronized = false;
			TriggerClientEvent("TelleRen-RadioAnimation:Desync");
		}

		/// <summary>
		/// Starts the client of the player with this server id, as PlayerSpawned does, for the server
		/// console or another resource.
		/// </summary>
		private void appsync(int serverId)
		{
			if (synchronized) Players[serverId]?.TriggerEvent("TelleRen-RadioAnimation:StartScript", prophandle);
		}
	}
}
