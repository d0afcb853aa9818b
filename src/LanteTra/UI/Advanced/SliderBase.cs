using UnityEngine;

namespace LanteTra.UI.Advanced
{
    /// <summary>
    /// A horizontal slider: a stretched track across the box and a runner on it at the position
    /// (0 at the left end, 1 at the right). A finger down on it and its drag move the runner.
    /// </summary>
    public abstract class SliderBase : Rect
    {
        protected StretchHorizontal track;
        protected TexturedRect runner;
        Unit trackHeight = new Unit(0.02f, SUnit.screenHeight);
        Unit runnerOffset;
        float _position;

        protected SliderBase()
        {
            height = new Unit(0.06f, SUnit.screenHeight);
            OnFingerDown(FingerDown);
        }

        /// <summary>
        /// The runner's place along the track, 0..1.
        /// </summary>
        protected float position
        {
            get { return _position; }
            set
            {
                _position = Mathf.Clamp01(value);
                PlaceRunner();
            }
        }

        /// <summary>
        /// The track: its height, its caps' width, the sprite and its caps' width on the texture.
        /// </summary>
        public SliderBase SetStretch(Unit height, Unit capSize, AtlasSprite sprite, Unit spriteBorder)
        {
            if (track != null)
                track.Remove();
            trackHeight = height;
            track = new StretchHorizontal(capSize).SetSprite(sprite, spriteBorder);
            track.IgnoreEvents(true);
            track.width = new Unit(100f, SUnit.percent);
            track.height = height;
            track.middle = new Unit(0f);
            track.left = new Unit(0f);
            track.AppendTo(this);
            return this;
        }

        /// <summary>
        /// The runner sprite, moved by offset up from the track's middle.
        /// </summary>
        public SliderBase SetRunner(Unit offset, AtlasSprite sprite)
        {
            if (runner != null)
                runner.Remove();
            runnerOffset = offset;
            runner = new TexturedRect().SetSprite(sprite, SpriteSetMode.textureAndSize);
            runner.IgnoreEvents(true);
            runner.zIndex = 2;
            runner.AppendTo(this);
            PlaceRunner();
            return this;
        }

        protected void PlaceRunner()
        {
            if (runner == null)
                return;
            runner.middle = new Unit(-runnerOffset.ToPixels(v2Size.y));
            runner.left = new Unit(_position * 100f, SUnit.percent);
        }

        public override void Update()
        {
            base.Update();
            if (runner != null && !removed)
            {
                // The runner's centre sits on the position: its left edge half its width before.
                float w = runner.v2Size.x;
                runner.left = new Unit(_position * v2Size.x - w * 0.5f);
            }
        }

        void FingerDown(Element sender, Event evnt)
        {
            var finger = evnt.touchState;
            if (finger == null)
                return;
            evnt.StopPropagation();
            MoveTo(finger.position.x);
            finger.onUpdate += f =>
            {
                if (!removed)
                    MoveTo(f.position.x);
            };
        }

        void MoveTo(float x)
        {
            float p = v2Size.x > 0 ? (x - v2Position.x) / v2Size.x : 0f;
            SetFromFinger(Mathf.Clamp01(p));
        }

        /// <summary>
        /// A finger put the runner at p (0..1): the slider takes its value from it.
        /// </summary>
        protected abstract void SetFromFinger(float p);
    }
}
