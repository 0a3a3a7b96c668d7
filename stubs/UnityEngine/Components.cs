// Stand-in for the Unity engine's camera, sound, rendering and UI components: not Unity's code.
// Nothing is drawn or heard; only the state that the scripts read and set is kept.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The camera tagged MainCamera.</summary>
        public static Camera main => Engine.s_Scene.Where(go => go.CompareTag("MainCamera") && go.activeInHierarchy).Select(go => go.GetComponent<Camera>()).FirstOrDefault(camera => camera != null);
    }

    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool playOnAwake = true;
        private float m_PlayedAt = float.NegativeInfinity;

        public void Play() => m_PlayedAt = Engine.s_Time;

        /// <summary>Until the clip's length has passed, unless it loops.</summary>
        public bool isPlaying => clip != null && (loop ? m_PlayedAt > float.NegativeInfinity : Engine.s_Time - m_PlayedAt < clip.length);
    }

    public class Material : Object
    {
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class Animator : Behaviour
    {
    }

    /// <summary>Editor drawing: the stand-in draws nothing.</summary>
    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }
}
