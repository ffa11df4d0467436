// Stand-in for the Unity player loop (not Unity's code): the host drives frames through StandIn.Engine.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using DG.Tweening;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace StandIn
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Tween> tweens = new List<Tween>();
        static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();
        static readonly Stopwatch clock = new Stopwatch();
        static MainThreadContext context = new MainThreadContext();
        static int frameCount;
        const double FrameSeconds = 1.0 / 60.0;

        // Every GameObject made since Reset, in creation order.
        public static IReadOnlyList<GameObject> Objects => objects;

        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            tweens.Clear();
            context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(context);
            frameCount = 0;
            clock.Reset();
            Time.deltaTime = 0f;
        }

        public static void Frame()
        {
            if (SynchronizationContext.Current != context)
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
            frameCount++;
            // Time.deltaTime is the real time since the previous Frame, with no upper limit, and
            // the first frame uses 1/60 s. Unity caps deltaTime at Time.maximumDeltaTime, but here
            // a host that waits 2 s between calls gives Update and the tweens a single 2 s step.
            Time.deltaTime = clock.IsRunning ? (float)clock.Elapsed.TotalSeconds : (float)FrameSeconds;
            clock.Restart();

            // Only work queued before this frame; what it queues waits for the next frame.
            context.RunPending();

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && mb.awoken && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            // Only the object's activeInHierarchy is tested here (and for Start above), not the
            // component's own enabled flag. Unity calls Start and Update only while the component
            // is also enabled.
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.gameObject.activeInHierarchy)
                {
                    Call(mb, "Update");
                }
            }

            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.killed || tween.createdFrame >= frameCount)
                {
                    continue;
                }
                bool done;
                try
                {
                    done = tween.Advance(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done)
                {
                    tweens.Remove(tween);
                }
            }
        }

        public static void RunFor(double seconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < seconds)
            {
                PacedFrame();
            }
        }

        public static bool RunUntil(Func<bool> condition, double timeoutSeconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                if (condition())
                {
                    return true;
                }
                if (sw.Elapsed.TotalSeconds >= timeoutSeconds)
                {
                    return false;
                }
                PacedFrame();
            }
        }

        static void PacedFrame()
        {
            Stopwatch sw = Stopwatch.StartNew();
            Frame();
            double rest = FrameSeconds - sw.Elapsed.TotalSeconds;
            if (rest > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
        }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static void Register(MonoBehaviour mb) => behaviours.Add(mb);

        internal static void AddTween(Tween tween)
        {
            tween.createdFrame = frameCount;
            tweens.Add(tween);
        }

        // A killed tween is skipped also when the frame that kills it has already listed it.
        internal static void KillTweens(object target)
        {
            foreach (Tween tween in tweens.FindAll(t => t.target == target))
            {
                tween.killed = true;
                tweens.Remove(tween);
            }
        }

        // Runs Awake/OnEnable or OnDisable after go's activeInHierarchy may have changed.
        internal static void OnHierarchyChange(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now)
            {
                Wake(go);
            }
            else if (wasActive && !now)
            {
                Sleep(go);
            }
        }

        // Depth-first, parent first; each object is checked when reached (an Awake may hide others).
        static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in new List<Component>(go.Components))
            {
                if (c is MonoBehaviour mb)
                {
                    WakeComponent(mb);
                }
            }
            Transform t = go.transform;
            foreach (Transform child in Children(t))
            {
                Wake(child.gameObject);
            }
        }

        internal static void WakeComponent(MonoBehaviour mb)
        {
            if (!mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (!mb.enabledActive && mb.gameObject.activeInHierarchy)
            {
                mb.enabledActive = true;
                Call(mb, "OnEnable");
            }
        }

        static void Sleep(GameObject go)
        {
            foreach (Component c in new List<Component>(go.Components))
            {
                if (c is MonoBehaviour mb && mb.enabledActive)
                {
                    mb.enabledActive = false;
                    Call(mb, "OnDisable");
                }
            }
            foreach (Transform child in Children(go.transform))
            {
                Sleep(child.gameObject);
            }
        }

        static Transform[] Children(Transform t)
        {
            var result = new Transform[t.childCount];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = t.GetChild(i);
            }
            return result;
        }

        // Calls a parameterless lifecycle method (any access) declared on the runtime type or a base.
        static void Call(MonoBehaviour mb, string name)
        {
            System.Type type = mb.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (System.Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(name, flags, null, System.Type.EmptyTypes, null);
                }
                methods[(type, name)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                // The return value is dropped, so a Start or other lifecycle method that returns
                // IEnumerator does not run as a coroutine, unlike Unity, which starts it as one.
                method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // Continuations posted from any thread run on the main thread in a later Frame.
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            readonly int mainThread = Environment.CurrentManagedThreadId;

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Environment.CurrentManagedThreadId == mainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    Post(s =>
                    {
                        try
                        {
                            d(s);
                        }
                        catch (Exception e)
                        {
                            error = e;
                        }
                        finally
                        {
                            done.Set();
                        }
                    }, state);
                    done.Wait();
                    if (error != null)
                    {
                        throw new TargetInvocationException(error);
                    }
                }
            }

            public override SynchronizationContext CreateCopy() => this;

            internal void RunPending()
            {
                int count = queue.Count;
                for (int i = 0; i < count && queue.TryDequeue(out var item); i++)
                {
                    try
                    {
                        item.Item1(item.Item2);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
