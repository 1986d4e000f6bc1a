// Stand-in for Unity: UnityEngine.UI and TMPro. Nothing is drawn; the host reads what they hold.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    }

    public class Button : Behaviour
    {
        private readonly UnityEvent _onClick = new UnityEvent();

        public UnityEvent onClick { get { return _onClick; } }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = string.Empty;
    }

    public class TMP_Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        private readonly UnityEvent<int> _onValueChanged = new UnityEvent<int>();
        [SerializeField]
        private int _value;

        public List<OptionData> options = new List<OptionData>();

        public UnityEvent<int> onValueChanged { get { return _onValueChanged; } }

        /// <summary>Setting a new value, clamped to the options, raises onValueChanged.</summary>
        public int value
        {
            get { return _value; }
            set
            {
                // Unlike TMP_Dropdown, which ignores a new value while it has no options, this
                // stub still sets it, clamped to 0, and raises onValueChanged.
                if (value == _value) return;
                SetValueWithoutNotify(value);
                _onValueChanged.Invoke(_value);
            }
        }

        public void SetValueWithoutNotify(int input) { _value = Math.Max(0, Math.Min(input, options.Count - 1)); }
        public void ClearOptions() { options.Clear(); _value = 0; }
        public void AddOptions(List<OptionData> options) { this.options.AddRange(options); }
    }
}
