/*
 * A full-screen loading overlay appends itself to the UI root on construction, shows a map picture
 * and a status caption, and animates six tinted hexagon sprites. Each Update advances one shared
 * progress value. That value pushes every hexagon outward along its own direction and back in,
 * staggered one after another. Remove unloads the picture texture loaded in the constructor.
 */
using LanteTra.UI;
using LanteTra.UI.Font;
using System.Collections.Generic;
using UnityEngine;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI
{
    public class MapPreloader : TexturedRect
    {
        public static bool ready;
        TexturedRect[] hexogones;
        Vector2[] hexoOffset;
        Vector2[] direction;
        Label status;
        Texture pictureTexture;
        float progress;

        public MapPreloader()
        {
            Style("width:100%;height:100%;color:#000000;").AppendToRoot();

            // The picture spans the screen width, with its height set to that width times
            // 0.25666666. The height is formatted with the invariant culture so the style string
            // keeps a dot as the decimal separator on any locale.
            Element treed = new TexturedRect().SetTexture(pictureTexture = Resources.Load("texture/LoaderMap") as Texture).Style("top:0.1sh;center:0px;width:" + Screen.width + "px;height:" + (Screen.width * 0.25666666f).ToString(System.Globalization.CultureInfo.InvariantCulture) + "px;").AppendTo(this);
            Element offset = new Rect().Style("width:0.223sh;height:0.1644sh;center:0.02sh;bottom:0.02sh;color:#333;").AppendTo(this);

            hexogones = new TexturedRect[6];
            hexoOffset = new Vector2[] { new Vector2(-0.0539f, -0.0289f), new Vector2(-0.021f, -0.0289f), new Vector2(0.012f, -0.0289f), new Vector2(0.02863f, 0.000f), new Vector2(-0.0052f, 0.000f), new Vector2(-0.0381f, 0.000f) };
            // Directions pair with hexoOffset by index, and the diagonals are normalized so every
            // hexagon travels the same distance.
            direction = new Vector2[] { new Vector2(-1, -1).normalized, new Vector2(0, -1), new Vector2(1, -1).normalized, new Vector2(1, 1).normalized, new Vector2(0, 1), new Vector2(-1, 1).normalized };
            Color[] colors = new Color[] { new Color(1f, 1f, 1f), new Color(0.7f, 0.75f, 1f), new Color(0.85f, 0.8f, 1f), new Color(0.8f, 0.8f, 1f), new Color(0.9f, 0.9f, 1f), new Color(0.8f, 0.9f, 1f) };

            for (int i = 0; i < 6; i++)
            {
                TexturedRect hexogon = new TexturedRect().SetSprite(LanteTra.UI.Atlas.Get("shared")["preloader.hexgon"], SpriteSetMode.textureAndSize).Style("center:0px;middle:0.0sh;").AppendTo(offset) as TexturedRect;
                hexogon.color = colors[i];
                hexogones[i] = hexogon;
            }
            status = new Label(new Unit(0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText("ЗАГРУЗКА КАРТЫ").SetLineHeight(1f).SDF_SetThreshold(0.09f, 0.5f).Style("width:0.8sh;height:0.1sh;center:0px;bottom:0.2sh;").AppendTo(this) as Label;
        }

        public override void Update()
        {
            base.Update();
            RotationController.Update();
            progress += Time.deltaTime * 3;

            float minOff = 0.5f;
            // Progress grows by 3 per second and wraps after 3.14 + 5 × 0.5 = 5.64. That is when
            // the last hexagon, which starts 2.5 later, finishes its half sine, so one cycle lasts
            // about 5.64 / 3 ≈ 1.9 seconds.
            if (progress > 3.14 + minOff * 5)
                progress = 0;
            for (int i = 0; i < 6; i++)
            {
                TexturedRect hexogon = hexogones[i];
                Vector2 off = hexoOffset[i];
                // Each hexagon lags the previous one by 0.5 and is clamped to 0..π, so its sine
                // goes 0 → 1 → 0 once per cycle. At progress 2.0, hexagon 0 is at sin(2.0) ≈ 0.91
                // of its full travel while hexagon 4 is still at rest.
                float val = progress - minOff * i;
                if (val < 0)
                    val = 0;
                if (val > Mathf.PI)
                    val = Mathf.PI;
                Vector2 newOff = direction[i] * 0.032894738f * Mathf.Sin(val);

                hexogon.center = new Unit(off.x + newOff.x, SUnit.screenHeight);
                hexogon.middle = new Unit(off.y + newOff.y, SUnit.screenHeight);
            }
        }

        public override void Remove()
        {
            base.Remove();
            Resources.UnloadAsset(pictureTexture);
        }
    }
}
