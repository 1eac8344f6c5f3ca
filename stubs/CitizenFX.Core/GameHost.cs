// Stand-in for the game and its server (FiveM), which cannot run here: the host's part. It loads
// one resource's scripts, server and client in one process, and runs them on one thread in frames
// of game time. It feeds them what a player types and presses, and prints one short line for every
// effect that a player would see or hear; the same lines are kept in Log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace CitizenFX.Core
{
	public class GameHost : SynchronizationContext
	{
		public const int FrameMs = 10;
		public static new GameHost Current { get; private set; }

		public readonly string ResourcesFolder, ResourceName;
		public readonly List<string> Log = new List<string>();
		public readonly Ped PlayerPed = new Ped(1);
		public readonly Player LocalPlayer = new Player(1);
		/// <summary>Controls held during the last frame.</summary>
		public readonly HashSet<int> HeldControls = new HashSet<int>();
		/// <summary>Objects in the world by handle: model hash, where it was made, and the entity it is attached to (0 for none).</summary>
		public readonly Dictionary<int, (uint Model, Vector3 Position, int AttachedTo)> Objects = new Dictionary<int, (uint, Vector3, int)>();
		public Action<int> MenuSelect;
		public int Time { get; private set; }

		internal readonly Dictionary<string, Delegate> Commands = new Dictionary<string, Delegate>(StringComparer.OrdinalIgnoreCase);
		internal readonly Dictionary<string, string> KeyMappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		internal readonly Dictionary<string, int> Requested = new Dictionary<string, int>();
		internal readonly Dictionary<uint, string> HashNames = new Dictionary<uint, string>();
		internal string HelpText = "";
		internal bool LoadingServer;
		internal int NextHandle = 100;
		readonly List<BaseScript> servers = new List<BaseScript>(), clients = new List<BaseScript>();
		readonly List<Tick> ticks = new List<Tick>();
		readonly List<(int Due, TaskCompletionSource<bool> Done)> delays = new List<(int, TaskCompletionSource<bool>)>();
		readonly Queue<(SendOrPostCallback Callback, object State)> posted = new Queue<(SendOrPostCallback, object)>();

		class Tick
		{
			public Func<Task> Handler;
			public Task Last;
		}

		public GameHost(string resourcesFolder, string resourceName)
		{
			ResourcesFolder = resourcesFolder;
			ResourceName = resourceName;
			Current = this;
		}

		internal string KvpFile => Path.Combine(ResourcesFolder, ResourceName, ".kvp");

		public void Show(string line)
		{
			Log.Add(line);
			Console.WriteLine(line);
		}

		/// <summary>Loads the server script, then the client script, and starts the resource on both sides.</summary>
		public void Start(Func<BaseScript> server, Func<BaseScript> client) => Enter(() =>
		{
			LoadingServer = true;
			servers.Add(server());
			LoadingServer = false;
			clients.Add(client());
			Dispatch(true, "onResourceStart", null, ResourceName);
			Dispatch(false, "onResourceStart", null, ResourceName);
		});

		public void Wait(int ms) => Enter(() =>
		{
			for (int end = Time + ms; Time < end;)
			{
				Frame();
			}
		});

		/// <summary>A console line: the command's name, then its arguments.</summary>
		public void Command(string line) => Enter(() =>
		{
			var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return;
			}
			if (!Commands.TryGetValue(words[0], out var handler))
			{
				Show("No such command " + words[0] + ".");
				return;
			}
			handler.DynamicInvoke(handler.Method.GetParameters().Length == 0 ? new object[0] : new object[] { 0, words.Skip(1).Cast<object>().ToList(), line });
		});

		public void Press(string key)
		{
			if (KeyMappings.TryGetValue(key, out var command))
			{
				Command(command);
			}
		}

		public void Release(string key)
		{
			if (KeyMappings.TryGetValue(key, out var command))
			{
				Command("-" + command.Substring(1));
			}
		}

		public void SelectMenuItem(int number) => Enter(() =>
		{
			if (MenuSelect == null)
			{
				Show("No menu is open.");
				return;
			}
			MenuSelect(number);
		});

		/// <summary>Puts the player into a car as its driver, or out of it again.</summary>
		public void ToggleVehicle()
		{
			PlayerPed.CurrentVehicle = PlayerPed.CurrentVehicle == null ? new Vehicle(NextHandle++, PlayerPed) : null;
			Show(PlayerPed.CurrentVehicle == null ? "vehicle: player is on foot" : "vehicle: player drives car " + PlayerPed.CurrentVehicle.Handle);
		}

		/// <summary>Raises an event on the server as another resource would.</summary>
		public void ServerEvent(string name, params object[] args) => Enter(() => Dispatch(true, name, null, args));

		/// <summary>Raises an event on the client as another resource would.</summary>
		public void ClientEvent(string name, params object[] args) => Enter(() => Dispatch(false, name, null, args));

		public override void Post(SendOrPostCallback callback, object state) => posted.Enqueue((callback, state));

		internal Task Delay(int ms)
		{
			var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			delays.Add((Time + ms, done));
			return done.Task;
		}

		internal void AddTick(Func<Task> handler) => ticks.Add(new Tick { Handler = handler });

		internal void RemoveTick(Func<Task> handler)
		{
			int index = ticks.FindIndex(t => t.Handler.Equals(handler));
			if (index >= 0)
			{
				ticks.RemoveAt(index);
			}
		}

		/// <summary>Loaded from the frame after the request, as the game streams them.</summary>
		internal void Request(string name)
		{
			if (!Requested.ContainsKey(name))
			{
				Requested[name] = Time;
			}
		}

		internal bool IsLoaded(string name) => Requested.TryGetValue(name, out int at) && at < Time;

		/// <summary>A network event: it arrives after the sender's code has run.</summary>
		internal void Send(bool server, string name, Player source, object[] args) => Post(_ => Dispatch(server, name, source, args), null);

		internal void Dispatch(bool server, string name, Player source, params object[] args)
		{
			if (!server && name == "chat:addSuggestion")
			{
				Show("chat suggestion: " + string.Join(" - ", args));
				return;
			}
			foreach (var script in (server ? servers : clients).ToList())
			{
				if (script.EventHandlers.TryGetValue(name, out var set))
				{
					foreach (var handler in set.Handlers.ToList())
					{
						Run(() => handler.DynamicInvoke(Arguments(handler.Method.GetParameters(), source, args)));
					}
				}
			}
		}

		/// <summary>Each argument converted to its parameter's type; a [FromSource] parameter gets the source player.</summary>
		static object[] Arguments(ParameterInfo[] parameters, Player source, object[] args)
		{
			var values = new object[parameters.Length];
			int next = 0;
			for (int i = 0; i < parameters.Length; i++)
			{
				var type = parameters[i].ParameterType;
				if (parameters[i].GetCustomAttribute<FromSourceAttribute>() != null)
				{
					values[i] = source;
				}
				else if (next < args.Length)
				{
					var arg = args[next++];
					values[i] = type.IsInstanceOfType(arg) ? arg : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
				}
				else if (type.IsValueType)
				{
					values[i] = Activator.CreateInstance(type);
				}
			}
			return values;
		}

		/// <summary>Runs each Tick handler whose last run has finished, then resumes the scripts whose Delay is due.</summary>
		void Frame()
		{
			Time += FrameMs;
			HeldControls.Clear();
			foreach (var tick in ticks.ToList())
			{
				if (tick.Last != null && !tick.Last.IsCompleted)
				{
					continue;
				}
				if (tick.Last != null && tick.Last.IsFaulted)
				{
					Show("SCRIPT ERROR: " + tick.Last.Exception.InnerException.Message);
				}
				Run(() => tick.Last = tick.Handler());
			}
			foreach (var delay in delays.Where(d => d.Due <= Time).ToList())
			{
				delays.Remove(delay);
				delay.Done.SetResult(true);
			}
			Drain();
		}

		void Drain()
		{
			while (posted.Count > 0)
			{
				var next = posted.Dequeue();
				Run(() => next.Callback(next.State));
			}
		}

		void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				while (e.InnerException != null)
				{
					e = e.InnerException;
				}
				Show("SCRIPT ERROR: " + e.Message);
			}
		}

		/// <summary>All script code runs inside here, on this thread, with this host as its context.</summary>
		void Enter(Action action)
		{
			var previous = SynchronizationContext.Current;
			SetSynchronizationContext(this);
			try
			{
				Run(action);
				Drain();
			}
			finally
			{
				SetSynchronizationContext(previous);
			}
		}
	}
}
