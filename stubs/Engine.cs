// Stand-in for the Unity engine's host side (not Unity): the scene, frames, script messages,
// contacts, coroutines and input that the engine drives. The example and the tests play the
// engine's part through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Contact> _contacts = new List<Contact>();
        static readonly List<Routine> _routines = new List<Routine>();
        static readonly List<Object> _doomed = new List<Object>();
        internal static double _time;
        static int _frame;

        /// <summary>Builds scene n when SceneManager.LoadScene(n) is called.</summary>
        public static Action<int> sceneBuilder;

        /// <summary>Sets private serialized fields, as a scene file does before Awake.</summary>
        public static T Set<T>(T component, params (string field, object value)[] fields) where T : Component
        {
            foreach ((string field, object value) in fields)
            {
                component.GetType().GetField(field, Members).SetValue(component, value);
            }
            return component;
        }

        public static void Wait(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.fixedDeltaTime); i > 0; i--)
            {
                Frame();
            }
        }

        /// <summary>
        /// Each call is exactly one frame and one fixed step of 0.02 s, so FixedUpdate and Update
        /// run equally often, unlike Unity, where the frame rate and the fixed rate are
        /// independent.
        /// </summary>
        public static void Frame()
        {
            foreach (MonoBehaviour script in Scripts().Where(s => !s._started))
            {
                script._started = true;
                Send(script, "Start");
            }
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            _time += Time.deltaTime;
            _frame++;
            if (Time.timeScale > 0)
            {
                Scripts().ForEach(s => Send(s, "FixedUpdate"));
                foreach (Rigidbody2D body in Active().OfType<Rigidbody2D>())
                {
                    body.transform.position = (Vector2)body.transform.position + body.velocity * Time.fixedDeltaTime;
                }
                _contacts.ToList().ForEach(c => Step(c, false));
                _contacts.RemoveAll(c => !c.a || !c.b);
            }
            Scripts().ForEach(s => Send(s, "Update"));
            foreach (Routine routine in _routines.ToList())
            {
                if (!routine.owner)
                {
                    _routines.Remove(routine);
                }
                else if (_frame > routine.frame && _time >= routine.until - 1e-4)
                {
                    Advance(routine);
                }
            }
            Bury();
        }

        /// <summary>The physics engine's part: the two colliders begin touching.</summary>
        public static void Touch(Collider2D a, Collider2D b)
        {
            var contact = new Contact { a = a, b = b };
            _contacts.Add(contact);
            Step(contact, false);
        }

        public static void Leave(Collider2D a, Collider2D b)
        {
            foreach (Contact contact in _contacts.Where(c => c.a == a && c.b == b).ToList())
            {
                Step(contact, true);
                _contacts.Remove(contact);
            }
        }

        /// <summary>A key goes down: enabled actions bound to it are performed.</summary>
        public static void Press(string key)
        {
            foreach (InputAction action in InputAction._enabled.Where(a => a._binding == key).ToList())
            {
                Guard(() => action.Perform());
            }
        }

        /// <summary>The direction held on the movement keys (zero when none is).</summary>
        public static void Hold(Vector2 direction) => InputAction._held = direction;

        /// <summary>
        /// The new scene is built within this call, unlike Unity, where LoadScene takes effect on
        /// the next frame.
        /// </summary>
        internal static void Load(int scene)
        {
            _doomed.AddRange(_objects);
            Bury();
            _contacts.Clear();
            _routines.Clear();
            sceneBuilder(scene);
            foreach (MonoBehaviour script in Scripts())
            {
                Send(script, "Awake");
                Send(script, "OnEnable");
            }
        }

        internal static void Destroy(Object target) => _doomed.Add(target);

        /// <summary>Destroy takes effect at the end of the frame; the object's scripts get OnDisable.</summary>
        static void Bury()
        {
            // Only GameObjects are removed: a component passed to Object.Destroy stays in place in
            // this stub, whereas Unity removes it.
            foreach (GameObject gone in _doomed.OfType<GameObject>().Where(o => o).Distinct().ToList())
            {
                // Only OnDisable is sent; Unity also sends OnDestroy, which this stub never sends.
                gone._components.OfType<MonoBehaviour>().ToList().ForEach(s => Send(s, "OnDisable"));
                gone._destroyed = true;
                gone._components.ForEach(c => c._destroyed = true);
                _objects.Remove(gone);
            }
            _doomed.Clear();
        }

        static IEnumerable<Component> Active() => _objects.Where(o => o.activeSelf).SelectMany(o => o._components);

        static List<MonoBehaviour> Scripts() => Active().OfType<MonoBehaviour>().Where(s => s.enabled).ToList();

        static void Send(MonoBehaviour script, string message, params object[] args)
        {
            MethodInfo method = script.GetType().GetMethod(message, Members);
            if (method != null)
            {
                Guard(() => method.Invoke(script, args));
            }
        }

        /// <summary>As Unity does, an exception in a script callback is logged and the frame goes on.</summary>
        static void Guard(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.Log(e is TargetInvocationException ? e.InnerException : e);
            }
        }

        /// <summary>Enter once, Stay every physics step and Exit at the end, while both colliders are enabled and alive.</summary>
        static void Step(Contact contact, bool ending)
        {
            bool live = !ending && Live(contact.a) && Live(contact.b);
            string kind = !live ? null : contact.a.isTrigger || contact.b.isTrigger ? "Trigger" : "Collision";
            if (contact.kind != null && contact.kind != kind)
            {
                Message(contact, contact.kind, "Exit");
            }
            if (kind != null)
            {
                Message(contact, kind, contact.kind == kind ? "Stay" : "Enter");
            }
            contact.kind = kind;
        }

        static bool Live(Collider2D collider) => collider && collider.enabled && collider.gameObject.activeSelf;

        static void Message(Contact contact, string kind, string phase)
        {
            foreach ((Collider2D self, Collider2D other) in new[] { (contact.a, contact.b), (contact.b, contact.a) })
            {
                object argument = kind == "Trigger" ? other : new Collision2D(other.gameObject);
                foreach (MonoBehaviour script in self ? self.gameObject._components.OfType<MonoBehaviour>().ToList() : new())
                {
                    Send(script, "On" + kind + phase + "2D", argument);
                }
            }
        }

        internal static void Run(MonoBehaviour owner, IEnumerator body) => Advance(new Routine { owner = owner, body = body });

        internal static void Stop(IEnumerator body) => _routines.RemoveAll(r => r.body == body);

        static void Advance(Routine routine)
        {
            bool more = false;
            Guard(() => more = routine.body.MoveNext());
            _routines.Remove(routine);
            if (more)
            {
                routine.frame = _frame;
                routine.until = routine.body.Current is WaitForSeconds wait ? _time + wait.seconds : 0;
                _routines.Add(routine);
            }
        }

        class Contact
        {
            public Collider2D a, b;
            public string kind;
        }

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public double until;
        }
    }
}
