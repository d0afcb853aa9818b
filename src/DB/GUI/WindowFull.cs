/*
 * Shows a full-screen modal window that animates itself in and out frame by frame. The constructor
 * covers the screen with a stencil-masked overlay and builds a tilted panel with a tiled
 * container, a header, glows and a border. It also pushes an escape action that closes the window.
 * Update starts in fadeIn and moves routineProgress from 0 to 1. Close switches to fadeOut, which
 * runs the same visuals backwards and schedules Remove once progress reaches 0. escapeEventBinded
 * makes sure this class pops its escape action at most once, whether the window leaves by escape,
 * Close or Remove.
 */
using UnityEngine;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using Color = UnityEngine.Color;
using System;
using Environment = LanteTra.Environment;
using Application = LanteTra.Application;

namespace DB.GUI
{
    public class WindowFull : TileTextureRect
    {
        /// <summary>
        /// fadeIn is the enum's first value and so the field's default, which makes a new window
        /// start animating in on its first Update.
        /// </summary>
        enum Routine { fadeIn, fadeOut, idle }
        private Routine routine;
        /// <summary>
        /// Runs from 0 (hidden) to 1 (fully shown) and drives every animated value in Update.
        /// </summary>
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
        protected TexturedRect header;

        private Element bottomGlow;
        private Element bottomBorder;
        private Element upGlow;

        public WindowFull()
        {
            current = this;

            var atlas = Atlas.Get("shared");

            fadeInTopOffset = Common.CurveDeserealize("0:0.2:-0.004500113:-0.004500113;0.995:0:-0.05759301:-0.05759301");
            fadeInAngle = Common.CurveDeserealize("0:-0.7:-0.004500113:-0.004500113;0.8:0:-0.05759301:-0.05759301");
            fadeInScale = Common.CurveDeserealize("0:0.9:0.2159586:0.2159586;0.8:1:-0.0006584069:-0.0006584069");

            var atlasSprite = atlas["screen.shader"];
            var maskSprite = atlas["screen.shader.mask"];

            // The overlay is a full-screen tiled texture masked by the stencil, projected over the
            // whole screen.
            SetTexture(atlasSprite.texture, atlasSprite.uv, new Vector2(100, 70), Vector2.zero);
            Render_Mask(RMode_Mask.stensil)
                .SetStencilTexture(atlasSprite.texture)
                .SetStencilProjection(new Vector4(0, 0, Screen.width, Screen.height))
                .SetStencilSegments(maskSprite.uv);

            Style("width:100%;height:100%;z-index:50;");

            AppendToRoot();

            window = new TexturedRect()
                .Style("height:0.52sh;width:100%;top:0.4sh;color:#222;")
                .AppendTo(this)
                as TexturedRect;

            // The rotation pivots around the screen centre; angle and scale are set each frame in
            // Update.
            windowRotation = PerspectiveParams.identity;
            windowRotation.pivot = new Vector2(Screen.width / 2, Screen.height / 2);
            windowRotation.zFactor = 0.35f;

            atlasSprite = atlas["window.background"];
            maskSprite = atlas["window.container.fade"];

            // Tile size is derived from screen height, so the pattern scales with resolution.
            container = new TileTextureRect()
                .SetTexture(atlasSprite.texture,
                    atlasSprite.uv,
                    new Vector2(0.75f, 0.0842f) * Screen.height)
                .Style("width:100%;height:100%;pixel-correction:0.096,0,0,0#sh;")
                .AppendTo(window)
                as TileTextureRect;
            // This stencil projection is moved across the screen during the fades to sweep the
            // background in and out.
            container.Render_Mask(RMode_Mask.stensil)
                .SetStencilTexture(atlasSprite.texture)
                .SetStencilProjection(new Vector4(0, 0, Screen.width, Screen.height))
                .SetStencilSegments(maskSprite.uv)
                .SetStencilFade(0, 1);

            header = new TexturedRect()
                .SetSprite(atlas["window.header"], SpriteSetMode.textureAndSize)
                .Style("width:100%;")
                .AppendTo(window)
                as TexturedRect;

            bottomBorder = new TexturedRect()
                .Style("width:100%;height:2px;bottom:0px;z-index:10;color:#fff0;")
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

            // Set before pushing, so Close and Remove know there is an action of this window to
            // pop.
            escapeEventBinded = true;
            Environment.current.PushEscapeAction(() =>
            {
                Helpers.PlayClickSound(SoundActionID.escapeButton);

                // Cleared before Close, so Close does not pop the action again from inside it.
                escapeEventBinded = false;
                Close();
                return true;
            });
        }

