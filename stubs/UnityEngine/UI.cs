// Stand-in for Unity's UI package (UnityEngine.UI): a slider's value, which the host moves.
namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        private float sliderValue;

        /// <summary>
        /// Kept in the slider's default range, 0..1.
        /// </summary>
        public float value { get => sliderValue; set => sliderValue = Mathf.Clamp01(value); }
    }
}
