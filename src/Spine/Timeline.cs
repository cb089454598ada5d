/*
 * Spine animation timelines that blend keyed values into a skeleton. Scale and shear reuse the
 * translate timeline's three-float keys, while deform keys pair one time with a whole vertex
 * array. Each Apply finds the key pair around the time by binary search and turns the position
 * between them into a curved percent. It then moves the current value toward the keyed one by
 * alpha, so alpha 1 replaces the value and alpha 0.5 goes halfway.
 */
using System;
using UnityEngine;

namespace Spine {
	/// <summary>Changes a bone's local scale.</summary>
	public class ScaleTimeline : TranslateTimeline {
		public ScaleTimeline(int frameCount)
			: base(frameCount) {
		}

		override public void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) {
			float[] frames = this.frames;
			if (time < frames[0]) return; // Time is before first frame.

			Bone bone = skeleton.bones.Items[boneIndex];

			// The last key's time sits three floats from the end, so past that time the final key
			// is held.
			if (time >= frames[frames.Length - 3]) { // Time is after last frame.
				// Keyed scale multiplies the setup scale: with setup 2, key 1.5, current 1 and
				// alpha 1, the result is 1 + (3 - 1) = 3.
				bone.scaleX += (bone.data.scaleX * frames[frames.Length + PREV_X] - bone.scaleX) * alpha;
				bone.scaleY += (bone.data.scaleY * frames[frames.Length + PREV_Y] - bone.scaleY) * alpha;
				return;
			}

			// Interpolate between the previous frame and the current frame.
			int frameIndex = Animation.binarySearch(frames, time, ENTRIES);
			float prevX = frames[frameIndex + PREV_X];
			float prevY = frames[frameIndex + PREV_Y];
			float frameTime = frames[frameIndex];
			// Example: with the previous key at 1s, the next at 2s and time 1.25s, 1 - (-0.75 /
			// -1) gives 0.25. The curve of the segment starting at key frameIndex / 3 - 1 then
			// reshapes it.
			float percent = GetCurvePercent(frameIndex / 3 - 1, 1 - (time - frameTime) / (frames[frameIndex + PREV_TIME] - frameTime));

			bone.scaleX += (bone.data.scaleX * (prevX + (frames[frameIndex + X] - prevX) * percent) - bone.scaleX) * alpha;
			bone.scaleY += (bone.data.scaleY * (prevY + (frames[frameIndex + Y] - prevY) * percent) - bone.scaleY) * alpha;
		}
	}


	/// <summary>Changes a bone's local shear.</summary>
	public class ShearTimeline : TranslateTimeline {
		public ShearTimeline(int frameCount)
			: base(frameCount) {
		}

		override public void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) {
			float[] frames = this.frames;
			if (time < frames[0]) return; // Time is before first frame.

			Bone bone = skeleton.bones.Items[boneIndex];

			if (time >= frames[frames.Length - 3]) { // Time is after last frame.
				// Unlike scale, keyed shear is added to the setup shear, so setup 10 and key 5
				// target 15.
				bone.shearX += (bone.data.shearX + frames[frames.Length + PREV_X] - bone.shearX) * alpha;
				bone.shearY += (bone.data.shearY + frames[frames.Length + PREV_Y] - bone.shearY) * alpha;
				return;
			}

			// Interpolate between the previous frame and the current frame.
			int frameIndex = Animation.binarySearch(frames, time, ENTRIES);
			float prevX = frames[frameIndex + PREV_X];
			float prevY = frames[frameIndex + PREV_Y];
			float frameTime = frames[frameIndex];
			float percent = GetCurvePercent(frameIndex / 3 - 1, 1 - (time - frameTime) / (frames[frameIndex + PREV_TIME] - frameTime));

			bone.shearX += (bone.data.shearX + (prevX + (frames[frameIndex + X] - prevX) * percent) - bone.shearX) * alpha;
			bone.shearY += (bone.data.shearY + (prevY + (frames[frameIndex + Y] - prevY) * percent) - bone.shearY) * alpha;
		}
	}

	/// <summary>Changes a slot's {@link Slot#getAttachmentVertices()} to deform a {@link VertexAttachment}.</summary>
	public class DeformTimeline : CurveTimeline {
		/// <summary>
		/// Holds one time per key, so a frame index here is a key index rather than a stride of
		/// three.
		/// </summary>
		internal float[] frames; // time, ...
		/// <summary>
		/// Holds one vertex array per key, parallel to frames.
		/// </summary>
		private float[][] frameVertices;
		internal int slotIndex;
		internal VertexAttachment attachment;

		public DeformTimeline (int frameCount) : base(frameCount) {
			frames = new float[frameCount];
			frameVertices = new float[frameCount][];
		}

		public int SlotIndex {
			get {
				return slotIndex;
			}
			set {
				this.slotIndex = value;
			}
		}

		public float[] Frames {
			get {
				return frames;
			}
			set {
				this.frames = value;
			}
		}

		public float[][] Vertices {
			get {
				return frameVertices;
			}
			set {
				this.frameVertices = value;
			}
		}

		public VertexAttachment Attachment {
			get {
				return attachment;
			}
			set {
				this.attachment = value;
			}
		}

		///<summary>Sets the time in seconds and the vertices for the specified key frame.</summary>
		public void SetFrame (int frameIndex, float time, float[] vertices) {
			// Stores the array reference itself, so later edits to the caller's array change this
			// key.
			frames[frameIndex] = time; 
			frameVertices[frameIndex] = vertices;
		}

		override public void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) {
			Slot slot = skeleton.slots.Items[slotIndex];
			var slotAttachment = slot.attachment as VertexAttachment;
			// Continues only when the slot shows a vertex attachment that accepts this timeline's
			// attachment through ApplyDeform.
			if (slotAttachment == null || !slotAttachment.ApplyDeform(attachment)) return;

			float[] frames = this.frames;
			if (time < frames[0]) return; // Time is before first frame.

			float[][] frameVertices = this.frameVertices;
			// The first key's length sets how many vertices are written from every key.
			int vertexCount = frameVertices[0].Length;

			ExposedList<float> verticesArray = slot.attachmentVertices;
			if (verticesArray.Count != vertexCount) alpha = 1; // Don't mix from uninitialized slot vertices.
			// The buffer is resized and its Count set before Items is read, so the loops below
			// write into the buffer now in use.
			if (verticesArray.Capacity < vertexCount) verticesArray.Capacity = vertexCount;
			verticesArray.Count = vertexCount;
			float[] vertices = verticesArray.Items;

			if (time >= frames[frames.Length - 1]) { // Time is after last frame.
				float[] lastVertices = frameVertices[frames.Length - 1];
				if (alpha < 1) {
					for (int i = 0; i < vertexCount; i++) {
						float vertex = vertices[i];
						vertices[i] = vertex + (lastVertices[i] - vertex) * alpha;
					}
				} else
					Array.Copy(lastVertices, 0, vertices, 0, vertexCount);
				return;
			}

			// Interpolate between the previous frame and the current frame.
			int frameIndex = Animation.binarySearch(frames, time);
			float[] prevVertices = frameVertices[frameIndex - 1];
			float[] nextVertices = frameVertices[frameIndex];
			float frameTime = frames[frameIndex];
			// Uses the same percent formula as above, but keys are one float apart, so the curve
			// index is simply the previous key.
			float percent = GetCurvePercent(frameIndex - 1, 1 - (time - frameTime) / (frames[frameIndex - 1] - frameTime));

			if (alpha < 1) {
				for (int i = 0; i < vertexCount; i++) {
					float prev = prevVertices[i];
					float vertex = vertices[i];
					vertices[i] = vertex + (prev + (nextVertices[i] - prev) * percent - vertex) * alpha;
				}
			} else {
				// With full alpha the slot's old vertices are ignored and overwritten by the
				// interpolated key values.
				for (int i = 0; i < vertexCount; i++) {
					float prev = prevVertices[i];
					vertices[i] = prev + (nextVertices[i] - prev) * percent;
				}
			}
		}
	}
}
