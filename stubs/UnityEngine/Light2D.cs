// Stand-in for Unity's Universal Render Pipeline 2D light (UnityEngine.Rendering.Universal): it
// holds the settings the scripts give it; nothing is lit or drawn.
namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public enum LightType { Freeform, Sprite, Point, Global }

        public LightType lightType { get; set; }
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float pointLightInnerRadius { get; set; }
        public float pointLightOuterRadius { get; set; } = 1f;
        public float pointLightInnerAngle { get; set; } = 360f;
        public float pointLightOuterAngle { get; set; } = 360f;
    }
}
