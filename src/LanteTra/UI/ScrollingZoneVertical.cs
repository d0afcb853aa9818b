using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// A box whose children are cut to it and scroll along y with a finger dragged over it: the
    /// content is scrollingZoneSize pixels tall, so the scroll goes from 0 to that height minus the
    /// box's height.
    /// </summary>
    public class ScrollingZoneVertical : Rect
    {
        public float scrollingZoneSize;
        bool blocked;

        public ScrollingZoneVertical()
        {
            clipChildren = true;
            OnFingerDown(FingerDown);
        }

        /// <summary>
        /// While blocked, fingers don't scroll.
        /// </summary>
        public ScrollingZoneVertical BlockScrilling(bool block)
        {
            blocked = block;
            return this;
        }

        public float maxScroll
        {
            get { return Mathf.Max(0f, scrollingZoneSize - v2Size.y); }
        }

        public override float scrollY
        {
            get { return base.scrollY; }
            set { base.scrollY = Mathf.Clamp(value, 0f, maxScroll); }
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
                scrollY -= f.deltaPosition.y;
            };
        }
    }
}
