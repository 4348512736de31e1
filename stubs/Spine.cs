// Stand-in for the Spine runtime (Spine, Spine.Unity): animations are names on tracks; a non-looping
// one ends after Duration seconds of game time and raises Complete on that later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        public string Name;
        public bool Loop;
        internal float time;
    }

    public class AnimationState
    {
        public const float Duration = 1;
        readonly Dictionary<int, List<TrackEntry>> tracks = new Dictionary<int, List<TrackEntry>>();

        public event Action<TrackEntry> Complete;

        List<TrackEntry> Track(int index) => tracks.TryGetValue(index, out List<TrackEntry> l) ? l : tracks[index] = new List<TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Track(trackIndex).Clear();
            return AddAnimation(trackIndex, animationName, loop, 0);
        }

        /// <summary>Queued after what the track plays; on an empty track it plays at once.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry e = new TrackEntry { Name = animationName, Loop = loop };
            Track(trackIndex).Add(e);
            return e;
        }

        public TrackEntry GetCurrent(int trackIndex) => Track(trackIndex).Count > 0 ? Track(trackIndex)[0] : null;

        /// <summary>What the track plays, then what is queued after it.</summary>
        public IReadOnlyList<TrackEntry> Queue(int trackIndex) => Track(trackIndex);

        public void Update(float delta)
        {
            foreach (List<TrackEntry> track in tracks.Values)
            {
                if (track.Count == 0 || track[0].Loop) continue;
                TrackEntry e = track[0];
                e.time += delta;
                if (e.time < Duration) continue;
                track.RemoveAt(0);
                Complete?.Invoke(e);
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        public string startingAnimation;
        AnimationState state;

        public AnimationState AnimationState
        {
            get
            {
                if (state == null)
                {
                    state = new AnimationState();
                    if (startingAnimation != null) state.SetAnimation(0, startingAnimation, false);
                }
                return state;
            }
        }

        void Update() => AnimationState.Update(Time.deltaTime);
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public string AnimationName;
    }
}
