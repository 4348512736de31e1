// Stand-in for Unity's UI package (UnityEngine.UI): Image, Text and Button, which hold what they show.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        [SerializeField] float m_FillAmount = 1;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        /// <summary>Blank art has no size to take.</summary>
        public void SetNativeSize() { }
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>The calls set in the editor: a method of an object, with its arguments.</summary>
        [Serializable]
        public class ButtonClickedEvent
        {
            public List<PersistentCall> calls = new List<PersistentCall>();

            public void AddListener(Object target, string method, params object[] args)
                => calls.Add(new PersistentCall { target = target, method = method, args = args });

            public void Invoke()
            {
                foreach (PersistentCall c in calls) Engine.Send(c.target, c.method, c.args);
            }
        }

        [Serializable]
        public class PersistentCall
        {
            public Object target;
            public string method;
            public object[] args;
        }
    }
}
