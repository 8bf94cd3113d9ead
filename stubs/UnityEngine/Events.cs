// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent (runtime listeners, and the persistent ones
// that prefab files bind, which a copy keeps).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();
        internal readonly List<Delegate> persistent = new List<Delegate>();
        public void RemoveAllListeners() => listeners.Clear();
        internal UnityEventBase CopyPersistent()
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.persistent.AddRange(persistent);
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction a in persistent.Concat(listeners).ToList()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in persistent.Concat(listeners).ToList()) a(arg0); }
    }
}
