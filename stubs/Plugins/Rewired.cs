// Stand-in for the Rewired input plug-in (not the real plug-in): every player reads UnityEngine.Input by the same action names.
using System.Collections.Generic;

namespace Rewired
{
    public class Player
    {
        public readonly int id;

        public Player(int id) { this.id = id; }

        public float GetAxis(string actionName) { return UnityEngine.Input.GetAxis(actionName); }

        public bool GetButton(string actionName) { return UnityEngine.Input.GetButton(actionName); }

        public bool GetButtonDown(string actionName) { return UnityEngine.Input.GetButtonDown(actionName); }

        public bool GetButtonUp(string actionName) { return UnityEngine.Input.GetButtonUp(actionName); }
    }

    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();

        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

            // The same Player object for the same id every time.
            public Player GetPlayer(int playerId)
            {
                Player p;
                if (!byId.TryGetValue(playerId, out p))
                    byId[playerId] = p = new Player(playerId);
                return p;
            }
        }
    }
}
