/*
 * Shows a smaller modal window with the same overlay, tilt and sweep animation as the full window,
 * plus a frozen still of the game view behind it. The constructor builds the overlay, panel,
 * container, top and bottom borders and glows. It also pushes an escape action that closes the
 * window only after BindEscapeClosing has been called. On the first fadeIn frame, InitWindow
 * captures the camera image, stops camera rendering and shows the capture inside the window;
 * Remove restarts rendering. Derived windows can hold the entrance with SuspendApearing, release
 * it with ContinueApearing, and resize the panel with SetWindowHeight.
 */
using System;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;
using Color = UnityEngine.Color;
using Environment = LanteTra.Environment;
using Application = LanteTra.Application;

namespace DB.GUI
{
    public class WindowSimple : TileTextureRect
    {
        /// <summary>
        /// suspended has no case in Update, so a suspended window neither animates nor initialises.
        /// </summary>
        enum Routine { fadeIn, fadeOut, idle, suspended }
        private Routine routine;
        private float routineProgress;

        private TexturedRect window;

        /// <summary>
        /// Curves evaluated at routineProgress, giving the panel's top offset, tilt angle and
        /// scale.
        /// </summary>
        private AnimationCurve fadeInTopOffset;
        private AnimationCurve fadeInAngle;
        private AnimationCurve fadeInScale;

        private PerspectiveParams windowRotation;
        protected TileTextureRect container;

        private Element bottomGlow;
        private Element bottomBorder;
        private Element upGlow;
        private Element upBorder;

        public WindowSimple()
        {
            current = this;

            var atlas = Atlas.Get("shared");

            fadeInTopOffset = Common.CurveDeserealize("0:0.2:-0.004500113:-0.004500113;0.995:0:-0.05759301:-0.05759301");
            fadeInAngle = Common.CurveDeserealize("0:-0.7:-0.004500113:-0.004500113;0.8:0:-0.05759301:-0.05759301");
            fadeInScale = Common.CurveDeserealize("0:0.9:0.2159586:0.2159586;0.8:1:-0.0006584069:-0.0006584069");

            var atlasSprite = atlas["screen.shader"];
            var maskSprite = atlas["screen.shader.mask"];

            SetTexture(atlasSprite.texture, atlasSprite.uv, new Vector2(100, 70), Vector2.zero);
            Render_Mask(RMode_Mask.stensil)
                .SetStencilTexture(atlasSprite.texture)
                .SetStencilProjection(new Vector4(0, 0, Screen.width, Screen.height))
                .SetStencilSegments(maskSprite.uv);

            // z-index 75 is above the 50 used by WindowFull's overlay.
            Style("width:100%;height:100%;z-index:75;");

            AppendToRoot();

            window = new TexturedRect()
                .Style("height:0.4605sh;width:100%;top:0.4sh;color:#222;")
                .AppendTo(this)
                as TexturedRect;

            windowRotation = PerspectiveParams.identity;
            windowRotation.pivot = new Vector2(Screen.width / 2, Screen.height / 2);
            windowRotation.zFactor = 0.35f;

            atlasSprite = atlas["window.background"];
            maskSprite = atlas["window.container.fade"];

            container = new TileTextureRect()
                .SetTexture(atlasSprite.texture,
                    atlasSprite.uv,
                    new Vector2(0.75f, 0.0842f) * Screen.height)
                .Style("width:100%;height:100%;")
                .AppendTo(window)
                as TileTextureRect;
            container.Render_Mask(RMode_Mask.stensil)
                .SetStencilTexture(atlasSprite.texture)
                .SetStencilProjection(new Vector4(0, 0, Screen.width, Screen.height))
                .SetStencilSegments(maskSprite.uv)
                .SetStencilFade(0, 1);

            // Both borders start fully transparent and take on the accent colour as progress
            // rises.
            upBorder = new TexturedRect()
                .Style("width:100%;height:2px;top:0px;z-index:10;color:#fff0;")
                .AppendTo(window);

            bottomBorder = new TexturedRect()
                .Style("width:100%;height:2px;bottom:0px;z-index:20;color:#fff0;")
                .AppendTo(window);

            bottomGlow = new TexturedRect()
                .SetSprite(atlas["window.glow.down"],
                    SpriteSetMode.textureAndSize)
                .Style("width:100%;height:0.1sh;top:100%;")
                .SetOuter(true)
                .AppendTo(window)
                as TexturedRect;

            upGlow = new TexturedRect()
                .SetSprite(atlas["window.glow.up"],
                    SpriteSetMode.textureAndSize)
                .Style("width:100%;height:0.1sh;bottom:100%;")
                .SetOuter(true)
                .AppendTo(window)
                as TexturedRect;

            escapeEventBinded = true;
            // Returns false until escape closing is allowed, leaving the window open.
            Environment.current.PushEscapeAction(() =>
            {
                if (allowExcapeClose)
                {
                    // Cleared before Close, so Close does not pop this action again.
                    escapeEventBinded = false;
                    Close();
                    return true;
                }

                return false;
            });
        }

