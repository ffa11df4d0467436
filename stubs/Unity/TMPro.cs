// Stand-in for TextMesh Pro's text, input field and dropdown (not TextMesh Pro's code): only what the game's scripts call.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        int current;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        // Clamped to the options; fires onValueChanged only when the value changes.
        public int value
        {
            get { return current; }
            set
            {
                int v = System.Math.Max(0, System.Math.Min(value, options.Count - 1));
                if (v != current)
                {
                    current = v;
                    onValueChanged.Invoke(v);
                }
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
        }

        public void AddOptions(List<string> newOptions)
        {
            foreach (string option in newOptions)
            {
                options.Add(new OptionData(option));
            }
        }

        // No renderer: the shown option is options[value].text.
        public void RefreshShownValue()
        {
        }
    }
}
