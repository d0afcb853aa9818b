using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// A row of page dots: the current page's dot is bright, a tap on a dot switches to its page
    /// and tells onSwitch.
    /// </summary>
    public class PageSwitcher : Rect
    {
        static readonly Color activeColor = new Color(1f, 1f, 1f, 1f);
        static readonly Color idleColor = new Color(1f, 1f, 1f, 0.35f);

        readonly Action<int> onSwitch;
        readonly List<TexturedRect> dots = new List<TexturedRect>();

        public int pageCount { get; private set; }
        public int currentPage { get; private set; }

        public PageSwitcher(int pageCount) : this(pageCount, null)
        {
        }

        public PageSwitcher(int pageCount, Action<int> onSwitch)
        {
            this.onSwitch = onSwitch;
            SetPageCount(pageCount);
        }

        /// <summary>
        /// Rebuilds the dots for a number of pages (the current page stays when it still exists).
        /// </summary>
        public PageSwitcher SetPageCount(int count)
        {
            foreach (var dot in dots)
                dot.Remove();
            dots.Clear();

            pageCount = Mathf.Max(0, count);
            const float dotSize = 0.025f, step = 0.045f;
            Style("height:" + Fmt(dotSize) + "sh;width:" + Fmt(step * Mathf.Max(1, pageCount)) + "sh;");
            for (int i = 0; i < pageCount; i++)
            {
                int page = i;
                var dot = new TexturedRect()
                    .Style("width:" + Fmt(dotSize) + "sh;height:" + Fmt(dotSize) + "sh;top:0px;left:" + Fmt(step * i + (step - dotSize) * 0.5f) + "sh;")
                    .OnTap((s, e) => SelectPage(page))
                    .AppendTo(this) as TexturedRect;
                dot.SetName("page" + i);
                dots.Add(dot);
            }

            if (currentPage >= pageCount)
                currentPage = Mathf.Max(0, pageCount - 1);
            Paint();
            return this;
        }

        static string Fmt(float v)
        {
            return v.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Shows a page as the current one (without telling onSwitch).
        /// </summary>
        public PageSwitcher SwitchPage(int page)
        {
            if (pageCount == 0)
                return this;
            currentPage = Mathf.Clamp(page, 0, pageCount - 1);
            Paint();
            return this;
        }

        void SelectPage(int page)
        {
            SwitchPage(page);
            if (onSwitch != null)
                onSwitch(currentPage);
        }

        void Paint()
        {
            for (int i = 0; i < dots.Count; i++)
                dots[i].color = i == currentPage ? activeColor : idleColor;
        }
    }
}
