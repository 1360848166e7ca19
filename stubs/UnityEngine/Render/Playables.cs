// Stand-in for UnityEngine.Playables and UnityEngine.Animations: playables are nodes of a graph that keep their
// inputs (port, weight), speed, duration, clip and layer masks; nothing is evaluated or animated.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public struct PlayableGraph { }

    /// <summary>Shared state of one playable; the structs below are handles to it.</summary>
    internal class PlayableNode
    {
        public readonly List<(PlayableNode node, float weight)> Inputs = new List<(PlayableNode, float)>();
        public double Speed = 1d;
        public double Duration = double.MaxValue;
        public AnimationClip Clip;
        public bool ApplyFootIK = true;
        public readonly Dictionary<uint, AvatarMask> LayerMasks = new Dictionary<uint, AvatarMask>();
    }

    public interface IPlayable
    {
        Playable GetHandle();
    }

    public struct Playable : IPlayable
    {
        internal PlayableNode Node;

        public static Playable Null => default;

        internal Playable(PlayableNode node) { Node = node; }

        public bool IsValid() => Node != null;
        public Playable GetHandle() => this;

        internal PlayableNode Valid => Node ?? throw new InvalidOperationException("This Playable is invalid (it was not created).");
    }

    public static class PlayableExtensions
    {
        /// <summary>The playable connected at the port, or an invalid one.</summary>
        public static Playable GetInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            var inputs = playable.GetHandle().Valid.Inputs;
            return inputPort >= 0 && inputPort < inputs.Count ? new Playable(inputs[inputPort].node) : Playable.Null;
        }

        public static void DisconnectInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            var inputs = playable.GetHandle().Valid.Inputs;
            if (inputPort >= 0 && inputPort < inputs.Count) inputs[inputPort] = (null, 0f);
        }

        /// <summary>Connects source to the port; an occupied port refuses the connection with an error, as in Unity.</summary>
        public static void ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex, float weight)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            var inputs = playable.GetHandle().Valid.Inputs;
            while (inputs.Count <= inputIndex) inputs.Add((null, 0f));
            if (inputs[inputIndex].node != null)
            {
                Debug.LogError($"Cannot connect input port {inputIndex}: it is already connected.");
                return;
            }
            // sourceOutputIndex is ignored, unlike Unity, which connects that output port of the
            // source; every source here acts as if it had a single output.
            inputs[inputIndex] = (sourcePlayable.GetHandle().Valid, weight);
        }

        /// <summary>Adds a port holding source and returns its index.</summary>
        public static int AddInput<U, V>(this U playable, V sourcePlayable, int sourceOutputIndex, float weight = 0f)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            var inputs = playable.GetHandle().Valid.Inputs;
            // sourceOutputIndex is ignored here too, as in ConnectInput.
            inputs.Add((sourcePlayable.GetHandle().Valid, weight));
            return inputs.Count - 1;
        }

        public static void SetSpeed<U>(this U playable, double value) where U : struct, IPlayable => playable.GetHandle().Valid.Speed = value;
        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable => playable.GetHandle().Valid.Duration = value;
    }
}

namespace UnityEngine.Animations
{
    using UnityEngine.Playables;

    /// <summary>A bound transform of an animator's hierarchy.</summary>
    public struct TransformStreamHandle
    {
        internal Transform Transform;
    }

    public static class AnimatorJobExtensions
    {
        public static TransformStreamHandle BindStreamTransform(this Animator animator, Transform transform)
            => new TransformStreamHandle { Transform = transform };
    }

    public struct AnimationScriptPlayable : IPlayable
    {
        internal PlayableNode Node;

        public Playable GetHandle() => new Playable(Node);
    }

    public struct AnimationClipPlayable : IPlayable
    {
        internal PlayableNode Node;

        /// <summary>
        /// The graph argument is ignored and the playable belongs to no graph, unlike Unity, where
        /// Create adds the playable to that graph.
        /// </summary>
        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip)
            => new AnimationClipPlayable { Node = new PlayableNode { Clip = clip } };

        public Playable GetHandle() => new Playable(Node);
        public void SetApplyFootIK(bool value) => GetHandle().Valid.ApplyFootIK = value;
    }

    public struct AnimationLayerMixerPlayable : IPlayable
    {
        internal PlayableNode Node;

        /// <summary>
        /// As with AnimationClipPlayable.Create, the graph argument is ignored.
        /// </summary>
        public static AnimationLayerMixerPlayable Create(PlayableGraph graph, int inputCount = 0)
        {
            var node = new PlayableNode();
            for (int i = 0; i < inputCount; i++) node.Inputs.Add((null, 0f));
            return new AnimationLayerMixerPlayable { Node = node };
        }

        public Playable GetHandle() => new Playable(Node);

        /// <summary>Masks the layer; the index must be an existing input.</summary>
        public void SetLayerMaskFromAvatarMask(uint layerIndex, AvatarMask mask)
        {
            PlayableNode node = GetHandle().Valid;
            if (layerIndex >= node.Inputs.Count) throw new ArgumentOutOfRangeException(nameof(layerIndex), "layerIndex must be between 0 and the input count");
            node.LayerMasks[layerIndex] = mask ?? throw new ArgumentNullException(nameof(mask));
        }
    }
}
