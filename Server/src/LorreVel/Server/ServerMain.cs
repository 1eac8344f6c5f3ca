using System;
using CitizenFX.Core;

namespace LorreVel.Server
{
    public partial class ServerMain : BaseScript
    {
        /// <summary>
        /// Settings come from settings.ini, read under the TelleRen-RadioAnimation name.
        /// </summary>
        private Config.Reader.iniconfig config = new Config.Reader.iniconfig("TelleRen-RadioAnimation", "settings.ini");
        private bool synchronized = false;
        private string prophash = TelleRen.GenUtil.AlphaNumeric("2ds4bu1s");
        /// <summary>
        /// Starts as the literal "none" until something else assigns it.
        /// </summary>
        private string prophandle = "none";

        public ServerMain()
        {
            // Each delegate's parameter types must match the arguments the event sends, or the
            // handler won't bind.
            EventHandlers["TelleRen-RadioAnimation:appsync"] += new Action<int>(appsync);
            EventHandlers["TelleRen-RadioAnimation:PlayerSpawned"] += new Action<Player>(OnPlayerSpawned);
            EventHandlers["TelleRen-RadioAnimation:DesyncProtector"] += new Action<Player, string>(DesyncProtector);
            EventHandlers["TelleRen-RadioAnimation:Desync"] += new Action(Desync);
            // onResourceStart passes the starting resource's name.
            EventHandlers["onResourceStart"] += new Action<string>(ResourceStart);
        }
    }
}
