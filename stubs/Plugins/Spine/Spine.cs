// Stand-in for spine-unity (not the original code): only the types the app names; no skeleton is drawn here,
// the animation state just keeps which animation each track plays.
using System.Collections.Generic;

namespace Spine
{
    public class Event { }

    public class AnimationState
    {
        public readonly Dictionary<int, (string name, bool loop)> tracks = new Dictionary<int, (string, bool)>();

        /// <summary>
        /// Takes any name and returns nothing; spine-unity returns a TrackEntry and throws for an
        /// animation the skeleton lacks.
        /// </summary>
        public void SetAnimation(int trackIndex, string animationName, bool loop) => tracks[trackIndex] = (animationName, loop);
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : UnityEngine.MonoBehaviour
    {
        public Spine.AnimationState AnimationState { get; } = new Spine.AnimationState();
    }
}
