// Stand-in for Unity's player loop: frames, lifecycle calls, coroutines and end-of-frame destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    /// <summary>Stand-in only: the host and tests drive the game through this.</summary>
    public static class Player
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static List<Action> nextFrame = new List<Action>();

        public static int FrameCount { get; private set; }

        /// <summary>Names of the clips played since the last Reset, oldest first.</summary>
        public static readonly List<string> Sounds = new List<string>();

        static readonly List<GameObject> world = new List<GameObject>();

        /// <summary>Every object in the world, in creation order.</summary>
        public static IEnumerable<GameObject> Objects => world.Where(g => g.InWorld);

        /// <summary>Runs one frame of the given length in unscaled seconds.</summary>
        public static void Frame(float seconds)
        {
            FrameCount++;
            Time.unscaledDeltaTime = seconds;
            // Not clamped here; Unity caps deltaTime at Time.maximumDeltaTime, so a long frame
            // adds less game time there.
            Time.deltaTime = seconds * Time.timeScale;
            Time.unscaledTime += seconds;
            Time.time += Time.deltaTime;

            var due = nextFrame;
            nextFrame = new List<Action>();
            due.ForEach(action => Guard(action));

            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.awoken && !behaviour.started && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Guard(() =>
                    {
                        if (behaviour.Call("Start") is IEnumerator routine)
                        {
                            StartCoroutine(behaviour, routine);
                        }
                    });
                }
            }
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.started && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                {
                    Guard(() => behaviour.Call("Update"));
                }
            }
            // No FixedUpdate or LateUpdate pass runs here; Unity calls LateUpdate after all
            // Updates each frame and FixedUpdate on its fixed timestep.
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.lastStep != FrameCount && coroutine.Ready())
                {
                    coroutine.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);

            var destroying = toDestroy.ToArray();
            toDestroy.Clear();
            foreach (var obj in destroying)
            {
                DestroyNow(obj);
            }
            Input.EndFrame();
        }

        /// <summary>Destroys every object in the world and resets time, as a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.Where(g => g.transform.parent == null).ToArray())
            {
                DestroyNow(go);
            }
            behaviours.Clear();
            coroutines.Clear();
            world.Clear();
            toDestroy.Clear();
            nextFrame.Clear();
            Sounds.Clear();
            Time.timeScale = 1f;
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Input.Reset();
            Resources.Forget();
        }

        /// <summary>Runs the action at the start of the next frame.</summary>
        public static void Later(Action action) => nextFrame.Add(action);

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                behaviours.Add(behaviour);
            }
            else if (component is Transform && !world.Contains(component.gameObject))
            {
                world.Add(component.gameObject);
            }
        }

        /// <summary>Wakes a component whose object has become active: Awake once, then OnEnable.</summary>
        internal static void Enable(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.destroyed)
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Guard(() => behaviour.Call("Awake"));
                }
                if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                {
                    Guard(() => behaviour.Call("OnEnable"));
                }
            }
        }

        /// <summary>Applies a change to the hierarchy and wakes or disables what it turned on or off.</summary>
        internal static void ChangeHierarchy(GameObject go, Action change)
        {
            var wasActive = go.activeInHierarchy;
            change();
            if (!go.InWorld || wasActive == go.activeInHierarchy)
            {
                return;
            }
            if (wasActive)
            {
                Walk(go, g =>
                {
                    StopAll(g);
                    foreach (var behaviour in g.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToArray())
                    {
                        Guard(() => behaviour.Call("OnDisable"));
                    }
                });
            }
            else
            {
                Activate(go);
            }
        }

        /// <summary>Wakes a newly copied object and its children if they are active.</summary>
        internal static void Activate(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                Walk(go, g => g.components.ToList().ForEach(Enable));
            }
        }

        /// <summary>Visits the object and those of its children whose own active flag is on.</summary>
        static void Walk(GameObject go, Action<GameObject> visit)
        {
            visit(go);
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Walk(child.gameObject, visit);
                }
            }
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (!toDestroy.Contains(obj))
            {
                toDestroy.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                var wasActive = go.activeInHierarchy;
                foreach (var component in go.components.ToArray())
                {
                    DestroyComponent(component, wasActive);
                }
                go.destroyed = true;
                go.transform.DetachFromParent();
                world.Remove(go);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component, component.gameObject.activeInHierarchy);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component component, bool wasActive)
        {
            if (component is MonoBehaviour behaviour)
            {
                StopAll(behaviour);
                if (behaviour.awoken)
                {
                    if (wasActive)
                    {
                        Guard(() => behaviour.Call("OnDisable"));
                    }
                    Guard(() => behaviour.Call("OnDestroy"));
                }
                behaviours.Remove(behaviour);
            }
            component.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // Starts even when the owner's object is inactive; Unity refuses then and logs an
            // error.
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var coroutine in coroutines.Where(c => c.owner == (object)owner && c.root == routine))
            {
                coroutine.done = true;
            }
        }

        static void StopAll(GameObject go) => go.components.OfType<MonoBehaviour>().ToList().ForEach(StopAll);

        static void StopAll(MonoBehaviour owner)
        {
            foreach (var coroutine in coroutines.Where(c => c.owner == (object)owner))
            {
                coroutine.done = true;
            }
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.StandIn;

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount => Player.FrameCount;
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeAt;
        internal bool done;
        internal int lastStep;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            this.owner = owner;
            this.root = root;
            stack.Push(root);
        }

        internal bool Ready() => waitingFor switch
        {
            Coroutine other => other.done,
            AsyncOperation operation => operation.isDone,
            WaitForSeconds _ => Time.time >= resumeAt,
            _ => true,
        };

        /// <summary>Runs up to the next yield; a yielded IEnumerator (a CustomYieldInstruction too) runs nested at once.</summary>
        internal void Step()
        {
            lastStep = Time.frameCount;
            waitingFor = null;
            try
            {
                while (!done && stack.Count > 0)
                {
                    var top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    if (top.Current is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    waitingFor = top.Current;
                    if (waitingFor is WaitForSeconds wait)
                    {
                        resumeAt = Time.time + wait.seconds;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        readonly int doneFrame = Time.frameCount + 1;

        public Object asset { get; internal set; }

        /// <summary>
        /// Done on the frame after it was made here; in Unity it is done when the asset has
        /// finished loading.
        /// </summary>
        public override bool isDone => Time.frameCount >= doneFrame;
    }
}
