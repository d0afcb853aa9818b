/*
 * Advances a clip's frame by elapsed time and draws each frame onto a TexturedRect.
 * TexturedRect.Update calls Update with Time.deltaTime. Update adds time scaled by speed and runs
 * Step once for each whole frameTime used up. It then calls Sample once to apply the frame
 * reached. Step handles running past either end of the clip: it counts a pass, then ends playback,
 * restarts or reverses. The clip must be set before Play, which otherwise does nothing.
 */
using System;
using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// Plays a SpriteClip on a TexturedRect: each frame of the clip sets the rectangle's texture
    /// and UVs (and, with the size affect, its size). The loop mode repeats the clip or plays it
    /// back and forth; loopCount limits the passes (0: without end). onEvent tells loops, the end
    /// and clip changes.
    /// </summary>
    public class SpriteAnimator
    {
        readonly TexturedRect target;
        SpriteClip _clip;
        /// <summary>
        /// Only the size value changes anything here: Sample then copies the clip's width and
        /// height to the target.
        /// </summary>
        ApriteAnimatorAffect affect = ApriteAnimatorAffect.none;
        SpriteAnimatorLoopMode loopMode = SpriteAnimatorLoopMode.none;

        public int loopCount;
        public bool playing { get; private set; }
        public int currentFrame { get; private set; }

        float time;
        float speed = 1f;
        /// <summary>
        /// Counts each run off an end of the clip since Play and is compared with loopCount.
        /// </summary>
        int passes;
        /// <summary>
        /// +1 plays forward; -1 is used only by pingPong while it plays back.
        /// </summary>
        int direction = 1;

        public event Action<SpriteAnimator, SpriteAnimatorEvent> onEvent;

        public SpriteAnimator(TexturedRect target)
        {
            this.target = target;
        }

        public SpriteClip clip
        {
            get { return _clip; }
            set
            {
                _clip = value;
                // Playing, passes and direction are left as they were, so a running animation goes
                // on with the new clip.
                currentFrame = 0;
                time = 0;
                Raise(SpriteAnimatorEvent.clipChanged);
            }
        }

        public SpriteAnimator SetAffect(ApriteAnimatorAffect affect)
        {
            this.affect = affect;
            return this;
        }

        public SpriteAnimator SetLoopMode(SpriteAnimatorLoopMode mode)
        {
            loopMode = mode;
            return this;
        }

        /// <summary>
        /// Shows the current frame without playing.
        /// </summary>
        public SpriteAnimator Sample()
        {
            if (_clip == null || target.removed)
                return this;
            target.SetTexture(_clip.texture, _clip.FrameUV(currentFrame));
            if (affect == ApriteAnimatorAffect.size)
            {
                target.width = _clip.width;
                target.height = _clip.height;
            }

            return this;
        }

        /// <summary>
        /// Plays from a frame at a speed (1: the clip's frame time).
        /// </summary>
        public SpriteAnimator Play(int fromFrame, float speed)
        {
            if (_clip == null)
                return this;
            // Out-of-range starts are clamped, e.g. frame 9 of a 4-frame clip gives 3.
            currentFrame = Mathf.Clamp(fromFrame, 0, _clip.frameCount - 1);
            // A zero or negative speed becomes 1, so time keeps advancing.
            this.speed = speed > 0f ? speed : 1f;
            time = 0;
            passes = 0;
            direction = 1;
            playing = true;
            Sample();
            return this;
        }

        public SpriteAnimator Stop()
        {
            playing = false;
            return this;
        }

        internal void Update(float deltaTime)
        {
            if (!playing || _clip == null)
                return;

            time += deltaTime * speed;
            // A long delta steps several frames: with frameTime 0.1 and delta 0.25, there are two
            // steps and 0.05 is carried over. Checking playing stops stepping once the clip ends.
            while (playing && time >= _clip.frameTime)
            {
                time -= _clip.frameTime;
                Step();
            }

            Sample();
        }

        void Step()
        {
            int next = currentFrame + direction;
            if (next >= 0 && next < _clip.frameCount)
            {
                currentFrame = next;
                return;
            }

            passes++;
            // loopCount 0 loops without end, but only when the loop mode is not none.
            if (loopMode == SpriteAnimatorLoopMode.none || (loopCount > 0 && passes >= loopCount))
            {
                playing = false;
                Raise(SpriteAnimatorEvent.ended);
                return;
            }

            Raise(SpriteAnimatorEvent.loop);
            if (loopMode == SpriteAnimatorLoopMode.pingPong)
            {
                direction = -direction;
                // With 4 frames at frame 3 going forward, direction becomes -1 and the frame
                // becomes 2. A single-frame clip stays at 0.
                currentFrame = Mathf.Clamp(currentFrame + direction, 0, _clip.frameCount - 1);
            }
            else
            {
                currentFrame = 0;
            }
        }

        void Raise(SpriteAnimatorEvent e)
        {
            if (onEvent != null)
                onEvent(this, e);
        }
    }
}
