// Stand-in for the Unity engine (not Unity's code): UnityEvent and UnityAction. Invoke calls a
// snapshot of the listeners; Instantiate keeps listeners whose target is an engine object,
// pointed at the clone (as the editor's persistent calls are).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }
    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    [Serializable]
    public abstract partial class UnityEventBase
    {
        internal List<Delegate> _calls = new List<Delegate>();

        protected void AddCall(Delegate d) { if (d != null) _calls.Add(d); }
        protected void RemoveCall(Delegate d)
        {
            int i = _calls.FindLastIndex(c => c.Equals(d));
            if (i >= 0) _calls.RemoveAt(i);
        }
        /// <summary>
        /// This clears every listener in the stub, while Unity's RemoveAllListeners keeps the
        /// persistent ones set in the Inspector.
        /// </summary>
        public void RemoveAllListeners() => _calls.Clear();
        /// <summary>
        /// The count here includes any listener whose target is an engine object, including ones
        /// added by AddListener. Unity counts only persistent, Inspector-set listeners.
        /// </summary>
        public int GetPersistentEventCount() => _calls.Count(c => c.Target is Object);
        public int ListenerCount => _calls.Count;
        protected Delegate[] Snapshot() => _calls.ToArray();

        internal UnityEventBase CloneWith(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in _calls)
            {
                if (d.Target is Object target)
                {
                    var t = map != null && map.TryGetValue(target, out var mapped) ? mapped : target;
                    copy._calls.Add(Delegate.CreateDelegate(d.GetType(), t, d.Method));
                }
                else if (d.Target == null) copy._calls.Add(d);
                else if (map == null) copy._calls.Add(d);
            }
            return copy;
        }
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (UnityAction d in Snapshot()) d(); }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in Snapshot()) d(arg0); }
    }

    [Serializable]
    public partial class UnityEvent<T0, T1> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> d in Snapshot()) d(arg0, arg1); }
    }

    [Serializable]
    public partial class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> d in Snapshot()) d(arg0, arg1, arg2); }
    }
}
