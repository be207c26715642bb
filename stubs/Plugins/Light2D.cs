// Stand-in for the Light2D plug-in (not the real plug-in): light and obstacle sprites keep their colours; nothing is lit.
using UnityEngine;

namespace Light2D
{
    public class CustomSprite : MonoBehaviour
    {
        public Color Color = Color.white;
    }

    public class LightObstacleSprite : CustomSprite
    {
        public Color AdditiveColor;
    }

    public class LightSprite : CustomSprite
    {
    }
}
