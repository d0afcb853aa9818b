using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// A box whose children are cut to it and scroll along x with a finger dragged over it: the
    /// content is scrollingZoneSize pixels long, so the scroll goes from 0 to that length minus the
    /// box's width.
    /// </summary>
    public class ScrollingZoneHorizontal : Rect
    {
        public float scrollingZoneSize;
        bool blocked;

        public ScrollingZoneHorizontal()
        {
            clipChildren = true;
            OnFingerDown(FingerDown);
        }

        /// <summary>
        /// While blocked, fingers don't scroll.
        /// </summary>
        public ScrollingZoneHorizontal BlockScrilling(bool block)
        {
            blocked = block;
            return this;
        }

        public float maxScroll
        {
            get { return Mathf.Max(0f, scrollingZoneSize - v2Size.x); }
        }

        public override float scrollX
        {
            get { return base.scrollX; }
            set { base.scrollX = Mathf.Clamp(value, 0f, maxScroll); }
        }

        void FingerDown(Element sender, Event evnt)
        {
            var finger = evnt.touchState;
            if (finger == null)
                return;
            finger.onUpdate += f =>
            {
                if (blocked || removed)
                    return;
                scrollX -= f.deltaPosition.x;
            };
        }
    }
}
