/*
 * Shows the reward animation for newly unlocked wheels. Execute creates a glow, two brackets, a
 * wheel icon in a scalable holder, a caption bar and a hidden tap prompt, then registers Update as
 * a per-frame callback. Update tracks elapsed time through three states: an intro driven by
 * keyframe curves, an idle wait, and a timed fade-out. The parent's tap handler moves the idle
 * wait into the fade-out, and Remove tears everything down and signals the RewardAction base.
 * Wheels.UnlockPartition runs as soon as Execute starts the screen.
 */
using System;
using UnityEngine;
using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.Tools.Unity;
using DB.Cars;
using LanteTra;
using DB.GUI.Race.RaceEnded;
using DB.Activty;

namespace DB.GUI.Race.RaceEnded
{
    /// <summary>
    /// Update is meaningful only between Execute, which creates the elements, and Remove, which
    /// detaches them.
    /// </summary>
    public class WheelsOpened : RewardAction
    {
        /// <summary>
        /// The states always advance in this order: initFade for the intro, idle until a tap, then
        /// outFade until removal.
        /// </summary>
        private enum Routine
        {
            idle=0,
            initFade,
            outFade,
        }

        /// <summary>
        /// Because this field is static, it refers to the atlas locked by the most recent Execute.
        /// It is read by sprite name during setup.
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
        /// Every curve is deserialized in Execute and sampled at normalized intro progress p, from
        /// 0 at the start to 1 at the end.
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
        
        private WheelsPartition partition;
        
        /// <summary>
        /// The partition is stored as given and used only for the unlock call at the end of
        /// Execute.
        /// </summary>
        public WheelsOpened(Element parent, WheelsPartition partition)
        {
            parentElement = parent;
            this.partition = partition;
        }

        public override void Execute(Action onComplited)
        {
            base.Execute(onComplited);

            // The lock name "wheelsOpened" must match the name Remove passes to UnlockTemporary.
            atlas = Atlas.LockTemporary("texture/gui/atlas/wheelsOpened/", "wheelsOpened");

            backGlow = new TexturedRect().SetSprite(atlas["backGlow"], SpriteSetMode.textureOnly).Style("width:1.0197sh;height:0.5894sh;center:0px;middle:-0.0776sh;").AppendTo(parentElement) as TexturedRect;
            leftBracket = new TexturedRect().SetSprite(atlas["bracket"]).Style("middle:-0.12sh;z-index:10;").AppendTo(parentElement) as TexturedRect;
            // The right bracket reuses the left sprite flipped along U. The intro moves the two
            // brackets outward symmetrically.
            rightBracket = new TexturedRect().SetSprite(atlas["bracket"].FlopU()).Style("middle:-0.12sh;z-index:10;").AppendTo(parentElement) as TexturedRect;

            mainHolder = new LanteTra.UI.Rect().Style("center:0px;middle:-0.1sh;z-index:10;").AppendTo(parentElement);

            float scaleFactor = LanteTra.UI.GUI.screenHeight;

            // The icon sits inside mainHolder, so it inherits the holder's animated scale on top
            // of its own offset and fade.
            map = new TexturedRect().SetSprite(atlas["wheelIcon"]).Style("center:0px;").SetOuter(true).AppendTo(mainHolder) as TexturedRect;

            float coeffSize = LanteTra.UI.GUI.screenHeight;

            float mapSize = 0.16f * scaleFactor;

            labelBack = new TexturedRect().SetSprite(atlas["textBack"].FlopU()).Style("width:100%;bottom:0.27sh;z-index:10;").AppendTo(parentElement) as TexturedRect;

            // The caption key is the same for every wheel partition. The label is appended to
            // labelBack, which fades out with its children.
            textLabel = new Label(new Unit(0.1f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("race.ending.wheelsOpened")).Style("width:100%;height:0.0828sh;top:-0.014sh;color:#6dcff6;").AppendTo(labelBack) as Label;

            // The prompt starts hidden and fades in only when the intro finishes, marking the
            // point when a tap will be accepted.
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
            
            // This call needs all curves to be built first, since the intro evaluates each of
            // them. Passing 0 draws the starting frame immediately without moving the timer.
            Update(0);
            
            // Subscribing last means a tap can only arrive after every element and curve exists.
            parentElement.onTap += ParentFingerTap;

            Wheels.UnlockPartition(partition);
        }
        
        /// <summary>
        /// The handler acts only in idle, so taps during the intro or the fade-out are dropped. It
        /// detaches itself so repeated taps cannot restart the exit, and it starts 0.4 s fades that
        /// line up with the outFade timer.
        /// </summary>
        private void ParentFingerTap(Element pSender, LanteTra.UI.Event pEvent)
        {
            if( currentRoutine==Routine.idle)
            {
                pSender.onTap -= ParentFingerTap;
                
                currentRoutine=Routine.outFade;
                // The timer still holds the intro time of 1.2 s or more. Resetting it makes the
                // 0.4 s outFade countdown start at the tap rather than ending at once.
                routineProgress=0;
                
                leftBracket.FadeOut(0.4f);

                rightBracket.FadeOut(0.4f);

                mainHolder.FadeOutRecursively(0.4f);

                labelBack.FadeOutRecursively(0.4f);
                
                continueLabel.FadeOut(0.4f);
            }
        }
        
        /// <summary>
        /// This single timer, in seconds, is shared by whichever routine is active.
        /// </summary>
        private float routineProgress=0;
        
        public void Update(float dT)
        {
            routineProgress+=dT;
            
            switch(currentRoutine)
            {
                case Routine.initFade:
                {
                    
                    const float fadeTime=1.2f;
                    
                    // Progress is elapsed time over 1.2 s. At 0.3 s, p is 0.25. Any value of 1 or
                    // more is clamped in the branch below.
                    float p=routineProgress/fadeTime;
                    
                    // Clamping and switching to idle in the same call means the frame drawn next
                    // is the exact end pose. The prompt's fade-in is also triggered only once.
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

                    // The left bracket gets the negative offset and the right the positive one. A
                    // curve value of 1 gives 0.38 screen heights on each side.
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

                    // The RGB equals the styled #6dcff6 (109, 207 and 246 over 255), so the text
                    // keeps its hue while only its alpha is animated.
                    color = new UnityEngine.Color(0.427f, 0.811f, 0.964f, labelFade.Evaluate(p));
                    textLabel.color = color;
                    
                }break;
                case Routine.outFade:
                {
            
                    const float fadeTime=0.4f;
                
                    // The element fades started on tap also last 0.4 s, so removal happens once
                    // they have finished.
                    if(routineProgress>=fadeTime)
                    {
                        Remove();
                    }
                    
                }break;
            }
        }
        
        /// <summary>
        /// Disabling the callback first stops Update from reaching detached elements, and
        /// completion is reported only after teardown. textLabel and map leave with labelBack and
        /// mainHolder, their parents, rather than being removed by name.
        /// </summary>
        public void Remove()
        {
            upObject.Disable();

            Atlas.UnlockTemporary("wheelsOpened");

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
