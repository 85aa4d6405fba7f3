// Stand-in for the Unity engine: plain 2D physics, sprites, animation and audio, as the game's
// scripts use them. Sound is not played: AudioSource.Play writes one line to the console instead.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float linearDamping;
        public float mass = 1f;
        private Vector2? target;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void MovePosition(Vector2 position) => target = position;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            linearVelocity += force * ((mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime) / mass);

        internal void Step(float seconds)
        {
            position = target ?? position + linearVelocity * seconds;
            target = null;
            linearVelocity *= 1f / (1f + seconds * linearDamping);
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Overlaps(BoxCollider2D other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            return Math.Abs(a.x - b.x) * 2 < Math.Abs(size.x * transform.localScale.x) + Math.Abs(other.size.x * other.transform.localScale.x)
                && Math.Abs(a.y - b.y) * 2 < Math.Abs(size.y * transform.localScale.y) + Math.Abs(other.size.y * other.transform.localScale.y);
        }
    }

    public static class LayerMask
    {
        private static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Walls" };

        public static int NameToLayer(string layerName) => layers.IndexOf(layerName);
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Animator : Behaviour
    {
        /// <summary>The state that the animator plays (not in Unity's API; read by the host).</summary>
        public string state = "";

        /// <summary>
        /// The transition length is ignored and the state switches at once, whereas Unity blends
        /// into the state over that duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => state = stateName;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// Channels and stream are ignored and no samples are stored; only the name and length are
        /// kept.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        private AudioClip playing;
        public float time;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying;
        public AudioMixerGroup outputAudioMixerGroup;

        // A new clip stops the source and starts at its beginning.
        public AudioClip clip
        {
            get => playing;
            set
            {
                playing = value;
                Stop();
            }
        }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"[sound] {clip?.name} at pitch {pitch:0.00}");
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        internal void Advance(float seconds)
        {
            if (!isPlaying || clip == null)
            {
                return;
            }
            time += seconds * pitch;
            if (time >= clip.length)
            {
                if (loop)
                {
                    time %= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and true returned, whereas Unity returns false for a parameter the
        /// mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }
}
