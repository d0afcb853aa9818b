/*
 * Shows how much time an employee's hire has left, in a translucent bar at the top right of the
 * slot's content area. Update rebuilds the label only while the element is visible, and only when
 * the whole-second count differs from lastCD. An unlimited hire shows a fixed text instead of a
 * countdown. A clock icon element is moved by the label's embed callback so it follows the
 * embedded glyph, and Slot controls visibility through UpdateState.
 */
using DB.Online;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Online.Employee
{
    public class ExpireTimer : TexturedRect
    {
        private readonly DB.Online.Employee employee;
        private readonly EmployeeID employeeID;
        private Atlas        atlasOnline;
        private AtlasSprite  timerSprite;
        private Label        timerLabel;
        /// <summary>
        /// Last value shown: -1 before the first update, -10 for the unlimited text, otherwise the
        /// seconds left that were last handled.
        /// </summary>
        private int          lastCD = -1;
        private Element      timerIcon;

        public ExpireTimer(EmployeeID employeeID)
        {
            this.employeeID = employeeID;
            employee = DB.Online.Employee.Get(this.employeeID);
            BaseInit();
            CreateContent();
        }
        
        private void BaseInit()
        {
            atlasOnline = Atlas.Get("online");
            
            timerSprite = atlasOnline["employee.slot.timer"];
            // Black with per-vertex alpha between 0 and 0.8, which gives the bar a gradient
            // backing instead of a solid fill.
            VertexPaint(new Color(0.0f, 0.00f, 0.0f, 0.15f)
                      , new Color(0.0f, 0.00f, 0.0f, 0.8f)
                      , new Color(0.0f, 0.00f, 0.0f, 0.7f)
                      , new Color(0.0f, 0.00f, 0.0f, 0.0f))
                .Style("z-index:5;" +
                       "top:0px;" +
                       "right:0px;" +
                       "height:0.065sh;" +
                       "width:0.350sh;");
        }

        private void CreateContent()
        {
            timerLabel = new Label(new ScreenHeight(0.055f)
                                 , Font.TextAlign.left
                                 , Font.TextVAlign.top)
                        .SetText(string.Empty)
                        .SetEmbedProcess(DrawTimerIcon)
                        .SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient)
                        .SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1f, 0.31f), 0.1f, 0.33f, Vector2.zero)
                        .Style("width:100%;height:0.06sh;left:0.02sh;")
                        .AppendTo(this) as Label;

            // Appended to the label so that DrawTimerIcon can place it at the embed's position
            // after layout.
            timerIcon = new TexturedRect()
                     .SetSprite(timerSprite, SpriteSetMode.textureAndSize)
                     .AppendTo(timerLabel);
        }
        
        /// <summary>
        /// Embed process for the "&lt;* e:clock;&gt;" tag: it reserves the sprite's width in the
        /// text, and after layout it moves timerIcon to the embed's position, shifted down by the
        /// gap between 0.065 screen heights and the sprite height.
        /// </summary>
        private void DrawTimerIcon(TextEmbed embed)
        {
            Label label = Label.currentRebuilding;
            embed.finalProcessing = e =>
                                    {
                                        timerIcon.top = new Unit( e.position.y + (0.065f - timerSprite.height.value) * LanteTra.UI.GUI.screenHeight , SUnit.pixel);
                                        timerIcon.left = new Unit( e.position.x, SUnit.pixel);
                                    };
            embed.width = timerSprite.width;
        }

        internal void UpdateState(SlotState currentState)
        {
            switch (currentState)
            {
                case SlotState.notAvailable:
                    Hide();
                    break;
                case SlotState.hired:
                case SlotState.available:
                    Show();
                    break;
            }
        }

        public override void Update()
        {
            base.Update();
            // Only a visible timer recomputes; a hidden one keeps its last text until it is shown
            // again.
            if (realVisible)
            {
                UpdateTimerTExt();
            }
        }
        
        private void UpdateTimerTExt()
        {
            if (employee.unlimited)
            {
                if (lastCD != -10)
                {
                    lastCD = -10;
                    timerLabel.SetText(Localization.GetString("online.employee.unlimited"));
                }
            }
            else
            {
                // Seconds left by the server clock; once this reaches zero or below, the value is
                // only cached and the label keeps the last text it drew.
                int cd = employee.expireTime - ServerConnection.serverTime;
            
                if (cd != lastCD)
                {
                    if (cd <= 0)
                    {
                        lastCD = cd;
                        return;
                    }
                
                    lastCD = cd;
                    // Example: cd = 7384 gives h = 2, ds = 184, m = 3 and s = 4, shown as
                    // 02:03:04.
                    int h  = cd / 3600;
                    int ds = cd % 3600;
                    int m  = ds / 60;
                    int s  = ds % 60; 
                
                    // From 48 hours up the text switches to days using (h + 2) / 24, so h = 48
                    // gives 2 and h = 70 gives 3.
                    if (h >= 48)
                    {
                        timerLabel.SetText(Localization.GetFormatetString("expire.days", (h+2)/24));
                        return;
                    }
                    
                    timerLabel.SetText(string.Format("<* e:clock;></>   {0:D2}:{1:D2}:{2:D2}", h, m, s));
                }
            }
        }

    }
}
