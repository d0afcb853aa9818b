/*
 * Draws a chart of road speed against engine rpm for the gearbox. Horizontal lines mark every 1000
 * rpm up to the selected car's cutoff, vertical lines mark every 50 km/h up to 250, and there is
 * one arrow per gear ending where that gear reaches cutoff rpm. The table has to be built before
 * the arrows, because CreateRatiosBlocks sets maxRatios, ccuttofPixelPosition and marksHolder, and
 * CreateSpeedBlocks sets pixelBySpeed, all of which UpdateArrows reads. UpdateArrows recomputes
 * every arrow from a settings object and can be called again each time the settings change.
 */
using LanteTra.UI;
using UnityEngine;
using DB.Cars;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Settings.Gearbox
{
    public class TransmissionGraph : Panel
    {
        Atlas settingsAtlas;
        GearboxSettingsRanges settingsRanges;
        GearboxSettings settings;
        float ratiosToSpeed;

        float sh;
        int tableWidth, tableHeight;
        Element tableHolder, marksHolder;
        Element[] ratiosBlock;
        float maxRatios, ccuttofPixelPosition;
        float pixelBySpeed;
        TexturedRect[] ratiosArrows;

        public TransmissionGraph(GearboxSettingsRanges settingsRanges, GearboxSettings settings)
            : base(new ScreenHeight(0.1315f))
        {
            this.settingsAtlas = Atlas.Get("carSettings");
            this.settingsRanges = settingsRanges;

            // Takes the first wheel's circumference and multiplies it by 3.6/60, which equals
            // 60/1000. With the radius in metres, a wheel rpm times this value gives km/h.
            this.ratiosToSpeed = Car.selected.physic.suspensionPhysic[0].currentWhlRadius * 2f * Mathf.PI * 3.6f / 60f;

            SetSprite(settingsAtlas["graph.glow"], new Unit(25f)).Style("width:0.8574sh;height:0.7065sh;");

            CreateTable();
            CreateRatiosArrows();
            UpdateArrows(settings);            
        }

        void CreateTable()
        {
            sh = LanteTra.UI.GUI.screenHeight;
            tableWidth = (int)(0.65f * sh + 0.5f);
            tableHeight = (int)(0.51f * sh + 0.5f);

            tableHolder = new Panel(new ScreenHeight(0.0118f))
                .SetSprite(settingsAtlas["graph.panel"], new Unit(9f))
                .Style("center:0px;middle:0px;")
                .AppendTo(this);

            tableHolder.width = new Unit(tableWidth);
            tableHolder.height = new Unit(tableHeight);

            CreateRatiosBlocks();
            CreateSpeedBlocks();
        }

        void CreateRatiosBlocks()
        {
            maxRatios = Car.selected.engineCutoffRPM;
            // Rounds cutoff/1000 up unless it is exact. For example, 6500 gives 7.499, which
            // truncates to 7 lines, and 7000 gives 7.999, which also truncates to 7.
            int blocks = (int)(maxRatios / 1000f + 0.999f);
            // Spreads the lines over 95% of the table height. For example, a table height of 551
            // with 7 blocks gives 74.78 + 0.5, which truncates to 75 px per 1000 rpm.
            int pixelsBlock = (int)(tableHeight * 0.95f / blocks + 0.5f);
            for (int i = 1; i <= blocks; i++)
            {
                Element splitter = new TexturedRect().SetSprite(settingsAtlas["graph.horizontalSplitter"]).Style("pixel-correction:0,0.004,0,0.004#sh;width:100%;").AppendTo(tableHolder);                
                splitter.bottom = new Unit(pixelsBlock * i);

                new Label(new ScreenHeight(0.036f), Font.TextAlign.left, Font.TextVAlign.top)
                 .SetText(i.ToString())
                 .Style("width:0.035sh;height:0.035sh;left:-0.023sh;color:#7d7d7d;top:-0.03sh;")
                 .SetOuter(this)
                 .AppendTo(splitter);
            }

            new Label(new ScreenHeight(0.033f), Font.TextAlign.center, Font.TextVAlign.top)
                 .SetText("rpm")
                 .Style("bottom:0.15sh;left:0.04sh;width:0.06sh;")
                 .AppendTo(this);

            // Finds the cutoff height on the same scale. For example, 6500 rpm is 6.5 × 75 = 487.5
            // px, between the sixth and seventh lines.
            ccuttofPixelPosition = maxRatios / 1000f * pixelsBlock;

            marksHolder = new Rect().Style("width:100%;height:0px;z-index:20;bottom:0px;").AppendTo(tableHolder);            
            // The mark layer is exactly as tall as the cutoff height, so a mark at its top sits on
            // the cutoff line and the arrows are measured from its bottom.
            marksHolder.height = new Unit(ccuttofPixelPosition);

            Debug.Log("maxRatios = " + maxRatios);
        }

        void CreateSpeedBlocks()
        {
            // tableWidth / 5 is integer division before the 0.5 is taken off and the result
            // truncated. For example, a width of 702 gives 140 - 0.5, which truncates to 139 px
            // per 50 km/h column.
            int pixelsDif = (int)(tableWidth / 5 - 0.5f);
            // Gives pixels per km/h. With the 139 px example this is 2.78.
            pixelBySpeed = pixelsDif / 50f;
            for (int i = 1; i <= 5; i++)
            {
                Element splitter = new TexturedRect().SetSprite(settingsAtlas["graph.verticalSplitter"]).Style("pixel-correction:0.004,0,0.004,0#sh;height:100%;").AppendTo(tableHolder);
                splitter.left = new Unit(pixelsDif * i);

                new Label(new ScreenHeight(0.036f), Font.TextAlign.right, Font.TextVAlign.top)
                 .SetText((i * 50).ToString())
                 .Style("width:0.035sh;height:0.035sh;left:-0.038sh;color:#7d7d7d;bottom:0.01sh;")
                 .SetOuter(this)
                 .AppendTo(splitter);
            }

            new Label(new ScreenHeight(0.033f), Font.TextAlign.center, Font.TextVAlign.top)
                 .SetText("km/h")
                 .Style("bottom:0.1sh;left:0.12sh;width:0.06sh;")
                 .AppendTo(this);
        }

        void CreateRatiosArrows()
        {            
            Element maxRatioMark = new TexturedRect().SetSprite(settingsAtlas["graph.maxRatios"])
                .Style("top:0px;width:100%;")
                .AppendTo(marksHolder);

            ratiosArrows = new TexturedRect[settingsRanges.gearsCount];
            for (int i = 0; i < ratiosArrows.Length; i++)
            {
                TexturedRect arrow = new TexturedRect()
                    .SetSprite(settingsAtlas["graph.arrow"])
                    .SetPivot(new Vector2(0f, -0.0039f * sh))
                    .Style("width:0.2sh;height:0.0078sh;bottom:0px;left:0px;")
                    .AppendTo(marksHolder) as TexturedRect;
                ratiosArrows[i] = arrow;
            }
        }

        public void UpdateArrows(GearboxSettings settings)
        {
            this.settings = settings;

            float fRatio = settingsRanges.final.GetRatiosBySettings(settings.final);

            for (int i = 0; i < ratiosArrows.Length; i++)
            {
                TexturedRect arrow = ratiosArrows[i];

                // The total reduction is the gear ratio times the final drive ratio.
                float ratios = settingsRanges[i].GetRatiosBySettings(settings[i]) * fRatio;

                // Cutoff rpm divided by the total ratio gives wheel rpm, which converts to km/h.
                // For example, 7000 / (3 × 4) = 583 wheel rpm, and with a 0.3 radius (0.113 per
                // rpm) that is about 66 km/h, or 183 px across.
                float speedByOlne = maxRatios / ratios * ratiosToSpeed;
                float x = pixelBySpeed * speedByOlne;
                float y = ccuttofPixelPosition;
                float len = Mathf.Sqrt(x * x + y * y);

                // Each arrow covers the last scale fraction of the line from the origin to (x, y),
                // so every arrow ends on the cutoff point. Gear 0 starts 20% of the way along and
                // gear 1 starts 24% along.
                float scale = 0.8f - 0.04f * i;
                float scalef = 1f - scale;
                arrow.width = new Unit(len * scale);
                arrow.left = new Unit(x * scalef);
                arrow.bottom = new Unit(y * scalef);

                // acos of x/len is the line's angle above the horizontal, between 0 and 90
                // degrees, and it is assigned negated.
                float angle = Mathf.Acos(x / len) * Mathf.Rad2Deg;
                arrow.rotationAngle = -angle;
            }
        }
    }
}
