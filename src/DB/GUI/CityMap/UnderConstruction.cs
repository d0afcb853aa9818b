/*
 * A map icon that shows a localized under-construction picture stretched over its whole area and
 * set up for perspective drawing. The picture is tinted by the icon alpha, and the texture loaded
 * here is unloaded when the icon is removed.
 */
using System.Collections.Generic;
using UnityEngine;
using LanteTra.UI;
using LanteTra;
using DB.Activty;
using DB.Environments;
using DB.Analytic;

namespace DB.GUI.CityMap
{
    public class UnderConstruction : ActivitiIcon {
        private TexturedRect background;

        private Texture2D pictureTetxure;
        public UnderConstruction(Activity activity): base(activity) {
            Style("width:0.9276sh;height:0.3486sh;center:0px;middle:0px;");

            // Looks up the texture for the current language prefix and falls back to the English
            // one if that load returns null.
            pictureTetxure = Resources.Load<Texture2D>("texture/under_construction_" + Localization.prefix) ??
                Resources.Load<Texture2D>("texture/under_construction_en");

            var atlas = MapViewNew.mapAtlas;

            background = new TexturedRect().
                SetTexture(pictureTetxure).
                Style("width:100%;height:100%;").AppendTo(this) as TexturedRect;

            PrepareToPerspective();
            iconPerspectiveSenterOffset = new Vector2(0.5f, 1.0f);
            iconPerspectiveAnglesKoef = new Vector2(0.35f, 0.6f);
        }

        public override void SetIconAlpha(float alpha) {
            if (removed) return;
            base.SetIconAlpha(alpha);
            // Only alpha changes; white leaves the texture's own colours as they are.
            var color = new Color(1, 1, 1, alpha);
            background.color = color;
        }

        public override void Update() {
            base.Update();
        }

        public override void Remove() {
            // The texture was loaded by this icon, so it is released here before the base teardown
            // runs.
            Resources.UnloadAsset(pictureTetxure);
            base.Remove();
        }
    }
}
