/*
 * Plays the reward screen shown when a paint partition unlocks. Execute builds a glow, two
 * brackets, an icon inside a scalable holder, a caption strip and a hidden continue prompt under
 * the parent element, then hands control to a per-frame callback. Update moves through a small
 * state machine: an intro animation, then idle, where a tap on the parent starts a fade-out that
 * ends in Remove. Remove stops the callback, releases the temporary atlas, detaches the elements
 * and reports completion to the RewardAction base. The partition is unlocked as soon as Execute
 * runs, not when the player taps.
 */
using System;
using UnityEngine;
using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.Tools.Unity;
using DB.Cars;
using LanteTra;
using DB.Activty;

namespace DB.GUI.Race.RaceEnded
{
    /// <summary>
    /// Execute creates every element that Update animates, and Remove detaches them.
    /// </summary>
    public class PaintOpened : RewardAction
    {
        /// <summary>
        /// Update's states run in a fixed order. initFade plays the intro, idle waits for a tap,
        /// and outFade waits out the fade-out before removal.
        /// </summary>
        private enum Routine
        {
            idle=0,
            initFade,
            outFade,
        }

        /// <summary>
        /// This field is static, so it holds whichever atlas the latest Execute locked. Sprites are
        /// read from it by name while the elements are created.
        /// </summary>
        public static Atlas atlas = null;
        
        private TexturedRect backGlow = null;
        private TexturedRect leftBracket = null;
        private TexturedRect rightBracket = null;
        private TexturedRect map = null;
        private TexturedRect labelBack = null;
        
        private UpdatableObject upObject = null;
        private Routine currentRoutine = Routine.idle;
        
        /// <summary>
        /// Each curve is built in Execute from a keyframe string and evaluated at the intro's
        /// normalized progress p, which runs from 0 to 1.
        /// </summary>
        private AnimationCurve backgroundFade = null;
        
        private AnimationCurve bracketFade = null;
        private AnimationCurve bracketMove = null;
        
        private AnimationCurve holderScale = null;
        
        private AnimationCurve mapFade = null;
        private AnimationCurve mapOffset = null;
        
        private AnimationCurve branchRotation = null;
        
        private AnimationCurve featherRotation = null;
        private AnimationCurve featherFade = null;
        
        private AnimationCurve flagFade = null;
        private AnimationCurve flagRotation = null;
        
        private AnimationCurve labelBackFade = null;
        
        private AnimationCurve labelFade = null;
        
        private AnimationCurve rewardFade = null;
        private AnimationCurve rewardOffset = null;
        
        private Element mainHolder;
        private Label textLabel;
        private Label continueLabel;
        
        private Element parentElement;
        
        private PaintPartition partition;
        
        /// <summary>
        /// The int is cast straight to PaintPartition. Its numeric value also becomes the suffix of
        /// the caption's localization key.
        /// </summary>
        public PaintOpened(Element parent, int partition)
        {
            parentElement = parent;
            this.partition = (PaintPartition)partition;
        }

