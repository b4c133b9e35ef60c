// Stand-in for the Unity engine (UnityEngine): MonoBehaviour messages, coroutines and yield instructions, script attributes; AOT.MonoPInvokeCallbackAttribute.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awakeCalled, enabledCalled, startCalled;
        Messages msgs;
        internal Messages Msgs => msgs ?? (msgs = Messages.For(GetType()));

        internal override void Activate()
        {
            if (!awakeCalled)
            {
                awakeCalled = true;
                Messages.Call(this, Msgs.Awake);
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
            if (enabled && !enabledCalled)
            {
                enabledCalled = true;
                Messages.Call(this, Msgs.OnEnable);
                if (!startCalled) EngineHost.pendingStart.Add(this);
            }
        }

        internal override void Deactivate()
        {
            if (!enabledCalled) return;
            enabledCalled = false;
            Messages.Call(this, Msgs.OnDisable);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            EngineHost.coroutines.Add(co);
            EngineHost.Advance(co);
            return co;
        }
    }

    // Message methods found by name (any access), most derived first, as Unity does.
    internal sealed class Messages
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;
        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

        public static Messages For(Type t)
        {
            Messages m;
            if (cache.TryGetValue(t, out m)) return m;
            m = new Messages
            {
                Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"), Update = Find(t, "Update"),
                LateUpdate = Find(t, "LateUpdate"), OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy"),
                OnApplicationQuit = Find(t, "OnApplicationQuit"),
            };
            cache[t] = m;
            return m;
        }

        static MethodInfo Find(Type t, string name)
        {
            const BindingFlags f = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var c = t; c != null && c != typeof(MonoBehaviour) && c != typeof(ScriptableObject) && c != typeof(object); c = c.BaseType)
            {
                var m = c.GetMethod(name, f, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        public static void Call(object target, MethodInfo m)
        {
            if (m == null) return;
            try
            {
                object r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
                var e = r as IEnumerator;
                var mb = target as MonoBehaviour;
                // Any message returning IEnumerator is started as a coroutine here, including
                // Awake and Update, which Unity does not run as coroutines.
                if (e != null && mb != null) mb.StartCoroutine(e);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex, target as Object);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitFor;
        internal int resumeFrame;
        internal double resumeTime;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        /// <summary>
        /// Only the one-type constructor exists in this stub, so m_Type1 and m_Type2 stay null;
        /// Unity also offers two- and three-type constructors.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
