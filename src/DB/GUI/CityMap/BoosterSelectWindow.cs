/*
 * Builds a full-screen modal for choosing a booster for a car or character target. It freezes the
 * game camera into a background image and shows a header with the chosen booster's big icon, name
 * and description. Below the header is a horizontal scroll row of BoosterSmall tiles, whose first
 * tile stands for no booster. Picking a tile deselects the previous one and updates the header; it
 * then shows the OK button, or for an unusable booster hides it and shows the reason. OK passes
 * the selected booster to the callback, escape passes back the booster the window opened with, and
 * both end in Remove, which restores camera rendering, releases the escape action and unloads
 * "icon_big".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Boosters;
using DB.Cars;
using DB.Activty;
using Environment = LanteTra.Environment;
using Font = LanteTra.UI.Font;

namespace DB.GUI.CityMap
{
    public class BoosterSelectWindow : TileTextureRect
    {
        Element freezeBack;
        
        Atlas boostersAtlas;
        Element titleHolder;
        Label boosterTitle;
        Label boosterDesc;
        Label reasonLabel;

        Action<Booster> callback;
        BoosterBig bigBooster;

        Booster currentBooster;
        bool escapeHandleBinded;
        Car car;
        Activity activity;

        OkButton okButton;

        public event Action<Booster> onBoosterSelect;
        /// <summary>
        /// Points at the most recently constructed window.
        /// </summary>
        public static BoosterSelectWindow current;
        
        public readonly BoosterTarget target;
        public BoosterSmall[] boostersIcons;

        public BoosterSelectWindow(Action<Booster> callback, Booster currentBooster, BoosterTarget target, Car car, Activity activity) : base()
        {
            current = this;

            this.currentBooster = currentBooster;
            this.callback = callback;

            this.target = target;

            Atlas sharedAtlas = Atlas.Get("shared");
            AtlasSprite shaderSprite = sharedAtlas["screen.shader"];
            SetTexture(shaderSprite.texture, shaderSprite.uv, new Vector2(100f, 70f), Vector2.zero);

            Style("width:100%;height:100%;z-index:50;");
            AppendToRoot();
            this.car = car;
            this.activity = activity;

            MainGameCamera cam = Environment.current.GetCamera();

            // When a camera exists, the current frame is captured and camera rendering stops; the
            // capture becomes the backdrop behind every other child, and Remove restarts
            // rendering.
            if (cam != null)
            {
                RenderTexture freezeTex = cam.CaptureScreenAndStopRendering();
                freezeBack = new TexturedRect()
                    .SetTexture(freezeTex)
                    .Style("width:100%;height:100%;pixel-correction:1,1,1,1;z-index:-50;")
                    .Render_Correction(RMode_Correction.alphaSmoothStep)
                    .SetAlphaSmoothStep(-1, -1)
                    .AppendTo(this);
            }

            boostersAtlas = Atlas.Get("boosters");

            Label targetLabel = new Label(new ScreenHeight(0.055f), Font.TextAlign.center, Font.TextVAlign.top)
                .SDF_SetThreshold(0.04f, 0.5f)
                .Style("width:1.27sh;height:0.07sh;z-index:10;top:0.12sh;center:0px;")
                .AppendTo(this) as Label;

            // Only the car and character targets get a caption; any other target leaves the label
            // without text.
            switch (target)
            {
                case BoosterTarget.car:
                    targetLabel.SetText(Localization.GetString("boosters.target.car"));
                    break;
                case BoosterTarget.character:
                    targetLabel.SetText(Localization.GetString("boosters.target.pers"));
                    break;
            }
           
            Element g2 = (new StretchHorizontal(new ScreenHeight(0.1302f)).SetSprite(boostersAtlas["select.header.back"], new Unit(99)) as StretchHorizontal)
                .Style("width:1.27sh;top:0.225sh;z-index:10;center:0px;height:0.217sh;")
                .AppendTo(this);

            (new StretchHorizontal(new ScreenHeight(0.1302f)).SetSprite(boostersAtlas["select.header.line"], new Unit(99)) as StretchHorizontal)
                .Style("width:100%;height:0.0039sh;")
                .AppendTo(g2);

            titleHolder = (new TexturedRect()
                .SetSprite(boostersAtlas["select.header.title"], SpriteSetMode.textureAndSize) as TexturedRect)
                .Style("left:0.2302sh;top:0.0078sh;width:0.9342sh;height:0.0684sh;")
                .AppendTo(g2);            

            bigBooster = new BoosterBig()
                .Style("left:0.0289sh;top:0.0118sh;") as BoosterBig;

            bigBooster.AppendTo(g2);

            boosterTitle = (new Label(new ScreenHeight(0.06f), Font.TextAlign.left, Font.TextVAlign.top)
                .SetText("НАЗВАНИЕ") as Label)
                .SDF_Effect_Stroke(Color.black, 0.2f, 0.8f)
                .SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient)
                .SDF_SetThreshold(0.04f, 0.5f)              
                .Style("width:100%;height:0.07sh;top:-0.004sh;left:0.04sh;")
                .AppendTo(titleHolder) as Label;            

            boosterDesc = (new Label(new ScreenHeight(0.046f), Font.TextAlign.left, Font.TextVAlign.top)
                .SetText("Увеличивает эффективность закиси азота на <* c:0f0;>30%</>\nИ ещё одна строка") as Label)
                .SDF_SetThreshold(0.13f, 0.5f)               
                .SetColorFilling(Color.white, Font.FontColorFilling.solid)
                .SetLineHeight(0.9f)
                .Style("width:0.98sh;height:0.1118sh;top:0.0828sh;left:0.25sh;")
                .AppendTo(g2) as Label;

            reasonLabel = (new Label(new ScreenHeight(0.052f), Font.TextAlign.center, Font.TextVAlign.top)
                .Style("width:100%;height:0.09sh;bottom:0.07sh;color:#777;z-index:30;")
                .AppendTo(this)
                .Hide() as Label);
            
            // Loads the big-icon bundle used by BoosterBig while the window is open; Remove
            // unloads it by the same name.
            BundleManager.LoadBundle("textures/gui/bmp_icons_big", "icon_big", null);            

            // Escape cancels: the callback receives the booster the window opened with, not the
            // highlighted one.
            escapeHandleBinded = true;
            Environment.current.PushEscapeAction(() =>
            {
                Helpers.PlayClickSound(SoundActionID.escapeButton);

                if (callback != null)
                    callback(currentBooster);

                // Cleared before Remove so that Remove skips PopEscapeAction on this path.
                escapeHandleBinded = false;
                Remove();

                return true;
            });

            // OK reports the highlighted tile's booster, or null for the empty tile or when
            // nothing is selected. escapeHandleBinded is still true here, so Remove pops the
            // escape action.
            okButton = (new OkButton(() =>
            {
                if (callback != null)
                    callback(selected == null? null : selected.booster);

                Remove();
            })
                .Style("center:0px;bottom:0.075sh;z-index:10;") as OkButton)
                .AppendTo(this) as OkButton;

            // okButton and reasonLabel must exist before CreateList, because selecting the current
            // tile there runs OnBossterSelected, which toggles them.
            List<Booster> isAvailableBoosters = Booster.GetFiltred(target, false);

            CreateList(isAvailableBoosters);
        }

        public void DisableOKButton(bool disabled)
        {
            okButton.Disable(disabled);
        }

        void CreateList(List<Booster> boosters)
        {
            // One extra slot because index 0 holds the empty tile and the booster list follows it,
            // shifted by one.
            boostersIcons = new BoosterSmall[boosters.Count + 1];

            float screenW = LanteTra.UI.GUI.screenWidth;
            float screenH = LanteTra.UI.GUI.screenHeight;

            float itemWidth = screenH * 0.1526f;
            float widthSpace = screenW - 0.14f * screenH - 0.026f * screenH;
            int itemsCount = boosters.Count + 1;
            // Counts how many tiles fit across the screen minus the side margins. At 1920 × 1080,
            // tiles are 164.8 px and the usable width is 1740.7 px, so 10 fit.
            int maxCount = (int)(widthSpace / itemWidth);
            float scrollWindowSize = 0;

            // With fewer tiles than fit, the zone shrinks to them: 4 boosters make 5 tiles and a
            // width of 824.0 - 17.0 + 28.1 = 835.2 px. Otherwise the zone shows maxCount tiles
            // plus extra margin and scrolls.
            if (maxCount > itemsCount)
            {
                maxCount = itemsCount;
                scrollWindowSize = maxCount * itemWidth - 0.0157f * screenH + 0.026f * screenH;
            }
            else
            {
                scrollWindowSize = maxCount * itemWidth + 0.050f * screenH + 0.026f * screenH;
            }

            // The scrollable content length covers every tile, whatever the visible width.
            maxScrollOffset = itemsCount * itemWidth;

            ScrollingZoneHorizontal scrollingZone = (new ScrollingZoneHorizontal().Style("height:0.175sh;center:0px;top:0.56sh;z-index:10;color:#fff1;") as ScrollingZoneHorizontal)
                .AppendTo(this) as ScrollingZoneHorizontal;
            scrollingZone.width = new Unit(scrollWindowSize);
            scrollingZone.scrollingZoneSize = maxScrollOffset;            

            for (int i = 0; i < itemsCount; i++)
            {
                Booster booster = (i == 0) ? null : boosters[i - 1];
                // CheckAvailableCondition runs before any Select, so OnBossterSelected can read
                // boosterAvailable.
                BoosterSmall boosterIcon = new BoosterSmall(booster, (s) =>
                {
                    OnBossterSelected(s);
                }).CheckAvailableCondition(car, activity);               

                boostersIcons[i] = boosterIcon;

                // The empty tile gets no count label.
                if(booster != null)
                {
                    boosterIcon.SetCount(booster.count);
                }

                boosterIcon.AppendTo(scrollingZone)
                    .Style("middle:0px;");
                // Tiles are placed side by side, starting from a 0.014 sh left inset.
                boosterIcon.left = new Unit(i * itemWidth + 0.014f * screenH);

                // A null currentBooster matches the empty tile at index 0, so that tile starts
                // selected. Select calls back into OnBossterSelected, which already sets selected
                // and the header. The onBoosterSelect event can have no subscribers yet, since
                // this runs inside the constructor.
                if (booster == currentBooster)
                {
                    boosterIcon.Select();
                    selected = boosterIcon;

                    SetBoosterInfo(currentBooster);
                }
            }

            if(currentBooster == null)
            {
                SetBoosterInfo(null);
            }
        }

        void OnBossterSelected(BoosterSmall sender)
        {
            // Deselect only animates the previous tile and fires no callback, so this method runs
            // once per tap.
            if (selected != null)
                selected.Deselect();

            selected = sender;

            if (onBoosterSelect != null)
                onBoosterSelect(sender.booster);

            SetBoosterInfo(sender.booster);

            // The button and reason label are swapped only when the button's visibility must
            // change; the reason text is refreshed on every pick of an unusable booster.
            if (selected.boosterAvailable.available)
            {
                if (!okButton.realVisible)
                {
                    okButton.Show();
                    reasonLabel.Hide();
                }
            }               
            else
            {
                if (okButton.realVisible)
                {
                    okButton.Hide();
                    reasonLabel.Show();
                }
                    
                reasonLabel.SetText(selected.boosterAvailable.reason);
            }              
        }

        void SetBoosterInfo(Booster booster)
        {
            // With no booster, the big icon and title bar hide and the description is centred
            // across the full width with the unselected message; a booster restores the
            // left-aligned layout beside the icon.
            if (booster == null)
            {
                bigBooster.Hide();
                titleHolder.Hide();

                boosterDesc
                    .SetAlign(Font.TextAlign.center)
                    .SetText(Localization.GetString("boosters.unselected"))
                    .Style("width:100%;height:0.1118sh;top:0.0828sh;left:0px;");
            }
            else
            {
                bigBooster.Show();
                titleHolder.Show();

                // Name and description keys are built from the numeric value of the booster id.
                boosterTitle.SetText(Localization.GetString("booster.name." + (int)booster.id));

                boosterDesc
                    .SetAlign(Font.TextAlign.left)
                    .SetText(Localization.GetString("booster.desc." + (int)booster.id))
                    .Style("width:0.98sh;height:0.1118sh;top:0.0828sh;left:0.25sh;");

                bigBooster.SetBooster(booster);
            }
        }

        public override void Remove()
        {
            // Each release matches a step in the constructor: the escape action if it is still
            // bound, the camera rendering stopped by the capture, and the bundle loaded for big
            // icons.
            base.Remove();

            if (escapeHandleBinded)
                Environment.current.PopEscapeAction();

            MainGameCamera cam = Environment.current.GetCamera();

            if (cam != null)
                cam.ContinueRendering();

            BundleManager.UnloadBundle("icon_big");
        }

        

        /// <summary>
        /// Confirm button with a localized caption and a fixed width of 0.4 screen heights.
        /// </summary>
        public class OkButton : ButtonShared
        {
            public OkButton(Action tapAction) : base(string.Empty, tapAction, TextureSprite.roundBig)
            {
                SetLabelText(Localization.GetString("boosters.ok"));
                label
                    .SetFontSize(new ScreenHeight(0.045f))
                    .Style("top:0.016sh;");

                width = new ScreenHeight(0.4f);
            }
        }

        /// <summary>
        /// Content length of the scroll zone, set in CreateList.
        /// </summary>
        float maxScrollOffset;
        /// <summary>
        /// The tile currently highlighted; null while no tile has matched currentBooster or been
        /// tapped.
        /// </summary>
        BoosterSmall selected;
    }
}
