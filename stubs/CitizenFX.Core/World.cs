// Stand-in for CitizenFX.Core's world classes (FiveM's client API): the local player's ped, a car,
// props, and the vector and control types that the scripts name. GameHost holds their state.
namespace CitizenFX.Core
{
	public static class Game
	{
		public static Ped PlayerPed => GameHost.Current.PlayerPed;
	}

	public struct Vector3
	{
		public float X, Y, Z;

		public static readonly Vector3 Zero = new Vector3(0, 0, 0);

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}

	public enum Control
	{
	}

	public abstract class Entity
	{
		public int Handle { get; }

		protected Entity(int handle)
		{
			Handle = handle;
		}

		/// <summary>The ped and its car stand at one spot; an object is where it was made, or with the ped that it is attached to.</summary>
		public Vector3 Position => GameHost.Current.Objects.TryGetValue(Handle, out var o) ? (o.AttachedTo == 0 ? o.Position : GameHost.Current.PlayerPed.Position) : new Vector3(100, 200, 30);

		/// <summary>True when either entity is attached to the other.</summary>
		public bool IsAttachedTo(Entity entity) => AttachedTo(Handle) == entity.Handle || AttachedTo(entity.Handle) == Handle;

		static int AttachedTo(int handle) => GameHost.Current.Objects.TryGetValue(handle, out var o) ? o.AttachedTo : 0;

		public void Delete()
		{
			if (GameHost.Current.Objects.Remove(Handle))
			{
				GameHost.Current.Show("object " + Handle + " deleted");
			}
		}
	}

	public class Prop : Entity
	{
		public Prop(int handle) : base(handle)
		{
		}
	}

	public class Vehicle : Entity
	{
		public Ped Driver { get; }

		public Vehicle(int handle, Ped driver) : base(handle)
		{
			Driver = driver;
		}
	}

	public class Ped : Entity
	{
		public bool IsFalling { get; }
		public bool IsDead { get; }
		public Vehicle CurrentVehicle { get; set; }
		/// <summary>The animation playing, as "dictionary/name", or null.</summary>
		public string Animation { get; set; }
		public Tasks Task { get; }

		public Ped(int handle) : base(handle)
		{
			Task = new Tasks(this);
		}
	}

	public class Tasks
	{
		readonly Ped ped;

		public Tasks(Ped ped)
		{
			this.ped = ped;
		}

		public void ClearAnimation(string animDict, string animName)
		{
			if (ped.Animation == animDict + "/" + animName)
			{
				ped.Animation = null;
				GameHost.Current.Show("animation cleared: " + animDict + "/" + animName);
			}
		}
	}
}
