/*
 * Helpers for the legacy Animation component: start a clip only when it is not already playing,
 * optionally from a random offset, or pose an object at a fixed clip time without leaving the clip
 * playing.
 */
using UnityEngine;

public static class AnimationHelper
{
    public static void PlayAnimation(Animation animation, AnimationClip animclip, bool randomOffset = true)
    {
        if (animation && animclip)
        {
            // Skipping clips that are already playing lets callers invoke this every frame without
            // restarting the clip.
            if (!animation.IsPlaying(animclip.name))
            {
                // A start time between 0 and 1 second keeps several objects sharing the clip out
                // of step.
                if (randomOffset)
                    animation[animclip.name].time = UnityEngine.Random.Range(0f, 1f);
                animation.Play(animclip.name);
            }
        }
    }

    public static void PlayAnimation(Animation animation, string animclip, bool randomOffset = true)
    {
        if (animation && !string.IsNullOrEmpty(animclip))
        {
            if (!animation.IsPlaying(animclip))
            {
                if (randomOffset)
                    animation[animclip].time = UnityEngine.Random.Range(0f, 1f);
                animation.Play(animclip);
            }
        }
    }

    public static void ResetAnimation(Animation animation, string clipname = null)
    {
        if (!animation)
            return;

        if (string.IsNullOrEmpty(clipname))
        {
            clipname = animation.clip.name;
            if (string.IsNullOrEmpty(clipname))
                return;
        }
        // Play, set time, Sample, then Stop applies the pose at that time at once and leaves the
        // clip stopped; StepIntoAnimation uses the same sequence.
        animation.Play(clipname);
        animation[clipname].time = 0f;
        animation.Sample();
        animation.Stop(clipname);
    }

    public static void StepIntoAnimation(Animation animation, string clipname, float time = 0.1f)
    {
        if (!animation || string.IsNullOrEmpty(clipname))
            return;

        animation.Play(clipname);
        animation[clipname].time = time;
        animation.Sample();
        animation.Stop(clipname);
    }
}