        public override void Execute(Action onComplited)
        {
            base.Execute(onComplited);

            // The atlas is locked under the name "paintingOpened", and Remove unlocks it by that
            // same name.
            atlas = Atlas.LockTemporary("texture/gui/atlas/paintingOpened/", "paintingOpened");

            backGlow = new TexturedRect().SetSprite(atlas["backGlow"], SpriteSetMode.textureOnly).Style("width:1.0197sh;height:0.5894sh;center:0px;middle:-0.0776sh;").AppendTo(parentElement) as TexturedRect;
            leftBracket = new TexturedRect().SetSprite(atlas["bracket"]).Style("middle:-0.12sh;z-index:10;").AppendTo(parentElement) as TexturedRect;
            // Both brackets use one sprite, with the right one flipped along U. Update sets their
            // horizontal centres every intro frame.
            rightBracket = new TexturedRect().SetSprite(atlas["bracket"].FlopU()).Style("middle:-0.12sh;z-index:10;").AppendTo(parentElement) as TexturedRect;

            mainHolder = new LanteTra.UI.Rect().Style("center:0px;middle:-0.1sh;z-index:10;").AppendTo(parentElement);

            float scaleFactor = LanteTra.UI.GUI.screenHeight;

            // The icon is appended to mainHolder, so it scales with it. Update animates the icon's
            // own vertical offset and alpha.
            map = new TexturedRect().SetSprite(atlas["paintIcon"]).Style("center:0px;").SetOuter(true).AppendTo(mainHolder) as TexturedRect;

            float coeffSize = LanteTra.UI.GUI.screenHeight;

            float mapSize = 0.16f * scaleFactor;

            labelBack = new TexturedRect().SetSprite(atlas["textBack"].FlopU()).Style("width:100%;bottom:0.27sh;z-index:10;").AppendTo(parentElement) as TexturedRect;

            // The key is built from the partition number, so partition 2 reads
            // "race.ending.paintOpened.2". The label is a child of labelBack, which fades out
            // recursively with it.
            textLabel = new Label(new Unit(0.1f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("race.ending.paintOpened." + (int)partition)).Style("width:100%;height:0.0828sh;top:-0.014sh;color:#6dcff6;").AppendTo(labelBack) as Label;

            // The prompt stays hidden until the intro reaches idle, which is when taps start being
            // accepted.
            continueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("race.ending.tapToContinue")).Style("width:100%;height:0.06sh;bottom:0.02sh;color:#777;z-index:10;").Hide().AppendTo(parentElement) as Label;
            
            upObject = new UpdatableObject(Update);
            upObject.Enable();
            
            currentRoutine=Routine.initFade;
            
            backgroundFade = Common.CurveDeserealize("0:0:14.03215:14.03215;0.167:1:0.03061099:0.03061099;0.75:0:0.0286694:0.0286694");
        
            bracketFade = Common.CurveDeserealize("0:0:2.382092:2.382092;0.5:1:0.5147092:0.5147092");
            bracketMove = Common.CurveDeserealize("0:0:1.619823:1.619823;1:1:0.1322295:0.1322295");
            
            holderScale = Common.CurveDeserealize("0:0.65:0.1445784:0.1445784;1:1:0.3660065:0.3660065");
            
            mapFade = Common.CurveDeserealize("0:0:0:0;1:1:0.386245:0.386245");
            mapOffset = Common.CurveDeserealize("0.09999999:0.01:0.004187979:0.004187979;0.995:-0.03:-0.003814205:-0.003814205");
            
            branchRotation = Common.CurveDeserealize("-0.001316209:60.06721:48.59604:48.59604;0.5923995:89.52569:1:1");
            
            flagFade = Common.CurveDeserealize("0.25:0:1:1;0.565:1:7.079188:7.079188");
            flagRotation = Common.CurveDeserealize("0.25:44.87406:-152.1636:-152.1636;0.55:0:-34.39232:-34.39232");
            
            featherRotation = Common.CurveDeserealize("0.333:-10:166.0991:166.0991;0.666:30:1:1");
            featherFade = Common.CurveDeserealize("0.33:0:0.0814249:0.0814249;0.66:1:4.90855:4.90855");
        
            labelBackFade = Common.CurveDeserealize("0.5:0:5:5;0.7:1:5:5");
            
            labelFade = Common.CurveDeserealize("0.8:0:1:4.999999;1:1:4.999999:1");
            
            rewardFade = Common.CurveDeserealize("0.45:0:2.016691:2.016691;0.6:1:17.69769:17.69769");
            rewardOffset = Common.CurveDeserealize("0.45:0.09:0.5638691:0.5638691;0.615:0.13:0.02480083:0.02480083");
            
            // This call must come after every curve exists, because initFade evaluates them all.
            // It applies the p = 0 frame at once, so the elements never show their plain styled
            // state.
            Update(0);
            
            // The handler is attached only after everything is built.
            parentElement.onTap += ParentFingerTap;

            Paint.UnlockPartition(partition);
        }
        
