/*
 * Draws the city-map marker for the online mode: a pin, a background with the online icon and a
 * fixed "ONLINE" title. SetIconAlpha fades all of these together, and tapping the marker opens the
 * online lobby as a new environment.
 */
using LanteTra;
using LanteTra.Tools.Unity; 
using LanteTra.UI;
using LanteTra.UI.Animations;
using DB.Activty;
using DB.Database;
using DB.Environments;
using DB.Events;
using MapView = DB.Environments.MapViewNew;
using Font = LanteTra.UI.Font;

namespace DB.GUI.CityMap
{
    public class OnlineActivityIcon : ActivitiIcon
    {
        TexturedRect pin;
        TexturedRect icon;
        TexturedRect background;
        Label label;
        Region region;


        public OnlineActivityIcon(Region region, Activity_Online activity) : base(activity)
        {
            Style("width:0.2368sh;height:0.28sh;top:0.08sh;right:0px;");

            this.region = region;

            Atlas a = MapView.mapAtlas;

            label = new Label(new ScreenHeight(0.047f), Font.TextAlign.center, Font.TextVAlign.top, null).
                SDF_Effect_DropShadow(new UnityEngine.Color(0.7137f, 0.9764f, 1f, 0.31f)).
                SetColorFilling(UnityEngine.Color.white, new UnityEngine.Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient).
                Style("width:100%;height:0.045sh;bottom:0.24sh;").AppendTo(this) as Label;

            pin = new TexturedRect().SetSprite(a["activity.pin"]).Style("center:0px;bottom:0px;").AppendTo(this) as TexturedRect;

            background = new TexturedRect().SetSprite(a["activity.background"]).Style("center:0px;bottom:0.08sh;").AppendTo(this) as TexturedRect;

            SetIcon("activity.icon.online");
            SetRaceName("ONLINE");

            PrepareToPerspective();

            iconPerspectiveSenterOffset = new UnityEngine.Vector2(0.5f, 0.9f);
            iconPerspectiveAnglesKoef = new UnityEngine.Vector2(0.35f, 0.6f);
        }

        protected void SetRaceName(string name)
        {
            label.SetText(name, false);
        }
        protected void SetIcon(string iconName)
        {
            Atlas a = MapView.mapAtlas;

            // The icon element is created on the first call only; later calls just change its
            // sprite.
            if(icon == null)
                icon = new TexturedRect().Style("center:0px;middle:0px;").AppendTo(background) as TexturedRect;

            icon.SetSprite(a[iconName]);
        }

        public override void SetIconAlpha(float alpha)
        {
            if (removed)
                return;


            base.SetIconAlpha(alpha);

            UnityEngine.Color c = new UnityEngine.Color(1, 1, 1, alpha);
            background.color = c;
            pin.color = c;
            icon.color = c;

            label.color = c;
            // The drop shadow keeps its base alpha scaled by the icon alpha, for example 0.31 *
            // 0.5 = 0.155 at half alpha.
            label.SDF_Effect_DropShadow(new UnityEngine.Color(0.7137f, 0.9764f, 1f, 0.31f * alpha));
        }

        public override void TapAction()
        {
            base.TapAction();

            // Pushes the lobby on top of the current environment.
            Environment.PushEnvironment(new DB.Environments.OnlineLobby());
        }
    }
}
