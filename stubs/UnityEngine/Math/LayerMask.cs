// Stand-in for the Unity engine's LayerMask (not the real engine): a bit mask of layers, with a settable name table.
namespace UnityEngine
{
    public struct LayerMask
    {
        int mask;

        public int value { get => mask; set => mask = value; }

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        // Layer names by number. Numbers the game sets in code: 1 (objects made non-solid), 19 (thrown items),
        // 20 (charging agent stopped by walls), 23 (moving fire spewer object), 30 (real objects).
        public static readonly string[] Names = new string[32];

        static LayerMask()
        {
            Names[0] = "Default";
            Names[1] = "TransparentFX";
            Names[2] = "Ignore Raycast";
            Names[4] = "Water";
            Names[5] = "UI";
            Names[19] = "ThrowItem";
            Names[20] = "AgentStoppedByWalls";
            Names[23] = "MovingObject";
            Names[30] = "ObjectReal";
        }

        public static void SetLayerName(int layer, string name) { Names[layer] = name; }

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? (Names[layer] ?? "") : "";

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
                if (Names[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) m |= 1 << l;
            }
            return m;
        }
    }
}
