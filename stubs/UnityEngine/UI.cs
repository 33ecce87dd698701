//Stands in for Unity's UI components and the event that a button's clicks call
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach(UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = string.Empty;
        public Color color;
    }

    public class InputField : Component
    {
        public string text = string.Empty;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();

        //A clone keeps none of the original's listeners
        internal override Component Clone(GameObject owner)
        {
            Button copy = (Button)base.Clone(owner);
            copy.onClick = new UnityEvent();
            return copy;
        }
    }
}