        /// <summary>
        /// Taps during initFade or outFade are ignored. The first tap in idle unsubscribes the
        /// handler, so later taps do nothing, and starts 0.4 s fades that match the outFade timer.
        /// </summary>
        private void ParentFingerTap(Element pSender, LanteTra.UI.Event pEvent)
        {
            if( currentRoutine==Routine.idle)
            {
                pSender.onTap -= ParentFingerTap;
                
                currentRoutine=Routine.outFade;
                // Without this reset, the timer would still hold intro time above 0.4 s, and
                // outFade would remove the screen on its next tick.
                routineProgress=0;
                
                leftBracket.FadeOut(0.4f);

                rightBracket.FadeOut(0.4f);

                mainHolder.FadeOutRecursively(0.4f);

                labelBack.FadeOutRecursively(0.4f);
                
                continueLabel.FadeOut(0.4f);
            }
        }
        
        private float routineProgress=0;
        
        /// <summary>
        /// Execute passes 0 here to draw a frame without advancing time.
        /// </summary>
        public void Update(float dT)
        {
            routineProgress+=dT;
            
            switch(currentRoutine)
            {
                case Routine.initFade:
                {
                    
                    const float fadeTime=1.2f;
                    
                    // Progress is normalized over 1.2 s. For example, 0.6 s gives p = 0.5, and 1.5
                    // s is clamped to 1 below.
                    float p=routineProgress/fadeTime;
                    
                    // The final frame is drawn at exactly p = 1 in the same call that switches to
                    // idle. This leaves every element at its curve's end value and fades in the
                    // prompt just once.
                    if(p>=1)
                    {
                        p=1;
                        currentRoutine=Routine.idle;
                        continueLabel.FadeIn(0.2f);
                    }
                    
                    float alpha = backgroundFade.Evaluate(p);
                    backGlow.color = new Color(1f, 1f, 1f, alpha);

                    Color color = new Color(1f, 1f, 1f, bracketFade.Evaluate(p));
                    leftBracket.color = color;
                    rightBracket.color = color;

                    // The brackets mirror each other around the centre. If bracketMove returns
                    // 0.5, the offset is 0.19 screen heights, so the left bracket sits at -0.19
                    // and the right at +0.19.
                    float bracketOffset = bracketMove.Evaluate(p) * 0.38f;
                    leftBracket.center = new Unit(-bracketOffset, SUnit.screenHeight);
                    rightBracket.center = new Unit(bracketOffset, SUnit.screenHeight);

                    float scaleFactor = holderScale.Evaluate(p);

                    mainHolder.scale = new Vector2(scaleFactor, scaleFactor);
                
                    color = new Color(1f, 1f, 1f, mapFade.Evaluate(p));
                    map.color = color;

                    float mapOffsetV = mapOffset.Evaluate(p);

                    map.middle = new Unit(mapOffsetV, SUnit.screenHeight);
            
                    color = new UnityEngine.Color(1f, 1f, 1f, labelBackFade.Evaluate(p));
                    labelBack.color = color;

                    // These RGB values match the style colour #6dcff6 (109, 207 and 246 over 255),
                    // so only the alpha animates.
                    color = new UnityEngine.Color(0.427f, 0.811f, 0.964f, labelFade.Evaluate(p));
                    textLabel.color = color;
                    
                }break;
                case Routine.outFade:
                {
            
                    const float fadeTime=0.4f;
                
                    // Removal waits until the time since the tap reaches the same 0.4 s used by
                    // the fades.
                    if(routineProgress>=fadeTime)
                    {
                        Remove();
                    }
                    
                }break;
            }
        }
        
        /// <summary>
        /// Updates are disabled first, so Update never touches detached elements. Complited comes
        /// last, so the base hears only after teardown. textLabel and map are not removed here by
        /// name, because they hang under labelBack and mainHolder.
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
    }
}
