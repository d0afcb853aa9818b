/*
 * Builds one storage category tile from the StoragePartition passed in: a sprite body, an outer
 * border, a title strip below it and a hidden attention badge. The tile starts hidden, and FadeIn
 * (usually called through Apear) reveals the border and title and slides the title strip into
 * place. Tapping the chests or boosters tile pushes the matching toolkit onto the garage GUI. The
 * resources tile is drawn greyed out and ignores taps.
 */
using DB.Environments;
using LanteTra;
using LanteTra.UI;
using System;
using UnityEngine;

namespace DB.GUI.Garage.Storage
{
    public class PartitionSelector : TexturedRect
    {
        Border border;
        TexturedRect titleHolder;
        TexturedRect attentionSign;
        StoragePartition partition;
        Label title;
        StorageTB storeTB;

        public PartitionSelector(StoragePartition partition, StorageTB storeTB)
        {
            this.partition = partition;
            this.storeTB = storeTB;

            Atlas atlas = Atlas.Get("storage");

            top = 0.2131f.sh();

            AtlasSprite partitionBorderSprite = atlas["partition.border"];

            Border dummy = new Border(4.px());
            // The border is outer and ignores events, so it can draw past the tile edge at z-index
            // 30 without taking the taps meant for the tile.
            this.border = dummy
                .SetSprite(partitionBorderSprite, 4.px())
                .Style("width:100%;height:100%;pixel-correction:-2;z-index:30;")
                .SetOuter(true)
                .IgnoreEvents(true)
                .AppendTo(this) as Border;

            // The strip starts offset by its own height (bottom:-0.1013sh) in opaque black. FadeIn
            // animates it to bottom 0 and a translucent black.
            titleHolder = new TexturedRect().Style("width:100%;height:0.1013sh;color:#000;bottom:-0.1013sh;").AppendTo(this) as TexturedRect;

            title = new Label(0.06f.sh(), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                .Style("width:100%;height:0.1026sh;top:0.014sh;")
                .AppendTo(titleHolder) as Label;

            // The badge sits outside the top-right corner, above the border (z-index 35), and
            // stays hidden until ShowAttention is called.
            attentionSign = new TexturedRect()
                .SetSprite(atlas["partition.sign"], SpriteSetMode.textureAndSize, 0, 0)
                .Style("right:-0.025sh;top:-0.025sh;z-index:35;").Hide().SetOuter(true)
                .AppendTo(this) as TexturedRect;

            // Each case picks the matching atlas sprite and localized title. Any other value sets
            // neither.
            switch (partition)
            {
                case StoragePartition.boosters:
                    this.SetSprite(atlas["partition.boosters"], SpriteSetMode.textureAndSize, 0, 0);
                    title.SetText(Localization.GetString("storage.partition.boosters"), false);
                    break;
                case StoragePartition.chasts:
                    this.SetSprite(atlas["partition.chest"], SpriteSetMode.textureAndSize, 0, 0);
                    title.SetText(Localization.GetString("storage.partition.chest"), false);
                    break;
                case StoragePartition.resources:
                    this.SetSprite(atlas["partition.resources"], SpriteSetMode.textureAndSize, 0, 0);
                    title.SetText(Localization.GetString("storage.partition.resources"), false).Style("color:#aaa;");
                    // Border and body both get saturation 0 and a grey tint, so this tile reads as
                    // inactive; its tap case does nothing.
                    border.Render_Correction(RMode_Correction.saturation).Style("color:#bbb;saturation:0;");
                    Render_Correction(RMode_Correction.saturation).Style("color:#bbb;saturation:0;");
                    break;
            }

            OnTap(TapAction);
            Hide();
        }

        private void TapAction(Element sender, LanteTra.UI.Event evnt)
        {
            OwnerGarage environment = OwnerGarage.current;
            switch (partition)
            {
                case StoragePartition.boosters:
                    // The tap is dropped unless the garage GUI currently allows a toolkit change.
                    if (environment.garageGUI.allowToolkitChange)
                    {
                        environment.garageGUI.PushToolkit(new Boosters.BoostersTB(environment));
                    }
                    break;
                case StoragePartition.chasts:
                    if (environment.garageGUI.allowToolkitChange)
                    {
                        environment.garageGUI.PushToolkit(new Chests.ChestsTB(environment));
                    }
                    break;
                case StoragePartition.resources:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fades the parts in at times derived from delay. With Apear's 0.3, the title uses 0.24,
        /// the border 0.3 and the title strip animation 0.399, before the base call fades in the
        /// tile itself.
        /// </summary>
        public override Element FadeIn(float delay, Action cb = null)
        {
            border.FadeIn(delay);
            title.FadeIn(delay * 0.8f);
            titleHolder.Animate(delay * 1.33f, CurvesPrefab.smoothStop, new LanteTra.UI.Animations.Color(new Color(0f, 0f, 0f, 0.8f)), new LanteTra.UI.Animations.Bottom(0));

            return base.FadeIn(delay, cb);
        }

        public void ShowAttention()
        {
            attentionSign.Show();
        }

        public void Apear()
        {
            FadeIn(0.3f);
        }
    }
}
