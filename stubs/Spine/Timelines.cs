// Stand-in for the skeletal-animation runtime's base timelines that src/Spine/Timeline.cs builds
// on, not the runtime: written from that file's calls.
namespace Spine
{
    // Keys are joined by straight lines: nothing here can set another curve.
    public abstract class CurveTimeline
    {
        public CurveTimeline(int frameCount) { }

        public abstract void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha);

        // percent is the place between key frameIndex and the next one, 0 to 1.
        public float GetCurvePercent(int frameIndex, float percent)
        {
            return percent < 0 ? 0 : percent > 1 ? 1 : percent;
        }
    }

    // Keys of (time, x, y) for a bone; each subclass applies them to the part of the pose it changes.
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

        // ScaleTimeline and ShearTimeline, the only kinds built, apply the keys themselves.
        public override void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) { }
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
