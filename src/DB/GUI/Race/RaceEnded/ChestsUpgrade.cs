/*
 * Post-race reward step that plays a "chest upgraded" banner: a glow, two mirrored brackets
 * spreading apart, a scaling holder with a chest icon, a caption, and then a tap-to-continue
 * label. Execute builds the elements under parentElement, enables an UpdatableObject that drives
 * Update, and starts a small state machine. initFade animates everything from curves over 1.2
 * units of accumulated time. idle waits for a tap. outFade waits 0.4 and then calls Remove, which
 * tears everything down, unlocks the atlas and calls Complited. The tap handler acts only in idle
 * and unsubscribes itself, so the exit runs once.
 */
using System;
using LanteTra;
using LanteTra.UI;
using LanteTra.YieldRoutine;
using UnityEngine;
using LanteTra.Tools.Unity;
using DB.Activty;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Race.RaceEnded
{
    public class ChestsUpgrade : RewardAction
    {
        public ChestsUpgrade(Element parent, int tier)
        {
            this.parentElement = parent;
            this.tier = tier;
        }

        protected override void Execute(Action onComplited, Element parentElement) {
            base.Execute(onComplited, parentElement);
            // This temporary lock is paired with UnlockTemporary("chestUpgraded") in Remove. The
            // field is static, so every instance shares it.
            atlas = Atlas.LockTemporary("texture/gui/atlas/chestUpgraded/", "chestUpgraded");

            backGlow = new TexturedRect().SetSprite(atlas["backGlow"], SpriteSetMode.textureOnly).Style("width:1.0197sh;height:0.5894sh;center:0px;middle:-0.0776sh;").AppendTo(this.parentElement) as TexturedRect;
            leftBracket = new TexturedRect().SetSprite(atlas["bracket"]).Style("middle:-0.12sh;z-index:10;").AppendTo(this.parentElement) as TexturedRect;
            // The right bracket uses the flipped sprite so the pair mirrors. Update spreads the
            // two apart from the centre.
            rightBracket = new TexturedRect().SetSprite(atlas["bracket"].FlopU()).Style("middle:-0.12sh;z-index:10;").AppendTo(this.parentElement) as TexturedRect;
            
            // The chest icon sits inside mainHolder, so scaling the holder also scales the icon.
            mainHolder = new Rect().Style("center:0px;middle:-0.1sh;z-index:10;").AppendTo(this.parentElement);

            map = new TexturedRect().SetSprite(atlas["chestIcon"]).Style("center:0px;").SetOuter().AppendTo(mainHolder) as TexturedRect;
            labelBack = new TexturedRect().SetSprite(atlas["textBack"].FlopU()).Style("width:100%;bottom:0.27sh;z-index:10;").AppendTo(this.parentElement) as TexturedRect;
            textLabel = new Label(new Unit(0.1f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
                        .SetText(Localization.GetString("race.ending.chestUpgraded")).Style("width:100%;height:0.0828sh;top:-0.014sh;color:#6dcff6;").AppendTo(labelBack) as Label;
            // This label stays hidden until initFade completes.
            continueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
                .SetText(Localization.GetString("race.ending.tapToContinue")).Style("width:100%;height:0.06sh;bottom:0.02sh;color:#777;z-index:10;").Hide().AppendTo(this.parentElement) as Label;

            upObject = new UpdatableObject(Update);
            upObject.Enable();
            // routineProgress starts at its field default of 0 on the first Execute.
            currentRoutine = Routine.initFade;

            backgroundFade = Common.CurveDeserealize("0:0:14.03215:14.03215;0.167:1:0.03061099:0.03061099;0.75:0:0.0286694:0.0286694");
            bracketFade = Common.CurveDeserealize("0:0:2.382092:2.382092;0.5:1:0.5147092:0.5147092");
            bracketMove = Common.CurveDeserealize("0:0:1.619823:1.619823;1:1:0.1322295:0.1322295");
            holderScale = Common.CurveDeserealize("0:0.65:0.1445784:0.1445784;1:1:0.3660065:0.3660065");
            mapFade = Common.CurveDeserealize("0:0:0:0;1:1:0.386245:0.386245");
            mapOffset = Common.CurveDeserealize("0.09722222:0.0598513:0.004187979:0.004187979;1:-0.02996283:-0.003814205:-0.003814205");
            branchRotation = Common.CurveDeserealize("-0.001316209:60.06721:48.59604:48.59604;0.5923995:89.52569:1:1");
            featherRotation = Common.CurveDeserealize("0.333:-10:166.0991:166.0991;0.666:30:1:1");
            flagFade = Common.CurveDeserealize("0.25:0:1:1;0.565:1:7.079188:7.079188");
            flagRotation = Common.CurveDeserealize("0.25:44.87406:-152.1636:-152.1636;0.55:0:-34.39232:-34.39232");
            featherFade = Common.CurveDeserealize("0.33:0:0.0814249:0.0814249;0.66:1:4.90855:4.90855");
            labelBackFade = Common.CurveDeserealize("0.5:0:5:5;0.7:1:5:5");
            labelFade = Common.CurveDeserealize("0.8:0:1:4.999999;1:1:4.999999:1");
            rewardFade = Common.CurveDeserealize("0.45:0:2.016691:2.016691;0.6:1:17.69769:17.69769");
            rewardOffset = Common.CurveDeserealize("0.45:0.09:0.5638691:0.5638691;0.615:0.13:0.02480083:0.02480083");
            // Applying progress 0 at once gives the elements their starting alpha, position and
            // scale before the first frame.
            Update(0);

            this.parentElement.onTap += ParentFingerTap;
        }

        /// <summary>
        /// Taps are ignored until the intro reaches idle. Resetting routineProgress makes the
        /// outFade wait count from the tap, and the 0.4 fades here match that wait.
        /// </summary>
        void ParentFingerTap(Element pSender, LanteTra.UI.Event pEvent)
        {
            if (currentRoutine != Routine.idle)
                return;
            pSender.onTap -= ParentFingerTap;
            currentRoutine = Routine.outFade;
            routineProgress = 0;

            leftBracket.FadeOut(0.4f);
            rightBracket.FadeOut(0.4f);
            mainHolder.FadeOutRecursively(0.4f);
            labelBack.FadeOutRecursively(0.4f);
            continueLabel.FadeOut(0.4f);
        }

        public void Update(float dT) {
            routineProgress += dT;
            switch (currentRoutine) {
                case Routine.initFade:
                    // Progress is normalised to 1.2, so 0.6 gives 0.5. It is clamped to 1 on the
                    // crossing frame so the final pose is exact. In idle no case matches, so
                    // nothing animates while waiting.
                    float progr = routineProgress / 1.2f;
                    if (progr >= 1) {
                        progr = 1;
                        currentRoutine = Routine.idle;
                        continueLabel.FadeIn(0.2f);
                    }

                    float backGlowTransparency = backgroundFade.Evaluate(progr);
                    backGlow.color = new Color(1, 1, 1, backGlowTransparency);

                    Color bracketColor = new Color(1, 1, 1, bracketFade.Evaluate(progr));
                    leftBracket.color = bracketColor;
                    rightBracket.color = bracketColor;

                    // The curve value is scaled by 0.38 sh and mirrored around the centre.
                    float bracketPosition = bracketMove.Evaluate(progr) * 0.38f;
                    leftBracket.center = new Unit(-bracketPosition, SUnit.screenHeight);
                    rightBracket.center = new Unit(bracketPosition, SUnit.screenHeight);

                    float holderScale = this.holderScale.Evaluate(progr);
                    mainHolder.scale = new Vector2(holderScale, holderScale);
                    
                    // The bracketColor variable is reused here for the map's alpha.
                    bracketColor = new Color(1, 1, 1, mapFade.Evaluate(progr));
                    map.color = bracketColor;
                    map.middle = new Unit(mapOffset.Evaluate(progr), SUnit.screenHeight);


                    labelBack.color = new Color(1, 1, 1, labelBackFade.Evaluate(progr));

                    // The RGB equals the style's #6dcff6 (0x6d/255 ≈ 0.427), so only the alpha
                    // animates.
                    textLabel.color = new Color(0.427f, 0.811f, 0.964f, labelFade.Evaluate(progr));

                    break;
                case Routine.outFade:
                    // Once 0.4 has passed since the tap, Remove runs, and the return skips the
                    // rest of the frame.
                    if (routineProgress >= 0.4f) {
                        Remove();
                        return;
                    }
                    break;
            }
        }

        /// <summary>
        /// The updater is disabled first so Update no longer runs on removed elements. Only the
        /// root elements are removed, and map and textLabel go with their parents. backGlow is
        /// removed without a fade.
        /// </summary>
        public void Remove() {
            upObject.Disable();
            Atlas.UnlockTemporary("chestUpgraded");
            mainHolder.Remove();
            leftBracket.Remove();
            rightBracket.Remove();
            backGlow.Remove();
            labelBack.Remove();
            continueLabel.Remove();
            Complited();
        }

        public static Atlas atlas;
        TexturedRect backGlow;
        TexturedRect leftBracket;
        TexturedRect rightBracket;
        TexturedRect map;
        TexturedRect labelBack;
        UpdatableObject upObject;
        Routine currentRoutine;

        AnimationCurve backgroundFade;
        AnimationCurve bracketFade;
        AnimationCurve bracketMove;
        AnimationCurve holderScale;
        AnimationCurve mapFade;
        AnimationCurve mapOffset;
        AnimationCurve branchRotation;
        AnimationCurve featherRotation;
        AnimationCurve featherFade;
        AnimationCurve flagFade;
        AnimationCurve flagRotation;
        AnimationCurve labelBackFade;
        AnimationCurve labelFade;
        AnimationCurve rewardFade;
        AnimationCurve rewardOffset;
        LanteTra.UI.Element mainHolder;
        Label textLabel;
        Label continueLabel;
        int tier;
        /// <summary>
        /// Time accumulated since the current routine began; it is reset only by the tap.
        /// </summary>
        float routineProgress;

        private enum Routine
        {
            idle,
            initFade,
            outFade
        }
    }
}
