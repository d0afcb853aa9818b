/*
 * Shows a level-up celebration over a parent element, animates it over a fixed intro, grants
 * rewards for the new level when the intro ends, and fades out on tap. Execute builds every sprite
 * and label, picks a reward list from PlayerState.level, and registers Update as a per-frame
 * callback. It also subscribes to taps on the parent. Update samples animation curves at a
 * normalized intro time, then switches to idle, grants each slot's reward and shows the continue
 * hint. A tap while idle starts a 0.4 second fade-out, after which Remove releases the atlas and
 * icon bundle and calls the inherited Complited. The reward slots are Rect subclasses that each
 * supply their own icon and grant logic.
 */
using System;
using LanteTra;
using LanteTra.Math;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.UI.Animations;
using LanteTra.UI.Animations.Label;
using DB.Activty;
using DB.Progress;
using DB.Boosters;
using UnityEngine;
using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;
using Color = UnityEngine.Color;

namespace DB.GUI.Race.RaceEnded
{
    public class LevelUp : RewardAction
    {
        /// <summary>
        /// Set to the temporarily locked "levelUp" atlas on each Execute; Remove unlocks it by that
        /// key.
        /// </summary>
        public static Atlas atlas;

        private TexturedRect backGlow;
        private TexturedRect leftBracket;
        private TexturedRect rightBracket;
        private TexturedRect cup;
        private TexturedRect leftBranch;
        private TexturedRect rightBranch;
        private TexturedRect labelBack;
        private TexturedRect leftFlag;
        private TexturedRect rightFlag;
        private TexturedRect[] feathers;

        /// <summary>
        /// The instance created most recently, used by the constructor to tear down an earlier
        /// screen that is still shown.
        /// </summary>
        private static LevelUp current;
        /// <summary>
        /// Stays null until Execute runs, which is how the constructor tells a shown screen from
        /// one that was only constructed.
        /// </summary>
        private UpdatableObject upObject;
        private Routine currentRoutine;

        private AnimationCurve backgroundFade;
        private AnimationCurve bracketFade;
        private AnimationCurve bracketMove;
        private AnimationCurve holderScale;
        private AnimationCurve cupFade;
        private AnimationCurve branchRotation;
        private AnimationCurve featherRotation;
        private AnimationCurve featherFade;
        private AnimationCurve flagFade;
        private AnimationCurve flagRotation;
        private AnimationCurve labelBackFade;
        private AnimationCurve labelFade;
        private AnimationCurve rewardFade;
        private AnimationCurve rewardOffset;

        private Element mainHolder;
        private Label levelLabel;
        private Label textLabel;

        private Label continueLabel;

        private LevelRewardSlot[] revards;

        /// <summary>
        /// initFade plays the intro timeline, idle waits for a tap, and outFade waits for the
        /// fade-out to finish before removal.
        /// </summary>
        private enum Routine
        {
            idle, initFade, outFade
        }

        private Element parentElement;

        /// <summary>
        /// Seconds spent in the current routine. It is reset when outFade starts, but not on
        /// entering idle, because idle never reads it.
        /// </summary>
        private float routineProgress;

        public LevelUp(Element parent)
        {
            // Only one level-up screen exists at a time; opening a new one tears down the previous
            // one if it has been shown, which also completes its action.
            if (current != null && current.upObject != null)
            {
                current.Remove();
            }
            // Replaced even when the previous instance was never executed; that instance is then
            // dropped without Remove.
            current = this;
            parentElement = parent;
        }

