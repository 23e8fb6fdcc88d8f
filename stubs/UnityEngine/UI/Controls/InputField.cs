// Stand-in of the Unity engine: InputField (real: setting text keeps it within characterLimit, shows it on the text
// component and invokes onValueChanged on a change; no keyboard editing).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string m_Text = string.Empty;
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // 0: no limit.
        public int characterLimit { get; set; }

        // The Text that shows the value.
        public Text textComponent { get; set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                    return;
                string newText = value ?? string.Empty;
                if (characterLimit > 0 && newText.Length > characterLimit)
                    newText = newText.Substring(0, characterLimit);
                m_Text = newText;
                if (textComponent != null)
                    textComponent.text = m_Text;
                m_OnValueChanged.Invoke(m_Text);
            }
        }
    }
}
