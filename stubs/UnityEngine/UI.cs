// Stand-in for the Unity engine: the UI components that src/ reads, writes and clicks.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public class ButtonClickedEvent
        {
            private readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call)
            {
                listeners.Add(call);
            }

            /// <summary>
            /// Runs the listeners, as a click on the button does.
            /// </summary>
            public void Invoke()
            {
                foreach (Action listener in listeners.ToArray())
                {
                    listener();
                }
            }
        }

        private readonly ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return clicked; }
        }
    }

    public class InputField : Component
    {
        private string value = string.Empty;

        /// <summary>
        /// Null is stored as an empty string, as Unity does.
        /// </summary>
        public string text
        {
            get { return value; }
            set { this.value = value ?? string.Empty; }
        }
    }

    public class Text : Component
    {
        private string value = string.Empty;

        /// <summary>
        /// Null is stored as an empty string, as Unity does.
        /// </summary>
        public string text
        {
            get { return value; }
            set { this.value = value ?? string.Empty; }
        }
    }
}