        public override void Execute(Action onComplited)
        {
            base.Execute(onComplited);

            // Loads the small-icon bundle under the alias "icon_small". Resource and booster slots
            // fetch it asynchronously, and Remove unloads it.
            BundleManager.LoadBundle("textures/gui/bmp_icons_small", "icon_small");

            atlas = Atlas.LockTemporary("texture/gui/atlas/levelUp/", "levelUp");

            backGlow = new TexturedRect().SetSprite(atlas["backGlow"], SpriteSetMode.textureOnly).Style("width:1.0197sh;height:0.5894sh;center:0px;middle:-0.0776sh;").AppendTo(parentElement) as TexturedRect;

            leftBracket = new TexturedRect().SetSprite(atlas["bracket"], SpriteSetMode.textureAndSize).Style("middle:-0.12sh;z-index:10;").AppendTo(parentElement) as TexturedRect;
            rightBracket = new TexturedRect().SetSprite(atlas["bracket"].FlopU(), SpriteSetMode.textureAndSize).Style("middle:-0.12sh;z-index:10;").AppendTo(parentElement) as TexturedRect;

            // Groups the cup, branches, flags, feathers and level number so that holderScale
            // scales them together and one FadeOutRecursively call fades them all.
            mainHolder = new Rect().Style("center:0px;middle:-0.1sh;z-index:10;").AppendTo(parentElement);

            cup = new TexturedRect().SetSprite(atlas["cup"], SpriteSetMode.textureAndSize).Style("middle:0px;center:0px;z-index:10;").SetOuter().AppendTo(mainHolder) as TexturedRect;

            float screenHeight = LanteTra.UI.GUI.screenHeight;

            // Pivots are given as fractions of screen height and converted to pixels, so each
            // rotation centre keeps its place on the sprite at any resolution.
            leftBranch = new TexturedRect().SetSprite(atlas["branch"].FlopU(), SpriteSetMode.textureAndSize).SetPivot(new Vector2(0.371f * screenHeight, 0)).
                Style("left:-0.02sh;top:0.15sh;").SetOuter().AppendTo(mainHolder) as TexturedRect;
            rightBranch = new TexturedRect().SetSprite(atlas["branch"], SpriteSetMode.textureAndSize).SetPivot(new Vector2(0.0263f * screenHeight, 0)).
                Style("left:0.02sh;top:0.15sh;").SetOuter().AppendTo(mainHolder) as TexturedRect;

            leftFlag = new TexturedRect().SetSprite(atlas["flag"].FlopU(), SpriteSetMode.textureAndSize).SetPivot(new Vector2(0.2236f * screenHeight, 0)).
                Style("left:-0.015sh;top:-0.12sh;z-index:2;").SetOuter().AppendTo(mainHolder) as TexturedRect;
            rightFlag = new TexturedRect().SetSprite(atlas["flag"], SpriteSetMode.textureAndSize).
                Style("left:0.015sh;top:-0.12sh;z-index:2;").SetOuter().AppendTo(mainHolder) as TexturedRect;

            // Ten feathers make five rails, and each rail has a left and a right feather.
            feathers = new TexturedRect[10];

            for (int i = 0; i < feathers.Length; i++)
            {
                // Even indexes are left and odd indexes are right. For example, i = 7 is the right
                // feather of rail 3, with top 0.06 − 0.1 = −0.04sh, left 0.029sh and z-index 6.
                bool isLeft = (i % 2) == 0;
                int railIndex = i / 2;
                TexturedRect feather = new TexturedRect().
                    SetSprite(isLeft ? atlas["feather"].FlopU() : atlas["feather"], SpriteSetMode.textureAndSize).
                    SetOuter().AppendTo(mainHolder) as TexturedRect;
                feather.top = new Unit(railIndex * 0.02f - 0.1f, SUnit.screenHeight);
                feather.zIndex = 3 + railIndex;
                if (isLeft)
                {
                    feather.left = new Unit(-0.02f - (railIndex * 0.003f), SUnit.screenHeight);
                    feather.SetPivot(new Vector2(0.2039f * screenHeight, 0));
                }
                else
                {
                    feather.left = new Unit(0.02f + (railIndex * 0.003f), SUnit.screenHeight);

                }

                // The scale is 1 minus 0.3 times HermiteCubicSimple(0, 0.6, t), where t =
                // railIndex/4 runs 0, 0.25, 0.5, 0.75, 1 across the rails.
                float scale = 1f - Interpolation.HermiteCubicSimple(0, 0.6f, railIndex / 4.0f) * 0.3f;
                feather.scale = new Vector2(scale, scale);

                feathers[i] = feather;
            }

            // The style makes the number transparent. The chained animations wait 1 second, then
            // run an Overglow step whose callback sets the colour to opaque white, then a shorter
            // second Overglow.
            levelLabel = new Label(new Unit(0.12f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(PlayerState.level.ToString()).
                SetColorFilling(new Color(0.32941176470588235294117647058824f, 0.23137254901960784313725490196078f, 0.14509803921568627450980392156863f),
                new Color(0.18823529411764705882352941176471f, 0.10980392156862745098039215686275f, 0.023529411764705882352941176470588f), FontColorFilling.verticalGradient).
                Style("width:0.15sh;height:0.1sh;z-index:12;center:0px;middle:-0.06sh;color:#ffffff00;").SetOuter().AppendTo(mainHolder) as Label;
            levelLabel.
                Animate(1, new Delay()).
                Animate(0.3f, () => { levelLabel.color = Color.white; }, new Overglow(Color.black, 0.25f, 0.5f, Color.white, 0.25f, 0.5f)).
                Animate(0.15f, new Overglow(Color.white, 0.25f, 0.5f, Color.white, 0.9f, 0.2f));

            // The banner is given a colour each frame by labelBackFade; its child textLabel
            // follows labelFade.
            labelBack = new TexturedRect().SetSprite(atlas["textBack"].FlopU(), SpriteSetMode.textureAndSize).Style("width:100%;bottom:0.27sh;z-index:10;").AppendTo(parentElement) as TexturedRect;
            textLabel = new Label(new Unit(0.1f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("race.ending.levelUp")).Style("width:100%;height:0.0828sh;top:-0.014sh;color:#6dcff6;").AppendTo(labelBack) as Label;

            // Hidden until the intro completes, so the tap hint only appears once taps are
            // accepted.
            continueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("race.ending.tapToContinue")).Style("width:100%;height:0.06sh;bottom:0.02sh;color:#777;z-index:10;").Hide().AppendTo(parentElement) as Label;

            // Levels 2 to 6 have fixed lists of four to seven slots. Any other level gets 2500
            // silver and 20 + level gold, so level 10 gives 30 gold.
            switch (PlayerState.level)
            {
                case 2:
                    revards = new LevelRewardSlot[]
                    {
                        new LvlReward_Booster(BoosterId.economy_card_T3, 1), new LvlReward_Silver(2000), new LvlReward_Gold(20), new LvlReward_Fuel(5)
                    };
                    break;
                case 3:
                    revards = new LevelRewardSlot[]
                    {
                        new LvlReward_Resource(ResourceID.bolt, 4), new LvlReward_Booster(BoosterId.car_preheat_T3, 1),
                        new LvlReward_Silver(2500), new LvlReward_Gold(20), new LvlReward_Fuel(5)
                    };
                    break;
                case 4:
                    revards = new LevelRewardSlot[]
                    {
                        new LvlReward_Resource(ResourceID.plastic, 3), new LvlReward_Resource(ResourceID.aluminium, 2), new LvlReward_Resource(ResourceID.metall, 2), new LvlReward_Booster(BoosterId.car_sport_fuel_T3, 2),
                        new LvlReward_Silver(4500), new LvlReward_Gold(21), new LvlReward_Fuel(8)
                    };
                    break;
                case 5:
                    revards = new LevelRewardSlot[]
                    {
                        new LvlReward_Resource(ResourceID.aluminium, 3), new LvlReward_Resource(ResourceID.metall, 5), new LvlReward_Silver(12000), new LvlReward_Gold(25), new LvlReward_Fuel(8)
                    };
                    break;
                case 6:
                    revards = new LevelRewardSlot[]
                    {
                        new LvlReward_Resource(ResourceID.aluminium, 4), new LvlReward_Resource(ResourceID.metall, 8), new LvlReward_Silver(12000), new LvlReward_Gold(30), new LvlReward_Fuel(8)
                    };
                    break;
                default:
                    revards = new LevelRewardSlot[]
                    {
                        new LvlReward_Silver(2500), new LvlReward_Gold(20 + PlayerState.level)
                    };
                    break;
            }

            screenHeight = LanteTra.UI.GUI.screenHeight;
            float slotWidth = 0.16f * screenHeight;
            // Centres the row. The gap between slot origins is slotWidth, and the last slot adds
            // its own 0.1092sh width. With screenHeight 1000, screenWidth 1600 and 4 slots,
            // hOffset = (1600 − 480 − 109.2)/2 = 505.4, and the last slot ends at 1094.6, leaving
            // 505.4 on the right.
            float hOffset = (LanteTra.UI.GUI.screenWidth - slotWidth * (revards.Length - 1) - 0.1092f * screenHeight) * 0.5f;

            for (int i = 0; i < revards.Length; i++)
            {
                LevelRewardSlot slot = revards[i];
                // The icon is requested before the slot is appended. Resource and booster icons
                // arrive later through a bundle callback.
                slot.CreateIcon();
                slot.Style("bottom:0.13sh;").AppendTo(parentElement);
                // Position is in pixels (a Unit with no SUnit). The 0.13sh bottom from the style
                // is replaced every intro frame by rewardOffset.
                slot.left = new Unit(hOffset + i * slotWidth);
            }


            // Update is the per-frame callback and treats its argument as elapsed seconds.
            upObject = new UpdatableObject(Update);

            upObject.Enable();
            currentRoutine = Routine.initFade;

            // All curves are sampled with the normalized intro time. Feather and reward curves are
            // sampled at staggered times that can fall below 0 for later items.
            backgroundFade = Common.CurveDeserealize("0:0:14.03215:14.03215;0.167:1:0.03061099:0.03061099;0.75:0:0.0286694:0.0286694");
            bracketFade = Common.CurveDeserealize("0:0:2.382092:2.382092;0.5:1:0.5147092:0.5147092");
            bracketMove = Common.CurveDeserealize("0:0:1.619823:1.619823;1:1:0.1322295:0.1322295");
            holderScale = Common.CurveDeserealize("0:0.65:0.9856548:0.9856548;0.594438:0.9991124:0.1782535:0.1782535");
            cupFade = Common.CurveDeserealize("0:0:0:0;0.54:1:3.342501:3.342501");
            branchRotation = Common.CurveDeserealize("-0.001316209:60.06721:48.59604:48.59604;0.5923995:89.52569:1:1");
            flagFade = Common.CurveDeserealize("0.25:0:1:1;0.565:1:7.079188:7.079188");
            flagRotation = Common.CurveDeserealize("0.25:44.87406:-152.1636:-152.1636;0.55:0:-34.39232:-34.39232");
            featherRotation = Common.CurveDeserealize("0.333:-10:166.0991:166.0991;0.666:30:1:1");
            featherFade = Common.CurveDeserealize("0.33:0:0.0814249:0.0814249;0.66:1:4.90855:4.90855");
            labelBackFade = Common.CurveDeserealize("0.5:0:5:5;0.7:1:5:5");
            labelFade = Common.CurveDeserealize("0.8:0:1:4.999999;1:1:4.999999:1");
            rewardFade = Common.CurveDeserealize("0.45:0:2.016691:2.016691;0.6:1:17.69769:17.69769");
            rewardOffset = Common.CurveDeserealize("0.45:0.09:0.5638691:0.5638691;0.615:0.13:0.02480083:0.02480083");

            // Applies the curve values for time 0 at once, so elements do not appear at their
            // styled opacity before the first frame.
            Update(0);
            SoundManager.PlayIntarface("shared.level_up", 1);
            // Taps arrive from the start, but the handler ignores them until the intro has
            // finished.
            parentElement.onTap += ParentFingerTap;
        }

        void ParentFingerTap(Element pSender, Event pEvent)
        {
            // Unsubscribing on the first accepted tap keeps a second tap from restarting the
            // fade-out.
            if (currentRoutine == Routine.idle)
            {
                pSender.onTap -= ParentFingerTap;
                currentRoutine = Routine.outFade;
                // Restarts the clock so that outFade can wait for the same 0.4 seconds given to
                // every FadeOut call below.
                routineProgress = 0;
                leftBracket.FadeOut(0.4f);
                rightBracket.FadeOut(0.4f);
                mainHolder.FadeOutRecursively(0.4f);
                labelBack.FadeOutRecursively(0.4f);
                for (int i = 0; i < revards.Length; i++)
                {
                    revards[i].FadeOutRecursively(0.4f);
                }
                continueLabel.FadeOut(0.4f);
            }
        }

        /// <summary>
        /// Steps the active routine. Each call adds dT to routineProgress and either poses every
        /// element from the curves or checks whether the fade-out has ended.
        /// </summary>
        public void Update(float dT)
        {
            routineProgress += dT;
            switch (currentRoutine)
            {
                case Routine.initFade:
                    // The intro lasts 2 seconds: after 1.5 seconds currentTime is 0.75.
                    float currentTime = routineProgress / 2.0f;
                    // Reaching the end clamps time to 1 and switches to idle, so rewards are
                    // granted exactly once. The rest of this case still runs once more to set the
                    // final pose.
                    if (currentTime >= 1)
                    {
                        currentTime = 1;
                        currentRoutine = Routine.idle;
                        for (int i = 0; i < revards.Length; i++)
                        {
                            revards[i].AddReward();
                        }
                        continueLabel.FadeIn(0.2f);
                    }

                    float alpha = backgroundFade.Evaluate(currentTime);

                    backGlow.color = new Color(1, 1, 1, alpha);

                    Color color = new Color(1, 1, 1, bracketFade.Evaluate(currentTime));
                    leftBracket.color = color;
                    rightBracket.color = color;
                    // At full travel each bracket sits 0.38sh from the centre, moving
                    // symmetrically.
                    float bracketOffset = bracketMove.Evaluate(currentTime) * 0.38f;
                    leftBracket.center = new Unit(-bracketOffset, SUnit.screenHeight);
                    rightBracket.center = new Unit(bracketOffset, SUnit.screenHeight);

                    float holderSize = holderScale.Evaluate(currentTime);
                    mainHolder.scale = new Vector2(holderSize, holderSize);

                    color = new Color(1, 1, 1, cupFade.Evaluate(currentTime));
                    cup.color = color;
                    leftBranch.color = color;
                    rightBranch.color = color;

                    float angle = branchRotation.Evaluate(currentTime);
                    leftBranch.rotationAngle = angle;
                    // Opposite signs mirror the left and right branches.
                    rightBranch.rotationAngle = -angle;

                    color = new Color(1, 1, 1, flagFade.Evaluate(currentTime));
                    leftFlag.color = color;
                    rightFlag.color = color;
                    angle = flagRotation.Evaluate(currentTime);
                    leftFlag.rotationAngle = -angle;
                    rightFlag.rotationAngle = angle;

                    for (int i = 0; i < feathers.Length; i++)
                    {
                        bool isLeft = (i % 2) == 0;
                        int railIndex = i / 2;
                        TexturedRect feather = feathers[i];
                        // Each rail lags the previous one by 0.084. Rail 4 lags by 0.336, so at
                        // currentTime 1 its curves are read at 0.664.
                        float offset = currentTime - railIndex * 0.084f;
                        angle = featherRotation.Evaluate(offset);
                        if (isLeft)
                        {
                            // Each rail adds 23 degrees of fixed tilt on top of the curve,
                            // mirrored for the right side.
                            feather.rotationAngle = angle - railIndex * 23;
                        }
                        else
                        {
                            feather.rotationAngle = -angle + railIndex * 23;
                        }
                        feather.color = new Color(1, 1, 1, featherFade.Evaluate(offset));
                    }

                    labelBack.color = new Color(1, 1, 1, labelBackFade.Evaluate(currentTime));
                    // The RGB matches the style colour #6dcff6; only the alpha is animated.
                    textLabel.color = new Color(0.427f, 0.811f, 0.964f, labelFade.Evaluate(currentTime));

                    for (int i = 0; i < revards.Length; i++)
                    {
                        LevelRewardSlot slot = revards[i];

                        // Slots are staggered by 0.06 each, so in a seven-slot row the last one
                        // lags by 0.36.
                        float offset = currentTime - i * 0.06f;
                        slot.SetFade(rewardFade.Evaluate(offset));
                        slot.bottom = new Unit(rewardOffset.Evaluate(offset), SUnit.screenHeight);
                    }

                    break;

                case Routine.outFade:
                    // Once the fades started on the tap have run their 0.4 seconds, the screen is
                    // torn down.
                    if (routineProgress >= 0.4f)
                    {
                        Remove();
                    }
                    break;
            }
        }

        /// <summary>
        /// Stops the per-frame updates, releases the atlas and bundle, and removes every element
        /// appended to the parent. It clears the static only while it still points at this
        /// instance, so a newer screen stays registered, and finally calls Complited to finish the
        /// action.
        /// </summary>
        public void Remove()
        {
            upObject.Disable();
            Atlas.UnlockTemporary("levelUp");
            mainHolder.Remove();
            leftBracket.Remove();
            rightBracket.Remove();
            backGlow.Remove();
            labelBack.Remove();
            continueLabel.Remove();
            for (int i = 0; i < revards.Length; i++)
            {
                revards[i].Remove();
            }
            BundleManager.UnloadAsset("icon_small");
            if (current == this)
            {
                current = null;
            }
            Complited();
        }
    }

    /// <summary>
    /// A square slot 0.1092sh wide holding an icon and an "x&lt;count&gt;" label, both transparent
    /// until SetFade. Subclasses fill the icon in CreateIcon and grant the reward in AddReward; the
    /// base versions do nothing.
    /// </summary>
    public abstract class LevelRewardSlot : Rect
    {
        public readonly int count;
        private Label countLabel;
        public TexturedRect icon;

        public LevelRewardSlot(int count)
        {
            this.count = count;
            this.width = new Unit(0.1092f, SUnit.screenHeight);
            this.height = new Unit(0.1092f, SUnit.screenHeight);

            // The count sits just below the icon, at top 0.11sh, with a black stroke for
            // legibility.
            this.countLabel = new Label(new Unit(0.042f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).
                SetText("x" + count).
                SDF_Effect_Stroke(Color.black, 0.5f, 0.25f).
                Style("width:100%;top:0.11sh;color:#fff0;").SetOuter().AppendTo(this) as Label;
            this.icon = new TexturedRect().
                Style("center:0px;middle:0px;width:0.1052sh;height:0.1052sh;color:#fff0;").AppendTo(this) as TexturedRect;
        }

        /// <summary>
        /// Only the icon and count label take the alpha; the slot rect itself is left unchanged.
        /// </summary>
        public void SetFade(float fadeProgress)
        {
            Color color = new Color(1, 1, 1, fadeProgress);
            this.icon.color = color;
            this.countLabel.color = color;
        }

		public virtual void CreateIcon() { }
		public virtual void AddReward() { }
    }

    public class LvlReward_Resource : LevelRewardSlot
    {
        private ResourceID resource;

        public LvlReward_Resource(ResourceID resource, int count)
            : base(count)
        {
            this.resource = resource;
        }

        public override void CreateIcon()
        {
            // The bundle may arrive after the slot was removed, in which case the icon is left
            // untouched.
            BundleManager.GetBundle("icon_small", (BundleDescriptor bundle) =>
            {
                if (removed)
                {
                    return;
                }
                // The texture name is "res_" plus the numeric enum value. The size maps pixels to
                // screen height at 1/760, so an 80 px texture becomes about 0.105sh.
                Texture texture = bundle.GetObject<Texture>("res_" + (int)resource);
                icon.SetTexture(texture);
                icon.width = new Unit(texture.width / 760f, SUnit.screenHeight);
                icon.height = new Unit(texture.height / 760f, SUnit.screenHeight);
            });
        }

        public override void AddReward()
        {
            Resource res = Resource.GetResource(resource);
            res.AddCount(count);
            // Besides adding the count, opens a resource that is not yet opened and has a non-null
            // materials list.
            if (!res.opened && res.materials != null)
            {
                Resource.OpenResource(res.id);
            }
        }
    }

    public class LvlReward_Booster : LevelRewardSlot
    {
        private BoosterId booster;

        public LvlReward_Booster(BoosterId booster, int count)
            : base(count)
        {
            this.booster = booster;
        }

        public override void CreateIcon()
        {
            // Same pattern as the resource slot: skipped if already removed, the name uses
            // "booster_" plus the enum value, and pixels are scaled by 1/760 of screen height.
            BundleManager.GetBundle("icon_small", (BundleDescriptor bundle) =>
            {
                if (removed)
                {
                    return;
                }
                Texture texture = bundle.GetObject<Texture>("booster_" + (int)booster);
                icon.SetTexture(texture);
                icon.width = new Unit(texture.width / 760f, SUnit.screenHeight);
                icon.height = new Unit(texture.height / 760f, SUnit.screenHeight);
            });
        }

        public override void AddReward()
        {
            Booster.AddBooster(booster, count);
        }
    }

    public class LvlReward_Silver : LevelRewardSlot
    {
        public LvlReward_Silver(int count) : base(count)
        {
        }

        public override void CreateIcon()
        {
            Atlas atlas = Atlas.Get("shared");
            this.icon.SetSprite(atlas["icon.silver.70"], SpriteSetMode.textureAndSize);
        }

        public override void AddReward()
        {
            // Silver is tagged with the level-up currency stream.
            PlayerState.AddSilver(count, CurrencyStream.in_level_up);
        }
    }

    public class LvlReward_Gold : LevelRewardSlot
    {
        public LvlReward_Gold(int count) : base(count)
        {
        }

        public override void CreateIcon()
        {
            Atlas atlas = Atlas.Get("shared");
            this.icon.SetSprite(atlas["icon.gold.70"], SpriteSetMode.textureAndSize);
        }

        public override void AddReward()
        {
            PlayerState.AddGold(count);
        }
    }

    public class LvlReward_Fuel : LevelRewardSlot
    {
        public LvlReward_Fuel(int count) : base(count)
        {
        }

        public override void CreateIcon()
        {
            Atlas atlas = Atlas.Get("shared");
            this.icon.SetSprite(atlas["icon.fuel.large"], SpriteSetMode.textureAndSize);
        }

        public override void AddReward()
        {
            PlayerState.AddFuel(count);
        }
    }
}
