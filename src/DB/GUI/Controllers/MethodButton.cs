/*
 * Builds a tappable button with an icon on the left, a text label on the right and a background
 * colour that fades between a base colour and a highlight colour. A finger-down handler subscribes
 * to that touch's updates. It switches the highlight on or off as the finger moves in and out of
 * the button, and runs the stored action when the finger lifts inside it. Update eases a
 * perspective effect in and out in step with the highlight state. The subclasses only set colours,
 * icon and text through the protected setters.
 */
using System;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Controllers
{
    public abstract class MethodButton : TexturedRect
    {
        /// <summary>
        /// Callback run when a touch that began on this button ends inside it; when null, a release
        /// inside only clears the highlight.
        /// </summary>
        Action action;
        TexturedRect icon;
        Label label;

        /// <summary>
        /// Seconds for the fade to the highlight colour, also used by Update as the ramp-up time of
        /// the perspective progress; the off time is the shorter fade back.
        /// </summary>
        const float hightighton_on_time = 0.15f;
        const float hightighton_off_time = 0.1125f;

        Color baseColor;
        Color addColor;

        /// <summary>
        /// Runs from 0 to 1, is clamped to that range by Update and scales currentPerspective each
        /// frame.
        /// </summary>
        float perapectiveProgress;
        /// <summary>
        /// Set in HiglightOn to a perspective centred on the button's middle; until the first
        /// highlight it holds the default value.
        /// </summary>
        PerspectiveParams currentPerspective;

        /// <summary>
        /// Last touch that started on this button, kept for subclasses.
        /// </summary>
        protected FingerTouchState fingerTouch;
        bool fingerOver;

        protected MethodButton(Action action)
        {
            this.action = action;

            // Total width is 0.35sh: the square 0.0789sh icon sits at the left edge and the 0.27sh
            // label is pinned right, leaving about 0.0011sh between them.
            Style("width:0.35sh;height:0.0789sh;");

            icon = new TexturedRect()
                .Style("height:0.0789sh;width:0.0789sh;")
                .AppendTo(this) as TexturedRect;

            label = new Label(new ScreenHeight(0.04f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, null)
                .Style("width:0.27sh;top:0.016sh;right:0px;")
                .AppendTo(this) as Label;

            // Prepares the element for perspective before any rotation is set; starting from
            // identity leaves the button undistorted.
            PrepareToPerspective();
            SetPerspectiveRotation(PerspectiveParams.identity);

            OnFingerDown(FingerDown);
        }

        /// <summary>
        /// HiglightOn and HiglightOff fade towards these two colours, and the button is painted
        /// with the base colour at once.
        /// </summary>
        protected void SetMainColor(Color baseColor, Color addColor)
        {
            this.baseColor = baseColor;
            this.addColor = addColor;
            color = baseColor;
        }

        protected void SetIcon(AtlasSprite sprite)
        {
            icon.SetSprite(sprite, SpriteSetMode.textureOnly, 0, 0);
        }

        protected void SetText(string text)
        {
            label.SetText(text);
        }

        protected void SetColorText(Color color)
        {
            label.SetColor(color);
        }

        /// <summary>
        /// Stops the running animation before starting the new fade, so on and off fades do not
        /// overlap when the finger crosses the edge quickly.
        /// </summary>
        protected virtual void HiglightOn()
        {
            StopAnimation(false)
                .Animate(hightighton_on_time, new KeyFrame[] { new LanteTra.UI.Animations.Color(addColor) });

            fingerOver = true;

            // Centre of the button in screen space: for example, position (100,40) and size
            // (200,50) give (200,65).
            Vector2 center = v2Position + v2Size * 0.5f;
            currentPerspective = new PerspectiveParams(center, Vector2.zero, 1f, 0.96f);
        }

        protected virtual void HiglightOff()
        {
            StopAnimation(false)
                .Animate(hightighton_off_time, new KeyFrame[] { new LanteTra.UI.Animations.Color(baseColor) });

            fingerOver = false;
        }

        /// <summary>
        /// Each touch that starts on the button gets its own handlers, and the button reacts only
        /// through them, so pressing alone never triggers the action.
        /// </summary>
        void FingerDown(Element sender, LanteTra.UI.Event e)
        {
            var touch = e.addParams as FingerTouchState;
            fingerTouch = touch;

            touch.onUpdate += f =>
            {
                // The highlight changes only when the finger crosses the edge, so the fade is not
                // restarted every frame while the finger stays inside or outside.
                if (TestPoint(f.position))
                {
                    if (!fingerOver)
                        HiglightOn();
                }
                else if (fingerOver)
                {
                    HiglightOff();
                }
            };

            touch.onEnded += f =>
            {
                // Lifting the finger outside the button does nothing here; the action fires only
                // on a release inside.
                if (TestPoint(f.position))
                {
                    HiglightOff();
                    if (action != null)
                        action();
                }
            };
        }

        public override void Update()
        {
            base.Update();

            // At 60 frames per second a step is about 0.0167/0.15 ≈ 0.11, so the effect reaches
            // full in about 9 frames and falls back in about 7 (0.0167/0.1125 ≈ 0.148).
            if (fingerOver)
            {
                perapectiveProgress += Time.deltaTime / hightighton_on_time;
                if (perapectiveProgress > 1f) perapectiveProgress = 1f;
            }
            else
            {
                perapectiveProgress -= Time.deltaTime / hightighton_off_time;
                if (perapectiveProgress < 0f) perapectiveProgress = 0f;
            }

            SetPerspectiveRotation(currentPerspective * perapectiveProgress);
        }
    }

    public class GooglePlaySeriveButton : MethodButton
    {
        public GooglePlaySeriveButton(Action action) : base(action)
        {
            Color mainColor = new Color(0.056f, 0.454f, 0.239f);
            // The highlight is the base colour mixed 30% towards white; the white button below
            // mixes towards black instead, giving (0.7,0.7,0.7).
            SetMainColor(mainColor, Color.Lerp(mainColor, Color.white, 0.3f));
            SetIcon(Atlas.Get("profileSelect")["method.google"]);
            SetText("GOOGLE PLAY");
        }
    }

    public class GameCenterPlatformButton : MethodButton
    {
        public GameCenterPlatformButton(Action action) : base(action)
        {
            Color mainColor = Color.white;
            SetMainColor(mainColor, Color.Lerp(mainColor, Color.black, 0.3f));
            SetIcon(Atlas.Get("profileSelect")["method.gamecenter"]);
            SetColorText(Color.black);
            SetText("Game Center");
        }
    }

    public class LocalSaveButton : MethodButton
    {
        public LocalSaveButton(Action action) : base(action)
        {
            Color mainColor = new Color(0.07f, 0.29f, 0.478f);
            SetMainColor(mainColor, Color.Lerp(mainColor, Color.white, 0.3f));
            SetIcon(Atlas.Get("profileSelect")["method.local"]);
            SetText(Localization.GetString("profileSelect.method.local"));
        }
    }

    public class XBoxLiveButton : MethodButton
    {
        public XBoxLiveButton(Action action) : base(action)
        {
            Color mainColor = new Color(0.056f, 0.454f, 0.239f);
            SetMainColor(mainColor, Color.Lerp(mainColor, Color.white, 0.3f));
            SetIcon(Atlas.Get("profileSelect")["method.google"]);
            SetText("XBOX LIVE");
        }
    }
}
