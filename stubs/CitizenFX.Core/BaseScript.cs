// Stand-in for CitizenFX.Core's scripts, events and players (FiveM's client and server scripting
// API), run by GameHost in one process: one local player, server id 1.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CitizenFX.Core
{
	public abstract class BaseScript
	{
		readonly bool isServer = GameHost.Current.LoadingServer;

		public EventHandlerDictionary EventHandlers { get; } = new EventHandlerDictionary();

		protected PlayerList Players { get; } = new PlayerList();

		/// <summary>Runs once a frame; a handler never runs again before its last run has finished.</summary>
		protected event Func<Task> Tick
		{
			add => GameHost.Current.AddTick(value);
			remove => GameHost.Current.RemoveTick(value);
		}

		public static Task Delay(int ms) => GameHost.Current.Delay(ms);

		/// <summary>An event on this script's own side, handled at once.</summary>
		public void TriggerEvent(string eventName, params object[] args) => GameHost.Current.Dispatch(isServer, eventName, null, args);

		public static void TriggerServerEvent(string eventName, params object[] args) => GameHost.Current.Send(true, eventName, GameHost.Current.LocalPlayer, args);

		/// <summary>Sends the event to every client.</summary>
		public static void TriggerClientEvent(string eventName, params object[] args) => GameHost.Current.Send(false, eventName, null, args);
	}

	public class EventHandlerDictionary : Dictionary<string, EventHandlerSet>
	{
		public new EventHandlerSet this[string eventName]
		{
			get => TryGetValue(eventName, out var set) ? set : (base[eventName] = new EventHandlerSet());
			set => base[eventName] = value;
		}
	}

	public class EventHandlerSet
	{
		internal readonly List<Delegate> Handlers = new List<Delegate>();

		public static EventHandlerSet operator +(EventHandlerSet set, Delegate handler)
		{
			set.Handlers.Add(handler);
			return set;
		}
	}

	/// <summary>Marks the handler parameter that gets the player who sent the event.</summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public class FromSourceAttribute : Attribute
	{
	}

	public class Player
	{
		public int ServerId { get; }

		public Player(int serverId)
		{
			ServerId = serverId;
		}

		/// <summary>Sends the event to this player's client.</summary>
		public void TriggerEvent(string eventName, params object[] args) => GameHost.Current.Send(false, eventName, this, args);
	}

	public class PlayerList
	{
		/// <summary>The player with that server id, or null when none is connected.</summary>
		public Player this[int serverId] => GameHost.Current.LocalPlayer.ServerId == serverId ? GameHost.Current.LocalPlayer : null;
	}

	public static class Debug
	{
		public static void WriteLine(string message) => GameHost.Current.Show(message);
	}
}