        public event Action onDesapear;

        protected void SetWindowHeight(Unit windowHeight)
        {
            // Replaces the 0.4605 screen heights set in the constructor.
            window.height = windowHeight;
        }

        /// <summary>
        /// Lets the escape action pushed in the constructor close the window, so Close and Remove
        /// pop it as usual.
        /// </summary>
        protected void BindEscapeClosing()
        {
            allowExcapeClose = true;
        }

        protected void SuspendApearing()
        {
            // Freezes the routine and hides the overlay, so nothing animates and no screen is
            // captured until ContinueApearing.
            routine = Routine.suspended;
            Hide();
        }

        protected void ContinueApearing()
        {
            // Resumes from the current progress, which is still 0 if no fade-in frame ran before
            // the suspension.
            routine = Routine.fadeIn;
            Show();
        }

        public virtual void Close()
        {
            // Each call restarts the fade from 1 and raises onDesapear again.
            routine = Routine.fadeOut;
            routineProgress = 1;

            if (escapeEventBinded)
            {
                Environment.current.PopEscapeAction();
                escapeEventBinded = false;
            }

            if (onDesapear != null)
                onDesapear();
        }

        Element freezeBack;
        private void InitWindow()
        {
            // Guarded so the capture happens only once.
            if(inited) return;
            window.PrepareToPerspective();
            inited = true;

            var gameCamera = Environment.current.GetCamera();
            if (gameCamera != null)
            {
                // Captures the camera image and stops its rendering, so the scene behind the
                // window stays as a still image.
                var capture = gameCamera.CaptureScreenAndStopRendering(0);

                // The still fills the screen at z-index -75 within this element, with an alpha
                // smooth-step correction.
                freezeBack = new TexturedRect()
                    .SetTexture(capture)
                    .Style("width:100%;height:100%;pixel-correction:1;z-index:-75;")
                    .Render_Correction(RMode_Correction.alphaSmoothStep)
                    .SetAlphaSmoothStep(-1, -1)
                    .AppendTo(this);
            }
        }

        public override void Remove()
        {
            // Only a window that captured the screen resumes camera rendering, matching each
            // freeze with one restart.
            if (freezeBack != null)
            {
                var cam = Environment.current.GetCamera();
                cam.ContinueRendering();
                freezeBack.Remove();
            }

            if (escapeEventBinded)
            {
                Environment.current.PopEscapeAction();
                escapeEventBinded = false;
            }

            // base.Remove runs last, after the camera and the escape action have been restored.
            base.Remove();
        }

        static WindowSimple current;

