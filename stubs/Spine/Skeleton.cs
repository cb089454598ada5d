// Stand-in for the skeletal-animation runtime's skeleton types that src/Spine/Timeline.cs uses,
// not the runtime: only the fields that file reads and writes.
namespace Spine
{
    public class Skeleton
    {
        public ExposedList<Bone> bones = new ExposedList<Bone>();
        public ExposedList<Slot> slots = new ExposedList<Slot>();
    }

    // The setup pose of a bone.
    public class BoneData
    {
        public float scaleX = 1, scaleY = 1, shearX, shearY;
    }

    // The current pose of a bone, starting at its setup pose.
    public class Bone
    {
        public BoneData data;
        public float scaleX, scaleY, shearX, shearY;

        public Bone(BoneData data)
        {
            this.data = data;
            scaleX = data.scaleX; scaleY = data.scaleY;
            shearX = data.shearX; shearY = data.shearY;
        }
    }

    public class Slot
    {
        public Attachment attachment;
        public ExposedList<float> attachmentVertices = new ExposedList<float>();
    }

    public class Attachment { }

    public class VertexAttachment : Attachment
    {
        // Whether a deform keyed for source applies to this attachment: only its own.
        public virtual bool ApplyDeform(VertexAttachment source) { return this == source; }
    }

    public class Event { }
}
