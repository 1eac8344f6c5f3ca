using System.Threading.Tasks;
using CitizenFX.Core;
using CitizenFX.Core.Native;

namespace TelleRen.Utilities.Client
{
	public class CommonFunctions
	{
		/// <summary>
		/// Requests the animation dictionary and waits, a frame at a time, until the game has loaded it.
		/// </summary>
		public async Task LoadAnim(string dict)
		{
			API.RequestAnimDict(dict);
			while (!API.HasAnimDictLoaded(dict))
			{
				await BaseScript.Delay(1);
			}
		}

		/// <summary>
		/// Requests the model by its hash and waits, a frame at a time, until the game has loaded it.
		/// </summary>
		public async Task LoadModel(string model)
		{
			uint hash = (uint)API.GetHashKey(model);
			API.RequestModel(hash);
			while (!API.HasModelLoaded(hash))
			{
				await BaseScript.Delay(1);
			}
		}
	}
}
