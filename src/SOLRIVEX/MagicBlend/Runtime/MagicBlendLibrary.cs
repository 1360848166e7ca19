/*
 * Static helpers for a blend playable. SetupBlendAtoms binds one animator stream handle per rig
 * transform, in rig order, into a persistent NativeArray that the caller must dispose. ConnectPose
 * and ConnectOverlays rewire input 0 of an AnimationScriptPlayable, either to a single clip source
 * or to a layer mixer holding the base pose plus masked overlay layers. Both use a default speed
 * of 0, which holds the clips at their start.
 */
using System.Collections.Generic;
using SOLRIVEX.KAnimationCore.Runtime.Rig;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

namespace SOLRIVEX.MagicBlend.Runtime
{
    public class MagicBlendLibrary
    {
        public static NativeArray<BlendStreamAtom> SetupBlendAtoms(Animator animator, KRigComponent rigComponent)
        {
            Transform[] rigTransforms = rigComponent.GetRigTransforms();
            int boneCount = rigTransforms.Length;

            // Allocator.Persistent means this array lives until the caller disposes it.
            NativeArray<BlendStreamAtom> blendAtoms = new(boneCount, Allocator.Persistent);

            for (int j = 0; j < boneCount; j++)
            {
                Transform bone = rigTransforms[j];

                // Only the handle is assigned here, and every other field keeps its default.
                blendAtoms[j] = new BlendStreamAtom
                {
                    handle = animator.BindStreamTransform(bone)
                };
            }

            return blendAtoms;
        }

        public static void ConnectPose(AnimationScriptPlayable playable, PlayableGraph graph,
            AnimationClip pose, float speed = 0f)
        {
            // Frees input 0 so the new source can be connected there. The old input is only
            // disconnected, not destroyed.
            if (playable.GetInput(0).IsValid()) playable.DisconnectInput(0);

            AnimationClipPlayable source = AnimationClipPlayable.Create(graph, pose);
            source.SetSpeed(speed);
            source.SetApplyFootIK(false);

            playable.ConnectInput(0, source, 0, 1f);
        }

        public static void ConnectOverlays(AnimationScriptPlayable playable, PlayableGraph graph,
            AnimationClip pose, List<OverrideOverlay> overrides, float speed = 0f)
        {
            if (playable.GetInput(0).IsValid()) playable.DisconnectInput(0);

            if (overrides == null || overrides.Count == 0)
            {
                ConnectPose(playable, graph, pose, speed);
                return;
            }

            // Created with no inputs. The base pose becomes layer 0 at weight 1, and each override
            // adds a further layer.
            AnimationLayerMixerPlayable mixer = AnimationLayerMixerPlayable.Create(graph, 0);

            AnimationClipPlayable source = AnimationClipPlayable.Create(graph, pose);
            source.SetDuration(pose.length);
            source.SetSpeed(speed);
            source.SetApplyFootIK(false);

            mixer.AddInput(source, 0, 1f);

            foreach (OverrideOverlay o in overrides)
            {
                AnimationClipPlayable p = AnimationClipPlayable.Create(graph, o.overlay);
                p.SetDuration(o.overlay.length);
                p.SetSpeed(speed);
                p.SetApplyFootIK(false);

                // AddInput returns the new layer index, so overlays occupy layers 1, 2 and so on,
                // each with its own weight.
                int idx = mixer.AddInput(p, 0, o.weight);

                // A null mask is replaced with a new AvatarMask, so every overlay layer gets a
                // mask.
                AvatarMask mask = o.mask == null ? new AvatarMask() : o.mask;
                mixer.SetLayerMaskFromAvatarMask((uint)idx, mask);
            }

            playable.ConnectInput(0, mixer, 0, 1f);
        }
    }
}
