// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: messages called by
// reflection, the life cycle (Awake, OnEnable, Start, OnDisable, OnDestroy), coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] public GameObject gameObject;

        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                if (value == on)
                    return;
                on = value;
                if (this is MonoBehaviour m && gameObject.activeInHierarchy && m.awoken)
                {
                    if (value)
                        m.Enable();
                    else
                        m.Disable();
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly ConcurrentDictionary<(Type, string), MethodInfo> methods = new ConcurrentDictionary<(Type, string), MethodInfo>();
        [NonSerialized] internal bool awoken, started, live;

        internal void Message(string name, object arg = null)
        {
            MethodInfo m = methods.GetOrAdd((GetType(), name), k =>
            {
                for (Type t = k.Item1; t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == k.Item2 && mi.GetParameters().Length <= 1)
                            return mi;
                return null;
            });
            if (m == null)
                return;
            try
            {
                m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
            }
            catch (Exception e)
            {
                // As in the engine, an exception in a message is logged and the frame goes on.
                Host.Error(e);
            }
        }

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Message("Awake");
            }
            if (enabled && !destroyed && !live && gameObject.activeInHierarchy)
                Enable();
        }

        internal void Enable()
        {
            live = true;
            Message("OnEnable");
            if (!started && !Host.pendingStarts.Contains(this))
                Host.pendingStarts.Add(this);
        }

        internal void Deactivate()
        {
            Disable();
            Host.coroutines.RemoveAll(c => c.owner == this);
        }

        internal void Disable()
        {
            if (live)
                Message("OnDisable");
            live = false;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // On an object that is not active in the hierarchy the routine still starts here,
            // while Unity logs an error and does not start it.
            var c = new Coroutine { owner = this, routine = routine };
            c.Step();
            if (!c.done)
                Host.coroutines.Add(c);
            return c;
        }

        public void Invoke(string methodName, float time)
        {
            StartCoroutine(Delayed(methodName, time));
        }

        IEnumerator Delayed(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Message(methodName);
        }

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, endOfFrame;
        internal double resumeAt;
        internal int lastFrame;

        internal void Step()
        {
            lastFrame = Host.frame;
            endOfFrame = false;
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                done = true;
                Host.Error(e);
            }
            if (done)
                return;
            // Only these two waits are known here; yielding a Coroutine or another IEnumerator
            // just resumes on a later frame, as null does, whereas Unity waits for that inner
            // routine to finish.
            if (routine.Current is WaitForSeconds w)
                resumeAt = Host.time + w.seconds;
            endOfFrame = routine.Current is WaitForEndOfFrame;
        }

        internal bool Ready => !done && !endOfFrame && lastFrame != Host.frame && Host.time + 1e-6 >= resumeAt;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
