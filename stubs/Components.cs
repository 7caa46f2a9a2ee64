// Stand-in for the Unity engine's components, UI and scene loading (UnityEngine, UnityEngine.UI,
// UnityEngine.SceneManagement): plain state, no physics bodies, rendering or audio output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity, angularVelocity;
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal bool Overlaps(BoxCollider o)
        {
            Vector3 a = transform.position + center, b = o.transform.position + o.center;
            return Math.Abs(a.x - b.x) * 2 < size.x + o.size.x && Math.Abs(a.y - b.y) * 2 < size.y + o.size.y
                && Math.Abs(a.z - b.z) * 2 < size.z + o.size.z;
        }
    }

    public class Animator : Behaviour { }

    public class Animation : Behaviour
    {
        string playing;
        public void CrossFade(string animation) => playing = animation;
        public bool IsPlaying(string animation) => playing == animation;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float fill = 1;
        public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0f, 1f); }
    }

    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string loaded;
        internal static string pending;

        // Loads at the end of the frame: every object is destroyed and the scene is built again.
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static Scene GetSceneAt(int index) => new Scene { name = loaded };

        // Stand-in only: registers the code that builds the scene of that name, and loads it now.
        public static void Open(string sceneName, Action build)
        {
            builders[sceneName] = build;
            Load(sceneName);
        }

        internal static void Load(string sceneName)
        {
            pending = null;
            Engine.Clear();
            loaded = sceneName;
            builders[sceneName]();
        }
    }
}
