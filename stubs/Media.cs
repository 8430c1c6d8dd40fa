// Stand-in for the Unity engine, not Unity itself: sound, animation, particles and rendering. Nothing
// is drawn; what a player would hear or see is printed to Engine.Out.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A blank placeholder: a name and a length in seconds.</summary>
    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public static class AudioListener
    {
        public static bool pause;
        public static float volume = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        bool paused;
        float startedAt = float.NegativeInfinity, pausedAt;

        /// <summary>Whether the clip is sounding: started, not paused and not yet at its end.</summary>
        public bool isPlaying => !paused && clip != null && Time.time - startedAt < clip.length;
        /// <summary>Seconds into the clip; 0 once it has ended.</summary>
        public float time => paused ? pausedAt : isPlaying ? Time.time - startedAt : 0;

        public void Play()
        {
            paused = false;
            startedAt = Time.time;
            if (!AudioListener.pause && volume * AudioListener.volume > 0)
            {
                Engine.Print($"sound: {clip?.name} ({name})");
            }
        }

        public void Pause()
        {
            pausedAt = time;
            paused = true;
            Engine.Print($"paused: {clip?.name} ({name})");
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                startedAt = Time.time - pausedAt;
                Engine.Print($"resumed: {clip?.name} ({name})");
            }
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        public void SetInteger(string name, int value) => integers[name] = value;
        public int GetInteger(string name) => integers.GetValueOrDefault(name);
    }

    public class ParticleSystem : Component
    {
        public void Play() => Engine.Print($"particles: {name}");
    }

    public class RenderTexture : Object { }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        public Material(string name) => this.name = name;
        public Material(Material source) : this(source.name) => scales = new Dictionary<string, Vector2>(source.scales);
        public void SetTextureScale(string name, Vector2 scale) => scales[name] = scale;
        public Vector2 GetTextureScale(string name) => scales.GetValueOrDefault(name, new Vector2(1, 1));
    }

    public class MeshRenderer : Component
    {
        Material[] shared = new Material[0];
        bool ownFirst;

        /// <summary>A copy of the array; setting it replaces the materials.</summary>
        public Material[] materials
        {
            get => (Material[])shared.Clone();
            set
            {
                shared = (Material[])value.Clone();
                ownFirst = false;
            }
        }

        /// <summary>The first material, copied for this renderer alone on first use, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!ownFirst)
                {
                    shared[0] = new Material(shared[0]);
                    ownFirst = true;
                }
                return shared[0];
            }
        }
    }
}
