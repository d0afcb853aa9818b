/*
 * Shows one running ShopAction in the garage: a background square with the action's icon, loaded
 * asynchronously from the actions icons bundle, and, for temporal actions, a countdown that Update
 * keeps current. A tap opens the premium shop on the special offers partition and is not passed
 * on.
 */
using System;
using DB.GUI.PremiumShop;
using DB.PremiumShop.Actions;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.PremiumShop
{
    /// <summary>
    /// Garage icon of a running shop action: the action's icon (from the actions icon bundle the
    /// holder keeps loaded) and, for a temporal action, the time left. Tapping it opens the
    /// premium shop.
    /// </summary>
    public class ActionsIcon : TexturedRect
    {
        public readonly ShopAction action;

        readonly TexturedRect icon;
        readonly Label timeLabel;
        /// <summary>
        /// -1 can never be a clamped value, so the first UpdateTime always writes the label.
        /// </summary>
        int shownSeconds = -1;

        public ActionsIcon(ShopAction action)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            this.action = action;

            SetName("ActionsIcon");
            Style("width:0.18sh;height:0.18sh;right:0.0302sh;color:#0008;");

            icon = new TexturedRect()
                .Style("width:0.16sh;height:0.16sh;center:0px;top:0.005sh;")
                .IgnoreEvents(true)
                .AppendTo(this) as TexturedRect;

            timeLabel = new Label(0.03f.sh(), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                .Style("width:100%;height:0.035sh;bottom:0.005sh;color:#fff;")
                .IgnoreEvents(true)
                .AppendTo(this) as Label;
            // Non-temporal actions have no countdown; UpdateTime returns at once for them.
            if (!action.temporal)
                timeLabel.Hide();

            string textureName = action.iconTexture;
            // Without a texture name, the icon stays blank and no bundle is requested.
            if (textureName != null)
            {
                BundleManager.GetBundle("bmp_actions_icons", bundle =>
                {
                    // The icon may have gone with its action before the bundle arrived.
                    if (removed || bundle == null)
                        return;
                    Texture texture = bundle.GetObjectOrNull<Texture>(textureName);
                    // A missing texture leaves the icon blank instead of failing.
                    if (texture != null)
                        icon.SetTexture(texture);
                });
            }

            OnTap((s, e) =>
            {
                // Stopping propagation keeps the garage behind the icon from handling the same
                // tap.
                e.StopPropagation();
                Shop.OpenShop(ShopPartition.specialOffet);
            });
            UpdateTime();
        }

        public override void Update()
        {
            base.Update();
            UpdateTime();
        }

        void UpdateTime()
        {
            if (!action.temporal)
                return;
            // Seconds left, measured against the application's local time and clamped so that an
            // expired action shows zeros.
            int left = Mathf.Max(0, action.expireTime - LanteTra.Application.localTime);
            // The label is rebuilt only when the whole second changes.
            if (left == shownSeconds)
                return;
            shownSeconds = left;
            TimeSpan span = TimeSpan.FromSeconds(left);
            // An hour or more shows hours from TotalHours, so 3725 s gives 1:02:05; under an hour
            // only minutes and seconds are shown, so 125 s gives 02:05.
            timeLabel.SetText(span.TotalHours >= 1
                ? string.Format("{0}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds)
                : string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds));
        }
    }
}
