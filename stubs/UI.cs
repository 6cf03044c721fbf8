// Stand-in for Unity's UI and TextMeshPro packages so the scripts in src/ run outside Unity: the
// slider and the text label that the scripts read and write.
using System;

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        float current;

        public float minValue;
        public float maxValue = 1;

        // The value always stays between minValue and maxValue.
        public float value { get => current; set => current = Math.Clamp(value, minValue, maxValue); }
    }
}

namespace UnityEngine.UIElements
{
    // Nothing here is called; the type only lets a script's `using UnityEngine.UIElements;` compile.
    public class VisualElement { }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
