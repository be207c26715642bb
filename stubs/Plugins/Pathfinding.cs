// Stand-in for the A* Pathfinding plug-in (not the real plug-in): a graph update keeps its settings; there is no graph to change.
using UnityEngine;

namespace Pathfinding
{
    public abstract class GraphModifier : MonoBehaviour
    {
    }

    public class GraphUpdateScene : GraphModifier
    {
        public bool modifyTag;
        public int setTag;
        public int penaltyDelta;

        // There is no navigation graph in the stand-in, so applying the update changes nothing.
        public void Apply()
        {
        }
    }
}

namespace Pathfinding.Serialization.JsonFx
{
    // Only here so that `using Pathfinding.Serialization.JsonFx;` compiles; the game calls nothing in it.
    public class JsonReader
    {
    }
}
