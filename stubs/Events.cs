// Stand-in for the Unity engine, not Unity itself: UnityAction and UnityEvent, with the members that
// src/ uses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate listener) => listeners.Add(listener);
        protected void Remove(Delegate listener) => listeners.Remove(listener);
        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>The listeners in the order added, less those whose object has been destroyed, as in Unity.</summary>
        protected IEnumerable<T> Listeners<T>() => listeners.ToList().Where(l => !(l.Target is Object o && o == null)).Cast<T>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke()
        {
            foreach (var call in Listeners<UnityAction>())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0)
        {
            foreach (var call in Listeners<UnityAction<T0>>())
            {
                call(arg0);
            }
        }
    }
}
