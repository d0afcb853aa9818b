/*
 * Shows a countdown to a stored expiry moment as text in one label, refreshed from Update.
 * SetExpireTime stores the target. Update subtracts Application.localTime from it and rewrites the
 * label only when the remaining value changes. DrawTimerIcon, registered through SetEmbedProcess,
 * lays out the clock sprite for the embed marker that the short format begins with.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Cars;
using DB.Environments;
using DB.Events;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Autosalon
{
    public class ExpireTimer:Rect
    {
        private Label timerLabel;
        private int expireTime;
        private Element timerIcon;
        private AtlasSprite timerSprite;
        /// <summary>
        /// Holds the last remaining value written; -1 forces the next Update to rewrite the label.
        /// </summary>
        private int lastCD = -1;

        public ExpireTimer()
        {
            Style("width:0.35sh;height:0.07sh;");
            timerLabel = new Label(new ScreenHeight(0.055f), Font.TextAlign.center, Font.TextVAlign.top)
                .SetText(string.Empty)
                .SetEmbedProcess(DrawTimerIcon)
                .SetColorFilling(Color.white, new Color(0.55f,0.75f,0.98f), Font.FontColorFilling.verticalGradient)
                .SDF_Effect_DropShadow(new Color(182f/255,249f/255,1,0.31f), 0.1f, 0.33f)
                .Style("width:100%;height:0.06sh;left:-0.012sh;")
                .AppendTo(this)
                as Label;
        }

        public ExpireTimer SetExpireTime(int time)
        {
            // Resetting the cache makes the next Update redraw even when the new remaining value
            // equals the old one.
            lastCD = -1;
            expireTime = time;
            return this;
        }    

        public override void Update()
        {
            base.Update();
            // Remaining seconds; at zero or less the label keeps whatever text it last had.
            int cd = expireTime - LanteTra.Application.localTime;
            if (cd != lastCD)
            {
                if (cd <= 0)
                {
                    lastCD = cd;
                }
                else
                {
                    lastCD = cd;
                    // Example: cd = 93784 gives 26 hours and a remainder of 184, so 3 minutes and
                    // 4 seconds, shown as 26:03:04.
                    int hours = cd/3600;
                    int minutes_seconds = cd%3600;
                    int minutes = minutes_seconds/60;
                    int seconds = minutes_seconds%60;
                    if (hours < 48)
                    {
                        timerLabel.SetText(string.Format("<* e:clock;></> {0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds));
                    }else
                    {
                        // From 48 hours up only whole days are shown, truncated, so 50 hours gives
                        // 2.
                        timerLabel.SetText(Localization.GetFormatetString("expire.days",hours/24));
                    }
                }
            }
        }

        private void DrawTimerIcon(Font.TextEmbed embed)
        {
            Label label = Label.currentRebuilding;
            if (timerIcon == null)
            {
                timerSprite = Atlas.Get("autosalon")["offers.timer.icon"];
                timerIcon = new TexturedRect().SetSprite(timerSprite, SpriteSetMode.textureAndSize)
                    .AppendTo(label);
            }
            // Runs after text layout and puts the icon at the embed's pixel position, shifted down
            // by 0.065 screen heights minus the sprite height, converted to pixels.
            embed.finalProcessing = (e) => {
                timerIcon.top = new Unit(e.position.y + (0.065f - timerSprite.height.value) * LanteTra.UI.GUI.screenHeight, SUnit.pixel);
                timerIcon.left = new Unit(e.position.x, SUnit.pixel);
            };
            embed.width = timerSprite.width;
        }
    }
}
