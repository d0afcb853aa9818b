/*
 * Shows an animated "paint opened" banner for one paint category on the reward screen and closes
 * it on a tap. The constructor turns the integer into a PaintPartition. Execute locks the
 * paintingOpened atlas, builds the glow, brackets, icon, caption and continue hint, loads the
 * curves and starts Update through an UpdatableObject. Update plays a 1.2-second intro from an
 * accumulated timer, then the state waits in idle for a tap. A 0.4-second fade-out ends in Remove,
 * which frees the atlas and elements and calls Complited.
 */
using System;
using System.Collections.Generic;
using LanteTra.UI;
using LanteTra;
using LanteTra.Tools.Unity;
// using DB.Profile; (no such namespace in this version)
using Facebook.Unity;
// using DB.Quest; (no such namespace in this version)
using DB.Activty;
using UnityEngine;
using LanteTra.Model;
using DB.Cars;

namespace DB.GUI.Rewards
{
    public class PaintOpened : RewardAction
    {
        /// <summary>
        /// Static, so it refers to the atlas from the most recent Execute; Remove unlocks it by the
        /// "paintingOpened" name.
        /// </summary>
        public static Atlas atlas;

        TexturedRect backGlow;

        TexturedRect leftBracket;
        TexturedRect rightBracket;

        TexturedRect map;

        TexturedRect labelBack;

        UpdatableObject upObject;

        /// <summary>
        /// Current phase for Update: initFade during the intro, idle while waiting for a tap,
        /// outFade once dismissed.
        /// </summary>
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

        Element mainHolder;

        Label textLabel;

        Label continueLabel;

        /// <summary>
        /// Category whose localized name is inserted into the caption.
        /// </summary>
        PaintPartition partition;

        /// <summary>
        /// The int is cast to PaintPartition as is; a value that none of the cases in Execute's
        /// switch handles produces the caption "???".
        /// </summary>
        public PaintOpened(int partition)
        {
            this.partition = (PaintPartition)partition;
            Debug.Log("Paint opened!" + this.partition);
        }

