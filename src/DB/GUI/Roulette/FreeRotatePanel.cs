/*
 * A roulette panel showing a free-spin caption, a coin icon and the current chip count written as
 * "X n". The count label is rewritten on every Update from RouletteDataManager.chips, so it
 * follows chip changes without any event. Come and Leave slide the panel between its resting right
 * offset and one further to the right over 0.3 seconds.
 */
using LanteTra.UI;
using LanteTra.UI.Lite;
using LanteTra.Common;
using LanteTra.UI.Lite.Animation;
using LanteTra;
using Animations = LanteTra.UI.Animations;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Roulette
{
    class FreeRotatePanel : TexturedRect
    {
        Label freeRotateCountLabel;

        public FreeRotatePanel()
        {
            Atlas atlasRoulette = Atlas.Get("roulette");
            // The starting right offset of -0.0434 screen heights is the same one Come animates
            // to, so the panel starts in its shown position.
            SetSprite(atlasRoulette["rewards.freerotate"], SpriteSetMode.textureAndSize)
                .Style("top:0.1736sh;right:-0.0434sh;z-index:30;");

            new Label(new Unit(0.0302f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
                .SetFontSize(new Unit(0.0358f, SUnit.screenHeight))
                .SetLineHeight(1.0f)
                .SDF_SetThreshold(0.1f, 0.5f)
                .SetText(Localization.GetString("roulette.spin.freeSpin"))
                .Style("width:100%;height:0.05sh;top:0.016sh;z-index:5;")
                .AppendTo(this);

            new TexturedRect()
                .SetSprite(atlasRoulette["rewards.coin"], SpriteSetMode.textureAndSize)
                .Style("width:0.0552sh;height:0.0552sh;top:0.0789sh;right:0.2252sh;z-index:30;")
                .AppendTo(this);

            freeRotateCountLabel = new Label(new Unit(0.0302f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
                .SetFontSize(new Unit(0.0358f, SUnit.screenHeight))
                .SetLineHeight(1.0f)
                .SDF_SetThreshold(0.1f, 0.5f)
                .SetText(chipsCount)
                .Style("width:0.1447sh;height:0.1263sh;top:0.0789sh;right:0.0886sh;z-index:5;")
                .AppendTo(this) as Label;


        }

        string chipsCount
        {
            // With chips at 3 the label reads "X 3".
            get { return "X " + RouletteDataManager.chips.ToString().ToUpper(); }
        }

        public override void Update()
        {
            base.Update();
            // Refreshing every frame keeps the label in step with AddChips and Load, which change
            // the static count directly.
            freeRotateCountLabel.SetText(chipsCount);
        }

        public void Come()
        {
            Animate(0.3f, CurvesPrefab.smoothStop,
                new Animations.Right(-0.0434f));
        }

        public void Leave()
        {
            // Moves the panel to a right offset of -0.5065 screen heights with the same easing
            // curve as Come.
            Animate(0.3f, CurvesPrefab.smoothStop,
                new Animations.Right(-0.5065f));
        }
    }
}
