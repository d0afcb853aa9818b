using System;
using System.Collections.Generic;
using DB.GUI;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

using Rect = LanteTra.UI.Rect;

namespace DB.Cars
{
    /// <summary>
    /// Strip of paint swatches of one partition in the paint tool. Tapping a swatch previews that
    /// paint (onPaintChanged); the apply button keeps the previewed paint (onPaintAplayed), which
    /// needs the partition to be unlocked.
    /// </summary>
    public class PaintSwitcher : Rect
    {
        public event Action<Paint> onPaintChanged;
        public event Action<Paint> onPaintAplayed;

        readonly Element swatchHolder;
        readonly List<Element> swatches = new List<Element>(8);
        List<Paint> currentSet = new List<Paint>();
        PaintPartition partition;
        int selectedSample = -1;

        public PaintSwitcher()
        {
            Style("width:100%;height:0.16sh;center:0px;bottom:0.02sh;");
            SetName("PaintSwitcher");
            AppendToRoot();

            swatchHolder = new Rect()
                .Style("width:100%;height:0.1sh;center:0px;top:0px;")
                .SetName("swatches")
                .AppendTo(this);

            new NotificationButtonBlue(Localization.GetString("painting.apply"), Apply)
                .Style("right:0.02sh;bottom:0px;")
                .SetName("apply")
                .AppendTo(this);
        }

        public PaintPartition currentPartition { get { return partition; } }
        public int selected { get { return selectedSample; } }
        public IList<Paint> paints { get { return currentSet; } }

        /// <summary>
        /// Shows the paints of a partition; selectedSample marks one as chosen (-1 for none).
        /// </summary>
        public void ChangePaintSet(PaintPartition partition, int selectedSample)
        {
            this.partition = partition;
            this.selectedSample = selectedSample;
            currentSet = Paint.GetPartitionSamples(partition);

            foreach (var swatch in swatches)
                swatch.Remove();
            swatches.Clear();

            float step = 0.11f;
            float start = -step * (currentSet.Count - 1) * 0.5f;
            for (int i = 0; i < currentSet.Count; i++)
            {
                var paint = currentSet[i];
                var swatch = new Rect()
                    .Style("width:0.09sh;height:0.09sh;top:0.005sh;center:" + (start + step * i).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;")
                    .SetName("paint " + paint.sample)
                    .AppendTo(swatchHolder);
                swatch.color = paint.color;
                swatch.OnTap((element, evnt) => Select(paint));
                swatches.Add(swatch);
            }
            UpdateMarks();
        }

        /// <summary>
        /// Previews a paint, as a tap on its swatch does.
        /// </summary>
        public void Select(Paint paint)
        {
            selectedSample = paint.sample;
            UpdateMarks();
            if (onPaintChanged != null)
                onPaintChanged(paint);
        }

        /// <summary>
        /// Keeps the selected paint; a locked partition or no selection does nothing.
        /// </summary>
        public void Apply()
        {
            if (selectedSample < 0)
                return;
            if (!Paint.IsUnlocked(partition))
            {
                UnityEngine.Debug.Log("Paint partition is locked: " + partition);
                return;
            }
            var paint = Paint.GetSample(selectedSample).Clone();
            if (onPaintAplayed != null)
                onPaintAplayed(paint);
        }

        void UpdateMarks()
        {
            for (int i = 0; i < swatches.Count && i < currentSet.Count; i++)
            {
                var c = currentSet[i].color;
                // The chosen swatch is drawn at full strength, the others dimmed.
                float k = currentSet[i].sample == selectedSample ? 1f : 0.6f;
                swatches[i].color = new Color(c.r * k, c.g * k, c.b * k, 1f);
            }
        }

        public override void Remove()
        {
            onPaintChanged = null;
            onPaintAplayed = null;
            base.Remove();
        }
    }
}
