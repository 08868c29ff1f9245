// Stand-in for Unity's player loop (not a Unity class): the scene's objects and one frame at a
// time, in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new();
        internal static List<Object> doomed = new();
        internal static List<(MonoBehaviour owner, string method, float due)> invokes = new();
        internal static List<(MonoBehaviour owner, IEnumerator routine)> routines = new();
        static HashSet<(Collider, Collider)> contacts = new();
        static double now;

        public static int FrameRate => Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;

        // Destroys the whole scene at once and sets the clock back, for a new start.
        public static void Reset()
        {
            objects.ToList().ForEach(Kill);
            invokes.Clear();
            routines.Clear();
            Time.time = (float)(now = 0);
            Input.touching = Input.wasTouching = false;
            Input.keys.Clear();
        }

        /// <summary>
        /// Time.time moves on by exactly one frame period per call, whatever real time has passed,
        /// where Unity's follows the clock.
        /// </summary>
        public static void Frame()
        {
            var all = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (var b in all.Where(b => !b.awoken))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (var b in all.Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in all.Where(b => b.gameObject.activeInHierarchy))
            {
                Send(b, "Update");
            }
            foreach (var i in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (i.owner != null)
                {
                    Send(i.owner, i.method);
                }
            }
            foreach (var r in routines.ToList())
            {
                if (r.owner == null || !r.owner.gameObject.activeInHierarchy || !r.routine.MoveNext())
                {
                    routines.Remove(r);
                }
            }
            DG.Tweening.Tweener.UpdateAll(1f / FrameRate);
            Touch();
            foreach (var p in Object.FindObjectsOfType<ParticleSystem>().Where(p => p.isPlaying && p.stopAt <= Time.time))
            {
                p.stopAt = -1;
                SendAll(p.gameObject, "OnParticleSystemStopped");
            }
            doomed.ToList().ForEach(Kill);
            doomed.Clear();
            Input.wasTouching = Input.touching;
            Input.keys.Clear();
            Time.time = (float)(now += 1.0 / FrameRate);
        }

        // OnTriggerEnter, to both sides, when a trigger starts to overlap another collider.
        static void Touch()
        {
            var cols = Object.FindObjectsOfType<Collider>();
            var found = new HashSet<(Collider, Collider)>();
            foreach (var a in cols.Where(c => c.isTrigger))
            {
                foreach (var b in cols.Where(b => b != a && a.Overlaps(b)))
                {
                    found.Add((a, b));
                    if (!contacts.Contains((a, b)))
                    {
                        SendAll(a.gameObject, "OnTriggerEnter", b);
                        SendAll(b.gameObject, "OnTriggerEnter", a);
                    }
                }
            }
            contacts = found;
        }

        static void Kill(Object o)
        {
            o.destroyed = true;
            if (o is GameObject g && objects.Remove(g))
            {
                g.transform.parent = null;
                g.components.ForEach(c => c.destroyed = true);
                foreach (Transform child in g.transform)
                {
                    Kill(child.gameObject);
                }
            }
        }

        static void SendAll(GameObject g, string message, params object[] args)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>())
            {
                Send(b, message, args);
            }
        }

        // Calls the message by name, private ones and those of base classes too, as Unity does.
        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            for (var type = b.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var m = type.GetMethod(message, Object.All);
                if (m != null)
                {
                    m.Invoke(b, args);
                    return;
                }
            }
        }
    }
}
