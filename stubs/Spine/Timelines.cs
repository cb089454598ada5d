// Stand-in for the skeletal-animation runtime's base timelines that src/Spine/Timeline.cs builds
// on, not the runtime: written from that file's calls.
namespace Spine
{
    public interface Timeline
    {
        void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha);
    }

    // Keys are joined by straight lines: nothing here can set another curve.
    public abstract class CurveTimeline : Timeline
    {
        readonly int frameCount;

        public CurveTimeline(int frameCount) { this.frameCount = frameCount; }

        public int FrameCount { get { return frameCount; } }

        public abstract void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha);

        // percent is the place between key frameIndex and the next one, 0 to 1.
        public float GetCurvePercent(int frameIndex, float percent)
        {
            return percent < 0 ? 0 : percent > 1 ? 1 : percent;
        }
    }

    // Keys of (time, x, y) that move a bone from its setup position.
    public class TranslateTimeline : CurveTimeline
    {
        public const int ENTRIES = 3;
        protected const int PREV_TIME = -3, PREV_X = -2, PREV_Y = -1;
        protected const int X = 1, Y = 2;

        internal float[] frames;
        internal int boneIndex;

        public TranslateTimeline(int frameCount) : base(frameCount) { frames = new float[frameCount * ENTRIES]; }


        public void SetFrame(int frameIndex, float time, float x, float y)
        {
            frameIndex *= ENTRIES;
            frames[frameIndex] = time;
            frames[frameIndex + X] = x;
            frames[frameIndex + Y] = y;
        }

        public override void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
        {
            if (time < frames[0]) return;
            Bone bone = skeleton.bones.Items[boneIndex];
            float x, y;
            if (time >= frames[frames.Length - ENTRIES])
            {
                x = frames[frames.Length + PREV_X];
                y = frames[frames.Length + PREV_Y];
            }
            else
            {
                int i = Animation.binarySearch(frames, time, ENTRIES);
                float t = frames[i + PREV_TIME];
                float percent = GetCurvePercent(i / ENTRIES - 1, (time - t) / (frames[i] - t));
                x = frames[i + PREV_X] + (frames[i + X] - frames[i + PREV_X]) * percent;
                y = frames[i + PREV_Y] + (frames[i + Y] - frames[i + PREV_Y]) * percent;
            }
            bone.x += (bone.data.x + x - bone.x) * alpha;
            bone.y += (bone.data.y + y - bone.y) * alpha;
        }
    }

    public class Animation
    {
        // The index of the first key whose time is greater than target; keys are `step` apart
        // and target lies between the first key and the last.
        public static int binarySearch(float[] values, float target, int step)
        {
            int lo = 1, hi = values.Length / step - 1;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                if (values[mid * step] > target) hi = mid;
                else lo = mid + 1;
            }
            return lo * step;
        }

        public static int binarySearch(float[] values, float target)
        {
            return binarySearch(values, target, 1);
        }
    }
}
