// Stand-in for UnityEngine.Events: UnityEvent and UnityAction with real runtime listeners. There is no
// inspector, so an event has no persistent listeners (GetPersistentEventCount is 0). The listeners that the host
// adds to a prefab stand for the inspector's: Instantiate copies them onto the copy (Cloner.CloneListener).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        public int GetPersistentEventCount() { return 0; }
        public string GetPersistentMethodName(int index) { return null; }
        public Object GetPersistentTarget(int index) { return null; }
        internal abstract UnityEventBase CloneWith(Func<Delegate, Delegate> cloneListener);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        internal override UnityEventBase CloneWith(Func<Delegate, Delegate> cloneListener)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (UnityAction a in listeners) copy.listeners.Add((UnityAction)cloneListener(a));
            return copy;
        }
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        internal override UnityEventBase CloneWith(Func<Delegate, Delegate> cloneListener)
        {
            var copy = (UnityEvent<T0>)Activator.CreateInstance(GetType());
            foreach (UnityAction<T0> a in listeners) copy.listeners.Add((UnityAction<T0>)cloneListener(a));
            return copy;
        }
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        private readonly List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();
        internal override UnityEventBase CloneWith(Func<Delegate, Delegate> cloneListener)
        {
            var copy = (UnityEvent<T0, T1>)Activator.CreateInstance(GetType());
            foreach (UnityAction<T0, T1> a in listeners) copy.listeners.Add((UnityAction<T0, T1>)cloneListener(a));
            return copy;
        }
        public void AddListener(UnityAction<T0, T1> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in listeners.ToArray()) a(arg0, arg1); }
    }
}
