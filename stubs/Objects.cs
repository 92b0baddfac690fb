// Stand-in for the Unity engine: scene objects, their components and transforms, messages,
// coroutines and the fixed-step loop that the host calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        public static void Destroy(Object obj)
        {
            // Removes at once and takes only a GameObject, so a component fails the cast; Unity
            // delays destruction to the end of the frame and can destroy a single component.
            GameObject gameObject = (GameObject)obj;
            gameObject.transform.SetParent(null);
            gameObject.Remove();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Live.Add(this);
        }
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }
        public T GetComponent<T>() where T : Component => Components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Only sets the flag: the loop still steps the object's scripts and Find still returns it,
        /// where Unity stops an inactive object's updates and its Find skips inactive objects.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }
        public static GameObject Find(string name) => Live.Find(g => g.name == name);
        public void SendMessage(string methodName, object value = null)
        {
            foreach(MonoBehaviour behaviour in Components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Call(methodName, value);
            }
        }
        internal void Remove()
        {
            Live.Remove(this);
            foreach(Transform child in transform){child.gameObject.Remove();}
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            EngineLoop.Coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }
        // Calls a message method, private ones too, with the value where it takes one; a destroyed
        // object gets no more calls.
        internal void Call(string methodName, object value = null)
        {
            if(!GameObject.Live.Contains(gameObject)){return;}
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        private Vector3 localPosition;
        public Vector3 position
        {
            // Rotation and scale play no part; Unity applies the parent's rotation and scale as
            // well.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }
        public Transform parent { get => parentTransform; set => SetParent(value); }
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = world;
        }
        public Transform GetChild(int index) => children[index];
        public Transform Find(string name) => children.Find(t => t.name == name);
        public void Translate(float x, float y, float z) { position += new Vector3(x, y, z); }
        // A copy, so that a child destroyed during the loop does not break it.
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resumeStep;
        internal void Resume()
        {
            if(!GameObject.Live.Contains(owner.gameObject) || !routine.MoveNext())
            {
                EngineLoop.Coroutines.Remove(this);
                return;
            }
            float wait = routine.Current is WaitForSeconds seconds ? seconds.seconds : 0;
            resumeStep = EngineLoop.StepCount + System.Math.Max(1, (int)System.Math.Round(wait / Time.deltaTime));
        }
    }

    /// <summary>
    /// The engine's fixed-step loop, one step a call: Start once on each live MonoBehaviour, then
    /// FixedUpdate on each, bodies move by velocity x deltaTime, game time advances and due
    /// coroutines resume.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static int StepCount;
        public static void Step(int steps = 1)
        {
            for(int i = 0; i < steps; i++)
            {
                foreach(MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
                // Disabled behaviours are called too; Unity calls neither Start nor FixedUpdate on
                // a disabled script.
                foreach(MonoBehaviour behaviour in Behaviours()){behaviour.Call("FixedUpdate");}
                foreach(Rigidbody2D body in GameObject.Live.ToList().Select(g => g.GetComponent<Rigidbody2D>()))
                {
                    if(body != null && body.constraints != RigidbodyConstraints2D.FreezeAll)
                    {
                        body.position += body.velocity * Time.deltaTime;
                    }
                }
                StepCount++;
                foreach(Coroutine coroutine in Coroutines.Where(c => c.resumeStep <= StepCount).ToList()){coroutine.Resume();}
            }
        }
        private static List<MonoBehaviour> Behaviours() => GameObject.Live.SelectMany(g => g.Components.OfType<MonoBehaviour>()).ToList();
    }
}