        protected bool escapeEventBinded;
        protected bool allowExcapeClose;
        private bool inited;
        public override void Update()
        {
            base.Update();

            switch (routine)
            {
                case Routine.fadeIn:
                    // Initialisation happens on the first fadeIn frame rather than in the
                    // constructor, so a suspended window captures the screen only once it resumes.
                    if(!inited)
                        InitWindow();

                    // A rate of 1.5 per second makes a full fade-in take about 0.67 s.
                    routineProgress += Time.deltaTime * 1.5f;

                    if (routineProgress >= 1)
                    {
                        routineProgress = 1;
                        routine = Routine.idle;
                    }

                    var t = 0.25f + fadeInTopOffset.Evaluate(routineProgress);

                    window.top = new Unit(t, SUnit.screenHeight);
                    // Panel alpha tops out at 0.4, while the glows reach full opacity.
                    window.color = new Color(0.13f, 0.13f, 0.13f,
                        routineProgress * 0.4f);
                    var globalColor = new Color(1, 1, 1, routineProgress);
                    bottomGlow.color = globalColor;
                    upGlow.color = globalColor;

                    // Both borders share the accent colour, with alpha following progress.
                    globalColor = new Color(0.388f, 0.733f, 0.87f, 
                        routineProgress);
                    upBorder.color = globalColor;
                    bottomBorder.color = globalColor;

                    windowRotation.angle.x = fadeInAngle.Evaluate(routineProgress);
                    windowRotation.scale = fadeInScale.Evaluate(routineProgress);

                    window.SetPerspectiveRotation(windowRotation);
                    {
                        var hh = container.v2Size.y;
                        var position = container.v2Position;

                        // The stencil area is 2×hh wide and slides from -2hh to Screen.width. For
                        // example, with a width of 1280, hh of 80 and progress 0.25, x = 1440 ×
                        // 0.25 - 160 = 200.
                        position.x = (Screen.width + hh * 2) * routineProgress - hh * 2;

                        container.SetStencilProjection(new Vector4(position.x, position.y, hh * 2, hh));
                    }

                    // The overlay's stencil fade goes from (0.95, 1.1) at progress 0 to (-0.15, 0)
                    // at progress 1.
                    SetStencilFade(0.95f - 1.1f * routineProgress, 1.1f - 1.1f * routineProgress);

                    var v = v2Position;
                    break;
                case Routine.fadeOut:
                    routineProgress -= Time.deltaTime * 1.5f;

                    if (routineProgress <= 0)
                    {
                        routineProgress = 0;
                        routine = Routine.idle;
                        // The queued Remove restores the camera and pops the escape action if it
                        // is still bound.
                        Application.ExecuteAfterUpdate(Remove);
                        return;
                    }

                    // Mirrors the fade-in block with progress falling, so the window retraces its
                    // entrance.
                    var t1 = 0.25f +
                            fadeInTopOffset.Evaluate(routineProgress);

                    window.top = new Unit(t1, SUnit.screenHeight);
                    window.color = new Color(0.13f, 0.13f, 0.13f,
                        routineProgress * 0.4f);
                    var globalColor1 = new Color(1, 1, 1,
                        routineProgress);
                    bottomGlow.color = globalColor1;
                    upGlow.color = globalColor1;

                    globalColor1 = new Color(0.388f, 0.733f, 0.87f, 
                        routineProgress);
                    upBorder.color = globalColor1;
                    bottomBorder.color = globalColor1;

                    windowRotation.angle.x = fadeInAngle.Evaluate(routineProgress);
                    windowRotation.scale = fadeInScale.Evaluate(routineProgress);

                    window.SetPerspectiveRotation(windowRotation);
                    {
                        var hh = container.v2Size.y;
                        var position = container.v2Position;

                        position.x = (Screen.width + hh * 2) * routineProgress - hh * 2;

                        container.SetStencilProjection(new Vector4(position.x, position.y, hh * 2, hh));
                    }

                    SetStencilFade(0.95f - 1.1f * routineProgress, 1.1f - 1.1f * routineProgress);

                    var v1 = v2Position;
                    break;
            }
        }
    }
}