        /// <summary>
        /// Child area for content; it fills the window panel.
        /// </summary>
        public TileTextureRect container { get; protected set; }

        public event Action onDesapear;
        public virtual void Close()
        {
            // Repeated calls are ignored once closing has begun, so onDesapear fires only once.
            if (closed) return;

            if (escapeEventBinded)
            {
                Environment.current.PopEscapeAction();
                escapeEventBinded = false;
            }

            closed = true;
            // Progress is forced to 1, so the fade-out always starts from the fully shown state,
            // even if the fade-in was cut short.
            routine = Routine.fadeOut;
            routineProgress = 1;

            if (onDesapear != null)
                onDesapear();
        }

        public override void Remove()
        {
            base.Remove();

            if (escapeEventBinded)
            {
                Environment.current.PopEscapeAction();
                escapeEventBinded = false;
            }
        }

        /// <summary>
        /// Set to the most recently constructed window.
        /// </summary>
        static WindowFull current;

        bool escapeEventBinded;
        bool closed;
        bool inited;
        /// <summary>
        /// Called from the first Update to prepare the panel for perspective before any rotation is
        /// applied; an override that skips the base leaves inited false, so it runs again every
        /// frame.
        /// </summary>
        protected virtual void InitWindow()
        {
            inited = true;
            window.PrepareToPerspective();
        }

        public override void Update()
        {
            base.Update();

            if (!inited)
                InitWindow();

            switch (routine)
            {
                case Routine.fadeIn:
                    // A rate of 2.5 per second makes a full fade-in take 0.4 s.
                    routineProgress += Time.deltaTime * 2.5f;

                    if (routineProgress >= 1)
                    {
                        routineProgress = 1;
                        routine = Routine.idle;
                    }

                    // The panel sits 0.25 screen heights from the top plus the curve's offset.
                    var t = 0.25f +
                                fadeInTopOffset.Evaluate(routineProgress);

                    window.top = new Unit(t, SUnit.screenHeight);
                    // Panel alpha peaks at 0.4, while the header, glows and border reach full
                    // opacity.
                    window.color = new Color(0.13f, 0.13f, 0.13f,
                        routineProgress * 0.4f);
                    var globalColor = new Color(1, 1, 1,
                        routineProgress);
                    header.color = globalColor;
                    bottomGlow.color = globalColor;

                    upGlow.color = globalColor;
                    bottomBorder.color = new Color(0.388f, 0.733f, 0.87f, 
                        routineProgress);

                    windowRotation.angle.x = fadeInAngle.Evaluate(routineProgress);
                    windowRotation.scale = fadeInScale.Evaluate(routineProgress);

                    window.SetPerspectiveRotation(windowRotation);
                    {
                        var hh = container.v2Size.y;
                        var position = container.v2Position;

                        // The stencil area is 2×hh wide and slides from x = -2hh at progress 0 to
                        // x = Screen.width at 1. For example, with a width of 1920 and hh of 100,
                        // progress 0.5 gives 2120 × 0.5 - 200 = 860.
                        position.x = (Screen.width + hh * 2) * routineProgress - hh * 2;

                        container.SetStencilProjection(new Vector4(position.x, position.y, hh * 2, hh));
                    }

                    // The overlay's stencil fade goes from (0.95, 1.1) at progress 0 to (-0.15, 0)
                    // at progress 1.
                    SetStencilFade(0.95f - 1.1f * routineProgress, 1.1f - 1.1f * routineProgress);

                    var v = v2Position;
                    break;
                case Routine.fadeOut:
                    routineProgress -= Time.deltaTime * 2.5f;

                    // At 0 the window queues its own Remove after the current update and returns
                    // without touching the visuals this frame.
                    if (routineProgress <= 0)
                    {
                        routineProgress = 0;
                        routine = Routine.idle;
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
                    header.color = globalColor1;
                    bottomGlow.color = globalColor1;

                    upGlow.color = globalColor1;
                    bottomBorder.color = new Color(0.388f, 0.733f, 0.87f, 
                        routineProgress);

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
