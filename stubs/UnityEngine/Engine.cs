// A plain stand-in for the Unity engine: the host's frame loop, coroutines and the plain physics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What the host calls: a fresh world, and frames for a number of seconds.</summary>
    public static class Engine
    {
        public const float StepSeconds = 0.02f;

        internal static List<GameObject> objects = new List<GameObject>();
        static double time;
        static List<Coroutine> coroutines = new List<Coroutine>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>Empties the world, as a new start of the game would find it.</summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            touching.Clear();
            time = 0;
            Input.Clear();
            Application.hasQuit = false;
            SceneManager.Clear();
            PlayerPrefs.Load();
        }

        /// <summary>Runs frames for the given game time, or until the game quits.</summary>
        public static void Run(float seconds)
        {
            for (int frame = 0; frame < Math.Round(seconds / StepSeconds) && !Application.hasQuit; frame++)
            {
                Frame();
            }
        }

        static void Frame()
        {
            SceneManager.LoadPending();
            // Awake runs at the start of the frame after an object is made; Unity calls it as soon
            // as an active object is created or instantiated.
            foreach (MonoBehaviour script in Scripts(s => !s.awake))
            {
                script.awake = true;
                Call(script, "Awake", null);
            }
            foreach (MonoBehaviour script in Scripts(s => s.awake && !s.started))
            {
                script.started = true;
                Call(script, "Start", null);
            }
            // FixedUpdate runs exactly once per frame here; Unity runs it as often as the elapsed
            // time needs, zero or several times per frame.
            Broadcast("FixedUpdate");
            Step();
            Broadcast("Update");
            foreach (Coroutine coroutine in coroutines.Where(c => c.resumeAt <= time + 1e-6).ToList())
            {
                Resume(coroutine);
            }
            Broadcast("LateUpdate");
            time += StepSeconds;
            objects.RemoveAll(o => o.destroyed);
            coroutines.RemoveAll(c => c.owner.destroyed);
        }

        static List<MonoBehaviour> Scripts(Func<MonoBehaviour, bool> which) =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(which).ToList();

        static void Broadcast(string methodName)
        {
            foreach (MonoBehaviour script in Scripts(s => s.started))
            {
                Call(script, methodName, null);
            }
        }

        /// <summary>Finds the method by name as Unity does, private ones and those of a base class included.</summary>
        static bool Call(MonoBehaviour script, string methodName, object value)
        {
            if (!script.gameObject.activeInHierarchy || script.destroyed)
            {
                return false;
            }
            for (Type type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (value == null ? 0 : 1));
                if (method != null)
                {
                    method.Invoke(script, value == null ? null : new[] { value });
                    return true;
                }
            }
            return false;
        }

        internal static bool Send(GameObject target, string methodName, object value)
        {
            bool received = false;
            foreach (MonoBehaviour script in target.components.OfType<MonoBehaviour>().ToList())
            {
                received |= Call(script, methodName, value);
            }
            return received;
        }

        internal static void Resume(Coroutine coroutine)
        {
            coroutines.Remove(coroutine);
            if (coroutine.owner.destroyed || !coroutine.routine.MoveNext())
            {
                return;
            }
            coroutine.resumeAt = time + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : StepSeconds);
            coroutines.Add(coroutine);
        }

        /// <summary>Gravity and the ground at y = 0 for each body, then the triggers of overlapping boxes.</summary>
        static void Step()
        {
            foreach (Rigidbody2D body in objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null))
            {
                Vector3 position = body.transform.position;
                // Every body falls onto a ground at y = 0, and landing also zeroes its sideways
                // speed; Unity has no such ground, only colliders.
                body.velocity.y -= 9.81f * StepSeconds;
                float newY = position.y + body.velocity.y * StepSeconds;
                position.x += body.velocity.x * StepSeconds;
                if (position.y >= 0f && newY <= 0f)
                {
                    newY = 0f;
                    body.velocity.y = 0f;
                    body.velocity.x = 0f;
                }
                position.y = newY;
                body.transform.position = position;
            }

            List<Collider2D> colliders = objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Collider2D>()).Where(c => c != null).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (Overlap(colliders[i], colliders[j]))
                    {
                        now.Add((colliders[i], colliders[j]));
                    }
                }
            }
            foreach ((Collider2D a, Collider2D b) in now)
            {
                string message = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Send(a.gameObject, message, b);
                Send(b.gameObject, message, a);
            }
            foreach ((Collider2D a, Collider2D b) in touching.Where(pair => !now.Contains(pair)))
            {
                Send(a.gameObject, "OnTriggerExit2D", b);
                Send(b.gameObject, "OnTriggerExit2D", a);
            }
            touching = now;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector3 pa = a.transform.position, pb = b.transform.position;
            // Box sizes are used as given and every box acts as a trigger; in Unity a collider's
            // size scales with its transform.
            return (a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null)
                && Mathf.Abs(pa.x - pb.x) <= (a.size.x + b.size.x) / 2f
                && Mathf.Abs(pa.y - pb.y) <= (a.size.y + b.size.y) / 2f;
        }
    }
}
