// Stands in for Unity's engine: the scene registry and the player loop. The start builds a scene with
// `new GameObject`, loads it and runs frames of 0.02 s: FixedUpdate, physics, Update, coroutines. Messages are
// called by name, private ones too, and what they throw is logged as LogType.Exception, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int resumeFrame;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static bool loaded;

        // Ends the scene and all that a run of the program holds, PlayerPrefs aside, as a new start does.
        public static void Clear()
        {
            objects.ToList().ForEach(o => o.Remove());
            routines.Clear();
            loaded = false;
            Time.frame = 0;
            Input.Release();
            Application.Clear();
        }

        // Awake of every component on an active object of the scene built so far.
        public static void LoadScene()
        {
            loaded = true;
            objects.ToList().ForEach(Wake);
        }

        public static void Frame()
        {
            Broadcast("FixedUpdate");
            foreach (Rigidbody body in Object.FindObjectsOfType(typeof(Rigidbody)))
            {
                if (body.isKinematic) continue;
                // Every non-kinematic body falls and moves here, with no collisions, drag or
                // useGravity check, unlike Unity's physics.
                body.velocity += gravity * Time.deltaTime;
                body.transform.position += body.velocity * Time.deltaTime;
            }
            Broadcast("Update");
            Time.frame++;
            foreach (Routine routine in routines.Where(r => r.resumeFrame <= Time.frame).ToList())
            {
                Step(routine);
            }
            Input.Release();
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType(typeof(MonoBehaviour)))
            {
                if (!behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    // A behaviour that is disabled at this point is marked started but skipped by
                    // Call, so it never gets Start, while Unity calls Start when it is first
                    // enabled.
                    behaviour.started = true;
                    Call(behaviour, "Start", null);
                }
            }
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType(typeof(MonoBehaviour)))
            {
                if (behaviour.started && behaviour && behaviour.gameObject.activeInHierarchy) Call(behaviour, message, null);
            }
        }

        internal static void Wake(GameObject gameObject)
        {
            if (!loaded || !gameObject.activeInHierarchy) return;
            foreach (Component component in gameObject.components.Where(c => !c.awoken).ToList())
            {
                component.awoken = true;
                Call(component, "Awake", null);
            }
            foreach (Transform child in gameObject.transform)
            {
                Wake(child.gameObject);
            }
        }

        internal static void Send(GameObject gameObject, string message, object value)
        {
            if (!gameObject.activeInHierarchy) return;
            if (!gameObject.components.Any(c => Method(c.GetType(), message) != null))
            {
                // Unity logs a missing receiver as an error; this stub only prints a line.
                Console.WriteLine("SendMessage " + message + " has no receiver!");
            }
            gameObject.components.ToList().ForEach(c => Call(c, message, value));
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name);
                }
                methods[(type, name)] = method;
            }
            return method;
        }

        static void Call(Component component, string message, object value)
        {
            MethodInfo method = Method(component.GetType(), message);
            if (method == null || component is MonoBehaviour { enabled: false }) return;
            Guard(() => method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value }));
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body) =>
            Step(new Routine { owner = owner, body = body });

        static void Step(Routine routine)
        {
            routines.Remove(routine);
            if (!routine.owner || !routine.owner.gameObject.activeInHierarchy) return;
            bool more = false;
            Guard(() => more = routine.body.MoveNext());
            if (!more) return;
            // Any yielded value other than WaitForSeconds, a nested coroutine included, resumes
            // next frame here, while Unity waits for a nested coroutine to finish.
            float seconds = routine.body.Current is WaitForSeconds wait ? wait.seconds : 0;
            routine.resumeFrame = Time.frame + Math.Max(1, (int)Math.Ceiling(seconds / Time.deltaTime - 1e-4));
            routines.Add(routine);
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.Write(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
            }
        }
    }
}

namespace UnityEngine
{
    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
