// Part of the Unity engine stand-in: audio, skyboxes, animation clips, the animator and the
// playables it plays (UnityEngine.Experimental.Director).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Experimental.Director;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1;
    }

    /// <summary>Plays a playable graph: each frame, the playing clip inputs of its mixer move on.</summary>
    public class Animator : Behaviour
    {
        public Playable playing { get; private set; }

        public void Play(Playable playable) { playing = playable; }

        public void Stop() { playing = Playable.Null; }

        /// <summary>
        /// The animator only moves its playing clips' time and poses nothing, unlike Unity, which
        /// applies the clips to the object by their weights.
        /// </summary>
        internal void Evaluate(float deltaTime)
        {
            if (!enabled || destroyed || !playing.IsValid() || playing.node.state != PlayState.Playing)
                return;
            foreach (var input in playing.node.inputs)
                if (input.node != null && input.node.state == PlayState.Playing)
                    input.node.time += deltaTime * input.node.speed;
        }
    }

    public static partial class Host
    {
        internal static void Animate(float deltaTime)
        {
            foreach (Animator animator in GameObject.scene.ToArray().SelectMany(root => root.GetComponentsInChildren<Animator>()))
                animator.Evaluate(deltaTime);
        }
    }
}

namespace UnityEngine.Experimental.Director
{
    public enum PlayState
    {
        Paused,
        Playing,
    }

    internal class PlayableNode
    {
        public AnimationClip clip;
        public double time;
        public float speed = 1;
        public PlayState state = PlayState.Playing;
        public bool destroyed;
        public readonly List<Playable> inputs = new List<Playable>();
        public readonly List<float> weights = new List<float>();
    }

    public struct Playable
    {
        internal PlayableNode node;
        public static Playable Null { get { return default(Playable); } }
        public bool IsValid() { return node != null && !node.destroyed; }
        public void Destroy() { if (node != null) node.destroyed = true; }

        public T CastTo<T>() where T : struct
        {
            object cast = typeof(T) == typeof(AnimationClipPlayable) ? (object)new AnimationClipPlayable { node = node } : new AnimationMixerPlayable { node = node };
            return (T)cast;
        }

        public static bool operator ==(Playable a, Playable b) { return a.node == b.node; }
        public static bool operator !=(Playable a, Playable b) { return a.node != b.node; }
        public override bool Equals(object o) { return o is Playable p && p == this; }
        public override int GetHashCode() { return node == null ? 0 : node.GetHashCode(); }
    }

    public struct AnimationClipPlayable
    {
        internal PlayableNode node;

        public static AnimationClipPlayable Create(AnimationClip clip)
        {
            return clip == null ? default(AnimationClipPlayable) : new AnimationClipPlayable { node = new PlayableNode { clip = clip } };
        }

        public AnimationClip clip { get { return node.clip; } }
        public double time { get { return node.time; } set { node.time = value; } }
        public float speed { get { return node.speed; } set { node.speed = value; } }
        public PlayState state { get { return node.state; } set { node.state = value; } }
        public bool IsValid() { return node != null && !node.destroyed; }
        public static implicit operator Playable(AnimationClipPlayable p) { return new Playable { node = p.node }; }
    }

    public struct AnimationMixerPlayable
    {
        internal PlayableNode node;

        public static AnimationMixerPlayable Create() { return new AnimationMixerPlayable { node = new PlayableNode() }; }

        public int inputCount { get { return node == null ? 0 : node.inputs.Count; } }
        public PlayState state { get { return node.state; } set { node.state = value; } }
        public bool IsValid() { return node != null && !node.destroyed; }

        /// <summary>Adds an input at full weight and gives its index.</summary>
        public int AddInput(Playable input)
        {
            node.inputs.Add(input);
            node.weights.Add(1);
            return node.inputs.Count - 1;
        }

        public void RemoveInput(int index)
        {
            node.inputs.RemoveAt(index);
            node.weights.RemoveAt(index);
        }

        public Playable GetInput(int index) { return node.inputs[index]; }
        public float GetInputWeight(int index) { return node.weights[index]; }
        public void SetInputWeight(int index, float weight) { node.weights[index] = weight; }
        public static implicit operator Playable(AnimationMixerPlayable p) { return new Playable { node = p.node }; }
    }
}
