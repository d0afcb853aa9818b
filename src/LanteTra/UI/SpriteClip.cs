using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// An animation on a sheet texture: frames of frameSize pixels laid left to right, top to
    /// bottom; the clip plays frames firstFrame..lastFrame, each frameTime seconds, drawn at
    /// width x height.
    /// </summary>
    public class SpriteClip
    {
        public readonly int firstFrame;
        public readonly int lastFrame;
        public readonly float frameTime;
        public readonly Texture texture;
        public readonly Vector2 frameSize;
        public readonly Unit width;
        public readonly Unit height;

        public SpriteClip(int firstFrame, int lastFrame, float frameTime, Texture texture, Vector2 frameSize, Unit width, Unit height)
        {
            this.firstFrame = firstFrame;
            this.lastFrame = lastFrame < firstFrame ? firstFrame : lastFrame;
            this.frameTime = frameTime > 0f ? frameTime : 0.1f;
            this.texture = texture;
            this.frameSize = frameSize;
            this.width = width;
            this.height = height;
        }

        public int frameCount
        {
            get { return lastFrame - firstFrame + 1; }
        }

        /// <summary>
        /// The UVs of a frame of the clip (0 is firstFrame).
        /// </summary>
        public StyleRect FrameUV(int frame)
        {
            int index = firstFrame + Mathf.Clamp(frame, 0, frameCount - 1);
            float tw = texture != null && texture.width > 0 ? texture.width : frameSize.x;
            float th = texture != null && texture.height > 0 ? texture.height : frameSize.y;
            int columns = Mathf.Max(1, (int)(tw / Mathf.Max(1f, frameSize.x)));
            int col = index % columns, row = index / columns;
            float x = col * frameSize.x, y = row * frameSize.y;
            return new StyleRect(x / tw, 1f - y / th, (x + frameSize.x) / tw, 1f - (y + frameSize.y) / th, SUnit.uv);
        }
    }
}
