// Stand-in for the Unity engine: the components the scripts use, and the UI, input and scene
// modules. Particles and overlaps are not simulated: the host sends the hit and trigger messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints2D { None = 0, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyConstraints2D constraints;
        public Vector2 position { get => transform.position; set => transform.position = value; }
    }

    public class Collider2D : Behaviour { }

    public class CircleCollider2D : Collider2D { }

    public class Animator : Behaviour
    {
        private readonly HashSet<string> triggers = new HashSet<string>();
        public void SetTrigger(string name) { triggers.Add(name); }
        public bool GetBool(string name) => triggers.Contains(name);
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class ParticleSystem : Component
    {
        private bool emissionEnabled = true;
        public bool isPlaying { get; private set; }
        public EmissionModule emission => new EmissionModule(this);
        public void Play() { isPlaying = true; }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
        }
    }

    public struct ParticleCollisionEvent { }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        private float fill = 1;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }
}

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        private readonly object value;
        public InputValue(object value) { this.value = value; }
        public TValue Get<TValue>() where TValue : struct => (TValue)value;
    }
}

namespace UnityEngine.SceneManagement
{
    public record struct Scene(string name);

    public static class SceneManager
    {
        private static Scene active = new Scene("");
        public static Scene GetActiveScene() => active;
        // The current scene ends: every object in it is destroyed.
        public static void LoadScene(string sceneName)
        {
            // The destruction and the switch happen at once and the new scene starts empty; Unity
            // completes a load on the next frame and fills the scene with its saved objects.
            foreach(GameObject gameObject in GameObject.Live.ToList()){Object.Destroy(gameObject);}
            active = new Scene(sceneName);
        }
    }
}
