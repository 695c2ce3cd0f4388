// Stands in for the Unity engine: art, sound, animation, particles, renderers and the camera as plain state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture.name }; }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true from here on, even when the clip would end, unlike Unity, where it
        /// turns false when playback stops.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetInteger(string name, int value) { values[name] = value; }
        public void SetBool(string name, bool value) { values[name] = value; }
        public int GetInteger(string name) { object v; return values.TryGetValue(name, out v) && v is int ? (int)v : 0; }
        public bool GetBool(string name) { object v; return values.TryGetValue(name, out v) && v is bool && (bool)v; }
        /// <summary>
        /// This does nothing here, while Unity switches the animator to the named state.
        /// </summary>
        public void Play(int stateNameHash) { }
    }

    public struct AnimatorStateInfo { }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class ParticleSystem : Component
    {
        public struct Particle { public Vector3 velocity; }
        Particle[] particles = new Particle[0];
        public int particleCount { get { return particles.Length; } }
        public void Emit(int count) { Array.Resize(ref particles, particles.Length + count); }
        public int GetParticles(Particle[] buffer)
        {
            int n = Math.Min(buffer.Length, particles.Length);
            Array.Copy(particles, buffer, n);
            return n;
        }
        public void SetParticles(Particle[] buffer, int size)
        {
            particles = new Particle[size];
            Array.Copy(buffer, particles, size);
        }
    }

    public class EllipsoidParticleEmitter : Component
    {
        public bool emit = true;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    // Like Unity, reading material gives this renderer its own copy of the shared one.
    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
        Material own;
        public Material material
        {
            get { return own ?? (own = new Material { color = sharedMaterial != null ? sharedMaterial.color : Color.white }); }
            set { sharedMaterial = own = value; }
        }
    }

    public class Collision { }

    public class Camera : Behaviour
    {
        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(); } }
        /// <summary>
        /// Screen pixels are divided by a fixed 100, ignoring the camera's position and projection,
        /// unlike Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return new Vector3(position.x / 100, position.y / 100, position.z); }
    }
}