        /// <summary>
        /// Elapsed seconds within the current routine, summed from Update's deltas and zeroed when
        /// the fade-out begins.
        /// </summary>
        float routineProgress = 0;
        protected override void Execute(Action onComplited, Element parentElement)
        {
            base.Execute(onComplited, parentElement);
            // Must run before the sprite lookups that follow, which index this atlas by name.
            atlas = Atlas.LockTemporary("texture/gui/atlas/paintingOpened/", "paintingOpened");

            backGlow = new TexturedRect().SetSprite(atlas["backGlow"], SpriteSetMode.textureOnly).
                Style("width:1.0197sh;height:0.5894sh;center:0px;middle:-0.0776sh;").AppendTo(this.parentElement) as TexturedRect;

            leftBracket = new TexturedRect().SetSprite(atlas["bracket"]).
                Style("middle:-0.12sh;z-index:10;").AppendTo(this.parentElement) as TexturedRect;

            // Mirrored copy of the bracket via FlopU; both brackets get their horizontal centre
            // from Update every frame.
            rightBracket = new TexturedRect().SetSprite(atlas["bracket"].FlopU()).
                Style("middle:-0.12sh;z-index:10;").AppendTo(this.parentElement) as TexturedRect;

            // Container for the icon so one scale value in Update resizes it around its centre.
            mainHolder = new LanteTra.UI.Rect().Style("center:0px;middle:-0.1sh;z-index:10;").AppendTo(this.parentElement);

            map = new TexturedRect().SetSprite(atlas["paintIcon"]).
                Style("center:0px;").SetOuter().AppendTo(mainHolder) as TexturedRect;

            labelBack = new TexturedRect().SetSprite(atlas["textBack"].FlopU()).
                Style("width:100%;bottom:0.27sh;z-index:10;").AppendTo(this.parentElement) as TexturedRect;
            
            // Fallback text kept when the partition matches no case below.
            string str = "???";
            // Each case formats race.ending.paintOpened with the localized category name;
            // PaintPartition.pearl, for example, inserts the painting.pearl string.
            switch (partition)
            {
                case PaintPartition.standart: 
                    str = Localization.GetFormatetString("race.ending.paintOpened", Localization.GetString("painting.base")); 
                break;
                case PaintPartition.polish: 
                    str = Localization.GetFormatetString("race.ending.paintOpened", Localization.GetString("painting.gloss"));
                    break;
                case PaintPartition.mate:
                    str = Localization.GetFormatetString("race.ending.paintOpened", Localization.GetString("painting.mat"));
                    break;
                case PaintPartition.matallic:
                    str = Localization.GetFormatetString("race.ending.paintOpened", Localization.GetString("painting.metallic"));
                    break;
                case PaintPartition.pearl:
                    str = Localization.GetFormatetString("race.ending.paintOpened", Localization.GetString("painting.pearl"));
                    break;
                case PaintPartition.chamelion:
                    str = Localization.GetFormatetString("race.ending.paintOpened", Localization.GetString("painting.chamel"));
                    break;
                case PaintPartition.anodized:
                    str = Localization.GetFormatetString("race.ending.paintOpened", Localization.GetString("painting.anodized"));
                    break;
            }
            textLabel = new Label(new ScreenHeight(0.1f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top).
                SetText(str, false).
                SetColorFilling().
                Style("width:100%;height:0.0828sh;top:-0.014sh;color:#6dcff6;").
                AppendTo(labelBack) as Label;
            
            // Hidden until the intro completes; its fade-in marks the moment a tap is accepted.
            continueLabel = new Label(new ScreenHeight(0.05f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top).
                SetText(Localization.GetString("race.ending.tapToContinue"), false).
                Style("width:100%;height:0.06sh;bottom:0.02sh;color:#777;z-index:10;").
                Hide().
                AppendTo(this.parentElement) as Label;

            // From here Update runs every tick until Remove disables the updater.
            upObject = new UpdatableObject(Update);
            upObject.Enable();

            currentRoutine = Routine.initFade;

            // Sampled by Update with intro time scaled to 0..1, controlling alpha, offsets and
            // scale of the elements.
            this.backgroundFade = Common.CurveDeserealize("0:0:14.03215:14.03215;0.167:1:0.03061099:0.03061099;0.75:0:0.0286694:0.0286694");
            this.bracketFade = Common.CurveDeserealize("0:0:2.382092:2.382092;0.5:1:0.5147092:0.5147092");
            this.bracketMove = Common.CurveDeserealize("0:0:1.619823:1.619823;1:1:0.1322295:0.1322295");
            this.holderScale = Common.CurveDeserealize("0:0.65:0.1445784:0.1445784;1:1:0.3660065:0.3660065");
            this.mapFade = Common.CurveDeserealize("0:0:0:0;1:1:0.386245:0.386245");
            this.mapOffset = Common.CurveDeserealize("0.09999999:0.01:0.004187979:0.004187979;0.995:-0.03:-0.003814205:-0.003814205");
            this.branchRotation = Common.CurveDeserealize("-0.001316209:60.06721:48.59604:48.59604;0.5923995:89.52569:1:1");
            this.flagFade = Common.CurveDeserealize("0.25:0:1:1;0.565:1:7.079188:7.079188");
            this.flagRotation = Common.CurveDeserealize("0.25:44.87406:-152.1636:-152.1636;0.55:0:-34.39232:-34.39232");
            this.featherRotation = Common.CurveDeserealize("0.333:-10:166.0991:166.0991;0.666:30:1:1");
            this.featherFade = Common.CurveDeserealize("0.33:0:0.0814249:0.0814249;0.66:1:4.90855:4.90855");
            this.labelBackFade = Common.CurveDeserealize("0.5:0:5:5;0.7:1:5:5");
            this.labelFade = Common.CurveDeserealize("0.8:0:1:4.999999;1:1:4.999999:1");
            this.rewardFade = Common.CurveDeserealize("0.45:0:2.016691:2.016691;0.6:1:17.69769:17.69769");
            this.rewardOffset = Common.CurveDeserealize("0.45:0.09:0.5638691:0.5638691;0.615:0.13:0.02480083:0.02480083");

            // Renders the time-zero frame now so nothing appears at its plain style values before
            // the first tick.
            this.Update(0);

            // Tapping anywhere on the parent dismisses the screen, but only once the intro has
            // finished.
            this.parentElement.onTap += ParentFingerTap;
        }

        /// <summary>
        /// Ignores taps unless idle and removes itself on the first accepted tap, so a second tap
        /// cannot restart the fade-out. The 0.4 s fades here match the threshold Update waits for
        /// before calling Remove.
        /// </summary>
        private void ParentFingerTap(Element pSender, LanteTra.UI.Event pEvent)
        {
            if (currentRoutine == Routine.idle)
            {
                pSender.onTap -= ParentFingerTap;
                currentRoutine = Routine.outFade;
                routineProgress = 0;

                leftBracket.FadeOut(0.4f);
                rightBracket.FadeOut(0.4f);
                this.mainHolder.FadeOutRecursively(0.4f);

                labelBack.FadeOutRecursively(0.4f);

                continueLabel.FadeOut(0.4f);
            }
        }

        /// <summary>
        /// Receives the frame delta from the UpdatableObject; Execute also calls it once with 0.
        /// </summary>
        public void Update(float dT)
        {
            this.routineProgress += dT;
            switch (currentRoutine)
            {
                case Routine.initFade:

                    // Normalised over 1.2 s: 0.3 s accumulated gives 0.25, 1.2 s or more gives 1
                    // after the clamp below.
                    float inFade = this.routineProgress / 1.2f;

                    // Clamping before the curves are sampled means the last intro frame shows
                    // every element at its end value, and from the next tick Update does nothing
                    // until a tap.
                    if (inFade >= 1)
                    {
                        inFade = 1;

                        this.currentRoutine = Routine.idle;
                        this.continueLabel.FadeIn(0.2f);
                    }

                    float bb = backgroundFade.Evaluate(inFade);

                    this.backGlow.color = new Color(1, 1, 1, bb);

                    Color bc = new Color(1, 1, 1, bracketFade.Evaluate(inFade));

                    this.leftBracket.color = bc;
                    this.rightBracket.color = bc;

                    // Curve output times 0.38, negated for the left bracket, so the brackets move
                    // apart symmetrically from the centre.
                    float bbm = bracketMove.Evaluate(inFade) * 0.38f;

                    this.leftBracket.center = new Unit(-bbm);
                    this.rightBracket.center = new Unit(bbm);

                    float hsc = holderScale.Evaluate(inFade);

                    mainHolder.scale = new Vector2(hsc, hsc);
                    bc = new Color(1, 1, 1, mapFade.Evaluate(inFade));

                    this.map.color = bc;
                    this.map.middle = new Unit(mapOffset.Evaluate(inFade));

                    labelBack.color = new Color(1, 1, 1, labelBackFade.Evaluate(inFade));
                    // These RGB values equal the label's #6dcff6 colour (0x6d/255 ≈ 0.427,
                    // 0xcf/255 ≈ 0.811, 0xf6/255 ≈ 0.964), so only the alpha changes.
                    textLabel.color = new Color(0.427f, 0.811f, 0.964f, labelFade.Evaluate(inFade));

                    break;
                case Routine.outFade:
                    // Fires once 0.4 s have passed since the tap, the length of the fades started
                    // there.
                    if (routineProgress >= 0.4f)
                        Remove();
                    break;
            }
        }

        /// <summary>
        /// Stops the updater before anything else so no further Update reaches removed elements. It
        /// then unlocks the atlas, removes the holder, brackets, glow, caption background and
        /// continue hint (children go with their parents), and finally calls Complited.
        /// </summary>
        public void Remove()
        {
            upObject.Disable();

            Atlas.UnlockTemporary("paintingOpened");

            mainHolder.Remove();

            leftBracket.Remove();
            rightBracket.Remove();
            backGlow.Remove();
            labelBack.Remove();
            continueLabel.Remove();

            Complited();
        }

        enum Routine
        {
            idle,
            initFade,
            outFade
        }
    }
}
