/*
 * Builds the animated end-of-race results screen, which compares the player-controlled member
 * (left column) against the opponent (right column) or against a default progress when there is no
 * opponent. The constructor captures both progress states, renders each car into a thumbnail
 * texture and prepares the colour palette. Execute builds the title banner, then queues timed
 * steps on a shared ActionSequence in a fixed order: car previews and name labels, the main
 * race-time row, rows chosen by drag mode, and a tap-to-continue label. A tap before the last step
 * has run calls Complite on the sequence and stops animations. A tap after it slides the rows
 * away, detaches the tap handler, schedules the thumbnails for destruction and reports completion.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.Tools;
using System;
using UnityEngine;
using DB.Physic.Car;
using DB.Race.Drag;
// using DB.Event; (no such namespace in this version)
using System.Collections.Generic;
using DB.Cars;
using Rect = LanteTra.UI.Rect;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Race.RaceEnded.Results
{
    /// <summary>
    /// Builders share these fields and the state set while queued steps run, so Execute must build
    /// the title before any comparison method runs.
    /// </summary>
    public class RaceResult : DB.Activty.RewardAction
    {
        Element title;
        /// <summary>
        /// Index 0 is always the player-controlled member's progress. Index 1 is the opponent's
        /// progress or ProgressState.byDefault. Every comparison reads the left value from index 0
        /// and the right value from index 1.
        /// </summary>
        DB.Race.ProgressState[] membersProgres;
        DB.Race.Race race;
        LanteTra.ActionSequence actionList;

        /// <summary>
        /// Each "A" colour has the same RGB as its partner with alpha 0, so Color animations fade
        /// in from transparent in the same hue instead of passing through another colour.
        /// </summary>
        Color winnerColor;
        Color loserColor;
        Color winnerColorA;
        Color loserColorA;
        Color winnerColorGlow;
        Color loserColorGlow;
        Color winnerColorGlowA;
        Color loserColorGlowA;
        Color middleColor;

        Color neutralColorA;
        Color neutralColor;
        Color neutralColorGlowA;
        Color neutralColorGlow;

        Atlas raceEndedAtlas;

        /// <summary>
        /// Localized header for the middle column of the name row. It is checked for null before a
        /// label is built from it.
        /// </summary>
        string diffelenseText;
        /// <summary>
        /// Set only by the last queued step, one update after the tap-to-continue label is created.
        /// ParentTap uses it to choose between skipping the sequence and closing the screen.
        /// </summary>
        bool outputComplited;
        Texture2D textureCarPlayer;
        Texture2D textureCaropponent;

        /// <summary>
        /// True when the player's raceTime is the -1 sentinel. MainCompare_Time then shows the
        /// localized false-start text instead of times.
        /// </summary>
        bool falstart;
        string folstartString;

        /// <summary>
        /// Fills membersProgres before PrepareCarThumbs runs, and loads the atlas and text that
        /// later steps read. No UI is built here; that waits for Execute, when a parent element
        /// exists.
        /// </summary>
        public RaceResult(DB.Race.Race race) : base()
        {
            this.race = race;
            //member by default is opponent
            if (race.opponentMember == null)
                membersProgres = new DB.Race.ProgressState[] { race.playerControllMember.progress, DB.Race.ProgressState.byDefault };
            else
                membersProgres = new DB.Race.ProgressState[] { race.playerControllMember.progress, race.opponentMember.progress };

            // Needs this.race already assigned, because it reads race.members directly.
            PrepareCarThumbs();

            // Channels are 0–255 values scaled to Unity's 0–1 range, e.g. 141 / 255 ≈ 0.553 for
            // the green channel of the winner colour.
            winnerColor = new Color(141 / 255f, 198 / 255f, 36 / 255f, 1f);
            loserColor = new Color(237 / 255f, 28 / 255f, 36 / 255f, 1f);
            winnerColorA = new Color(141 / 255f, 198 / 255f, 36 / 255f, 0f);
            loserColorA = new Color(237 / 255f, 28 / 255f, 36 / 255f, 0f);

            // The glows are pure green and pure red, kept faint (alpha 0.3 and 0.2) because they
            // are drawn behind the cars and labels.
            winnerColorGlow = new Color(0, 1, 0, 0.3f);
            loserColorGlow = new Color(1, 0, 0, 0.2f);
            winnerColorGlowA = new Color(0, 1, 0, 0f);
            loserColorGlowA = new Color(1, 0, 0, 0);

            neutralColor = new Color(0.75f, 0.75f, 0.75f, 1f);
            neutralColorA = new Color(0.75f, 0.75f, 0.75f, 0f);

            neutralColorGlow = new Color(0.75f, 0.75f, 0.75f, 0.23f);
            neutralColorGlowA = new Color(0.75f, 0.75f, 0.75f, 0f);

            middleColor = new Color(0.58f, 0.58f, 0.58f, 1f);

            // Every sprite on this screen is looked up by key in this atlas: the winner back, left
            // and glow sprites, the vs sprite and dash, and the splitter.
            raceEndedAtlas = Atlas.Get("raceEnding");

            diffelenseText = Localization.GetString("race.ending.difference");

            blockClearing = true;
        }
        /// <summary>
        /// Draws each car into a 182x88 ARGB32 texture without mipmaps. Before rendering, the
        /// player's physics is reset, prewarmed with 200 and synchronised with its model, and that
        /// state is not put back afterwards. The opponent gets the same treatment, but its
        /// velocity, position and rotation are saved first and restored after the render.
        /// rotationInv is recomputed from the restored rotation so the pair stays consistent.
        /// </summary>
        void PrepareCarThumbs()
        {
            int textureWidth = 182;
            int textureHeigth = 88;

            textureCarPlayer = new Texture2D(textureWidth, textureHeigth, TextureFormat.ARGB32, false);
            var player = race.members[0].physic;
            player.Reset();
            player.Prewarm(200);
            player.SinchronizeModel();
            Car.RenderThumb(textureCarPlayer, race.members[0].car);

            // With no second member, a 1x1 fully transparent texture stands in. The opponent
            // preview can then always call SetTexture, and RemoveCarThumbs always has two textures
            // to destroy.
            if (race.members[1] != null)
            {
                var opponent = race.members[1].physic;
                var opponentVelocity = opponent.velocity;
                var opponentPosition = opponent.position;
                var opponentRotation = opponent.rotation;
                opponent.Reset();
                opponent.Prewarm(200);
                opponent.SinchronizeModel();
                textureCaropponent = new Texture2D(textureWidth, textureHeigth, TextureFormat.ARGB32, false);
                Car.RenderThumb(textureCaropponent, race.members[1].car);

                opponent.position = opponentPosition;
                opponent.velocity = opponentVelocity;
                opponent.rotation = opponentRotation;
                // rotationInv must be set by hand because only rotation was restored. Skipping
                // this would leave it matching the reset rotation from the render.
                opponent.rotationInv = Quaternion.Inverse(opponentRotation);
            }
            else
            {
                // SetPixels32 only writes the CPU copy. Apply uploads the pixel to the GPU, and
                // without it the texture would not show the transparent pixel.
                textureCaropponent = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                textureCaropponent.SetPixels32(new Color32[1] { new Color32(0, 0, 0, 0) });
                textureCaropponent.Apply();
            }
        }
        /// <summary>
        /// Called only from the Timer started in Remove, one unit after the close tap, rather than
        /// at the moment the exit animations begin.
        /// </summary>
        void RemoveCarThumbs()
        {
            UnityEngine.Object.Destroy(textureCarPlayer);
            UnityEngine.Object.Destroy(textureCaropponent);
        }
        /// <summary>
        /// Runs the base Execute first, so parentElement is set before anything is appended to it.
        /// </summary>
        protected override void Execute(System.Action onComplited, Element parentElement)
        {
            base.Execute(onComplited, parentElement);

            // Style values in "sh" are fractions of screen height, so the layout scales with the
            // screen height.
            title = new Rect().AppendTo(parentElement).Style("center:0px;top:0.3289sh;");
            var titleBack = new TexturedRect()
                .SetSprite(raceEndedAtlas["winner_back"], LanteTra.UI.SpriteSetMode.textureAndSize)
                .Style("center:0px;top:0px;width:1.215sh;")
                .AppendTo(title)
                .SetOuter(true);

            // Which title text appears depends only on the player's winner flag.
            var titleLabel = new LanteTra.UI.Label(new ScreenHeight(0.055f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                .SetLineHeight(1)
                .SDF_SetThreshold(0.04f)
                .SetText(Localization.GetString(membersProgres[0].winner ? "race.ending.title.win" : "race.ending.title.lose"))
                .Style("width:0.83sh;height:0.1sh;top:0.028sh;center:0px;")
                .AppendTo(titleBack) as LanteTra.UI.Label;

            // The title starts at scale 1.3. Its chained animations reveal it with a crop that
            // widens between two pixel rects computed from Screen.width over 0.6, hold for 1, move
            // to top 0.0855 while scaling back to 1 over 0.4, and then wait 0.4.
            title.scale = new Vector3(1.3f, 1.3f);
            var screenWidth = Screen.width;
            title
                .Animate(0.6f, new Animations.CropRect(new StyleRect(screenWidth / 2f, 0, screenWidth / 2f, 1000, SUnit.pixel), new StyleRect(0, 0, screenWidth, 1000, SUnit.pixel)))
                .Animate(1f, new Animations.Delay())
                .Animate(0.4f, new Animations.Top(0.0855f), new Animations.Scale(new Vector2(1f, 1f)))
                .Animate(0.4f, new Animations.Delay());

            // Both flares use the "winner_left" sprite and start at the banner centre. Their outer
            // element is parentElement, so they can fly beyond the banner.
            Element AnimatedLeft = new TexturedRect()
                .SetSprite(raceEndedAtlas["winner_left"], LanteTra.UI.SpriteSetMode.textureAndSize)
                .Style("center:0px;")
                .SetOuter(parentElement).AppendTo(titleBack);

            Element AnimatedRight = new TexturedRect()
                .SetSprite(raceEndedAtlas["winner_left"], LanteTra.UI.SpriteSetMode.textureAndSize)
                .Style("center:0px;")
                .SetOuter(parentElement).AppendTo(titleBack);

            // Each flare moves half the screen width outward and removes itself when done. The
            // offset is divided by 1.3 because the flares sit inside the title, which is scaled by
            // 1.3. For a 1920-pixel screen, 1920 / 2 / 1.3 ≈ 738.5 units.
            AnimatedLeft.Animate(0.6f, () => { AnimatedLeft.Remove(); }, new Animations.Center(screenWidth / 2f / 1.3f));
            AnimatedRight.Animate(0.6f, () => { AnimatedRight.Remove(); }, new Animations.Center(-screenWidth / 2f / 1.3f));

            // A raceTime of -1 marks a false start. The localized text is loaded here because
            // MainCompare_Time is called a few lines below.
            falstart = membersProgres[0].raceTime == -1;
            folstartString = Localization.GetString("race.ending.folstart");

            // AddTitle creates actionList and statisticContainer. It must run before the
            // comparison methods, which add to both.
            AddTitle();
            // Only Drag_Base races get comparison rows. Any other race, or a mode not listed
            // below, shows only the cars, the names and the continue label.
            var compareRace = race as Drag_Base;
            if (compareRace != null)
                switch (compareRace.mode)
                {
                    // Classic and expert show the reaction row. Rollon shows rollout in its place.
                    // Every mode listed shows time, 0-100 and net time, in that order.
                    case DragRaceMode.classic:
                    case DragRaceMode.expert:
                        MainCompare_Time();
                        Compare_To100();
                        Compare_Reaction();
                        Compare_NetTime();
                        break;
                    case DragRaceMode.rollon:
                        MainCompare_Time();
                        Compare_To100();
                        Compare_Rollout();
                        Compare_NetTime();
                        break;
                }
            // Queued last, so the continue label and outputComplited come after every row.
            CompliteOutput();
            // Subscribed here and removed in Remove, so the handler runs only while the screen is
            // shown.
            parentElement.onTap += ParentTap;
        }

        /// <summary>
        /// diff is player time minus opponent time, so a negative value means the player was
        /// faster. Example: 10.512 against 10.800 gives -0.288 and a positive row. A false start
        /// forces diff to 1, which gives a negative row. If the opponent progress is default, the
        /// row is positive whatever diff is, even after a false start. Equal times give a neutral
        /// row.
        /// </summary>
        void MainCompare_Time()
        {
            var valueA = membersProgres[0];
            var valueB = membersProgres[1];
            float diff = falstart ? 1 : valueA.raceTime - valueB.raceTime;
            this.AddMainComparsion(falstart ? folstartString : valueA.raceTime.ToString("0.000"), falstart ? "- - -" : diff.ToString("0.000"), falstart ? "- - -" : valueB.raceTime.ToString("0.000"), (diff < 0 || valueB.isDefault) ? ComparsionResult.positive : diff == 0 ? ComparsionResult.neutral : ComparsionResult.negative);
        }
        /// <summary>
        /// Uses the default smallIsBetter, so the lower 0-100 time is coloured as better.
        /// </summary>
        void Compare_To100()
        {
            var valueA = membersProgres[0];
            var valueB = membersProgres[1];
            this.AddOtherComparsion("race.ending.0-100", valueA.to100, valueB.to100);
        }
        /// <summary>
        /// A lower reaction time is coloured as better. A negative value on either side is shown as
        /// dashes.
        /// </summary>
        void Compare_Reaction()
        {
            var valueA = membersProgres[0];
            var valueB = membersProgres[1];
            this.AddOtherComparsion("race.ending.reaction", valueA.reaction, valueB.reaction);
        }
        /// <summary>
        /// Same rules as the other rows: a lower value is better, and a negative value means
        /// missing.
        /// </summary>
        void Compare_Rollout()
        {
            var valueA = membersProgres[0];
            var valueB = membersProgres[1];
            this.AddOtherComparsion("race.ending.rollout", valueA.rollout, valueB.rollout);
        }
        /// <summary>
        /// Net time is raceTime minus reaction, e.g. 10.512 − 0.210 = 10.302. With the -1
        /// false-start time and a non-negative reaction the result is negative, so it shows as
        /// dashes and the row turns neutral.
        /// </summary>
        void Compare_NetTime()
        {
            var valueA = membersProgres[0];
            var valueB = membersProgres[1];
            var cleanA = valueA.raceTime - valueA.reaction;
            var cleanB = valueB.raceTime - valueB.reaction;
            this.AddOtherComparsion("race.ending.cleanTime", cleanA, cleanB);
        }
        /// <summary>
        /// Parent of all result rows. RemoveResult walks its children to animate them away.
        /// </summary>
        Element statisticContainer;

        /// <summary>
        /// Replaces actionList and statisticContainer for this showing. All later Add calls append
        /// to this sequence, so call order decides display order.
        /// </summary>
        void AddTitle()
        {
            actionList = new ActionSequence(15, true);


            statisticContainer = new Rect()
                .Style("width:0.9342sh;height:0.5960sh;center:0sh;top:0.23sh;z-index:5;")
                .AppendTo(parentElement)
                .SetName("ResultWindow");

            CreateCarPreview();
        }

        /// <summary>
        /// Queues the intro steps in this order: the player car, the player glow and opponent car,
        /// the opponent glow and vs badge, the vs burst, then the dashes, winner and loser labels,
        /// and finally the name row. carCurve shapes the car and glow animations.
        /// </summary>
        void CreateCarPreview()
        {
            AnimationCurve carCurve = LanteTra.Tools.Unity.Common.CurveDeserealize("0:-0.005291005:0.5609194:0.5609194;0.9180338:1.04513:0.05100769:0.05100769;1:0.9924587:-1.454356:-1.454356");

            actionList
                .Add(1.8f, () =>
                {
                    // The first step plays the car sound and slides the player thumbnail from
                    // -0.2697sh to 0.0657. It fades from transparent white (#fff0) to opaque over
                    // 0.4.
                    SoundManager.PlayIntarface("race.result_car");
                    new TexturedRect()
                    .SetTexture(textureCarPlayer, new StyleRect(182, 0, 0, 88, SUnit.pixel))
                    .Style("top:0.0197sh;left:-0.2697sh;color:#fff0;width:0.2394sh;height:0.1157sh;z-index:15;")
                        .SetOuter(parentElement)
                        .AppendTo(statisticContainer)
                        .Animate(0.4f, carCurve, new Animations.Left(0.0657f), new Animations.Color(new Color(1f, 1f, 1f, 1f)));
                })
                .Add(0.4f, () =>
                {
                    // The player-side glow starts transparent and turns winner-green or loser-red
                    // according to the player's winner flag.
                    new TexturedRect()
                        .SetSprite(raceEndedAtlas["winner.glow"])
                        .Style("top:-0.02sh;left:-0.08sh;color:#0f00;width:0.5262sh;height:0.4104sh;")
                        .SetOuter(parentElement)
                        .AppendTo(statisticContainer)
                        .Animate(1.2f, carCurve, new Animations.Color(membersProgres[0].winner ? winnerColorGlow : loserColorGlow));

                    // The opponent thumbnail mirrors the player's: it slides in from the right
                    // with the same timing and curve.
                    new TexturedRect()
                        .SetTexture(textureCaropponent)
                        .Style("top:0.0197sh;right:-0.2697sh;color:#fff0;width:0.2394sh;height:0.1157sh;z-index:15;")
                        .SetOuter(parentElement)
                        .AppendTo(statisticContainer)
                        .Animate(0.4f, carCurve, new Animations.Right(0.0657f), new Animations.Color(new Color(1f, 1f, 1f, 1f)));
                })
                .Add(0.4f, () =>
                {
                    // The opponent glow takes the colour opposite to the player's, so one side is
                    // always green and the other red, even with a default opponent.
                    new TexturedRect()
                        .SetSprite(raceEndedAtlas["winner.glow"])
                        .Style("top:-0.02sh;right:-0.08sh;color:#f000;width:0.5262sh;height:0.4104sh;")
                        .SetOuter(parentElement)
                        .AppendTo(statisticContainer)
                        .Animate(0.8f, carCurve, new Animations.Color(membersProgres[0].winner ? loserColorGlow : winnerColorGlow));

                    // The vs holder pops from scale 0 to 1.1 and settles back to 1.
                    SoundManager.PlayIntarface("race.result_vs");
                    //vs
                    var vsHolder = new Rect()
                        .Style("center:0sh;top:0.0802sh;")
                        .AppendTo(statisticContainer)
                        .Animate(0.3f,
                            new Animations.Scale(new Vector2(0, 0), new Vector2(1.1f, 1.1f)))
                        .Animate(0.15f,
                            new Animations.Scale(new Vector2(1, 1)));

                    // The vs sprite fades in over 0.45, the same total time as the two chained
                    // scale steps of its holder.
                    new TexturedRect()
                        .SetSprite(raceEndedAtlas["vs"])
                        .Style("center:0sh;middle:0px;color:#fff0;")
                        .SetOuter(parentElement)
                        .AppendTo(vsHolder)
                        .Animate(0.45f, new Animations.Color(new Color(1f, 1f, 1f, 1f)));
                })
                .Add(0.25f, () =>
                {
                    // A second vs copy scales from 1.1 to 1.5 while fading from almost opaque to
                    // transparent. It then removes its own holder, leaving a one-time burst over
                    // the settled badge.
                    Element holder = new Rect()
                        .Style("center:0sh;top:0.0802sh;")
                        .AppendTo(statisticContainer)
                        .Animate(0.35f,
                            new Animations.Scale(new Vector2(1.1f, 1.1f), new Vector2(1.5f, 1.5f)))
                        .SetName("vsTmp");

                    new TexturedRect()
                        .SetSprite(raceEndedAtlas["vs"])
                        .Style("center:0px;middle:0px;color:#fffe;")
                        .SetOuter(parentElement)
                        .AppendTo(holder)
                        .Animate(0.35f, () => { holder.Remove(); },
                            new Animations.Color(new Color(1f, 1f, 1f, 0f)));
                })
                .Add(0.25f, () =>
                {
                    //dashes
                    var align = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:0.7853724:0.7853724;0.8533048:0.9560583:0.497914:0.497914;1:1:0.1815265:0.1815265");

                    // The two dashes start at ±0.052 and move outward to ±0.085 while fading in.
                    // The align curve is used only for these two animations.
                    new TexturedRect()
                        .SetSprite(raceEndedAtlas["vs_dash"])
                        .Style("center:0.052sh;top:0.0778sh;color:#fff1;")
                        .SetOuter(parentElement)
                        .AppendTo(statisticContainer)
                        .Animate(0.2f, align,
                            new Animations.Center(0.085f),
                            new Animations.Color(new Color(1f, 1f, 1f, 1f)));

                    new TexturedRect()
                      .SetSprite(raceEndedAtlas["vs_dash"])
                      .Style("center:-0.052sh;top:0.0778sh;color:#fff1;")
                        .SetOuter(parentElement)
                        .AppendTo(statisticContainer)
                        .Animate(0.2f, align,
                            new Animations.Center(-0.085f),
                            new Animations.Color(new Color(1f, 1f, 1f, 1f)));

                    // This sound plays whether or not the player won.
                    SoundManager.PlayIntarface("race.result_player_winner");

                    //main label
                    //winner
                    Element holder = new Rect()
                       .Style("left:0.1763sh;top:0.162sh;")
                        .AppendTo(statisticContainer)
                       .Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f)))
                       .SetName("winnerLabel");

                    // The left label says winner or loser from the player's flag. The right label
                    // at the same height takes the other word.
                    var mainLabelA = new LanteTra.UI.Label(new ScreenHeight(0.027f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                            .SetLineHeight(1)
                            .SDF_SetThreshold(0.13f)
                            .SetText(Localization.GetString(membersProgres[0].winner ? "race.ending.winner" : "race.ending.loser"))
                            .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#fff0;")
                            .AppendTo(holder)
                            .SetOuter(true)
                            .Animate(0.3f, new Animations.Color(new Color(1f, 1f, 1f, 0.9f))) as LanteTra.UI.Label;


                    // holder is reused for the right-hand element. Each closure keeps a reference
                    // to the element it was built for.
                    holder = new Rect()
                        .Style("right:0.1763sh;top:0.162sh;")
                        .AppendTo(statisticContainer)
                       .Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f)))
                       .SetName("loserLabel");

                    var mainLabelB = new LanteTra.UI.Label(new ScreenHeight(0.027f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                            .SetLineHeight(1)
                            .SDF_SetThreshold(0.13f)
                            .SetText(Localization.GetString(membersProgres[0].winner ? "race.ending.loser" : "race.ending.winner"))
                            .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#fff0;")
                            .AppendTo(holder)
                            .SetOuter(true)
                            .Animate(0.3f, new Animations.Color(new Color(1f, 1f, 1f, 0.9f))) as LanteTra.UI.Label;
                })
                .Add(0.3f, () =>
                {
                    // The name row sits just below: the left side shows the localized player text
                    // and the right side shows race.activity.opponent.name. That name is read even
                    // when the race has no opponent member.
                    Element holder = new Rect()
                       .Style("left:0.1763sh;top:0.190sh;")
                        .AppendTo(statisticContainer)
                       .Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f)))
                       .SetName("winnerLabel");

                    var mainLabelA = new LanteTra.UI.Label(new ScreenHeight(0.045f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                            .SetLineHeight(1)
                            .SDF_SetThreshold(0.1f)
                            .SetText(Localization.GetString("race.ending.player"))
                            .Style("width:0.40sh;height:0.0328sh;center:0px;middle:0px;color:#fff0;")
                            .AppendTo(holder)
                            .SetOuter(true)
                            .Animate(0.3f, new Animations.Color(new Color(1f, 1f, 1f, 1f))) as LanteTra.UI.Label;



                    holder = new Rect()
                       .Style("right:0.1763sh;top:0.190sh;")
                        .AppendTo(statisticContainer)
                       .Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f)))
                       .SetName("loserLabel");

                    var mainLabelB = new LanteTra.UI.Label(new ScreenHeight(0.045f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                            .SetLineHeight(1)
                            .SDF_SetThreshold(0.1f)
                            .SetText(race.activity.opponent.name)
                            .Style("width:0.40sh;height:0.0328sh;center:0px;middle:0px;color:#fff0;")
                            .AppendTo(holder)
                            .SetOuter(true)
                            .Animate(0.3f, new Animations.Color(new Color(1f, 1f, 1f, 1f))) as LanteTra.UI.Label;



                    // The middle holder is always created. Only its label depends on
                    // diffelenseText not being null.
                    holder = new Rect()
                       .Style("center:0sh;top:0.195sh;")
                        .AppendTo(statisticContainer)
                       .Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f)))
                       .SetName("diffLabel");

                    if (diffelenseText != null)
                    {
                        var diffLable = new LanteTra.UI.Label(new ScreenHeight(0.04f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                                .SetLineHeight(1)
                                .SDF_SetThreshold(0.1f)
                                .SetText(diffelenseText)
                                .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#9990;")
                                .AppendTo(holder)
                        .SetOuter(true)
                                .Animate(0.3f, new Animations.Color(middleColor)) as LanteTra.UI.Label;
                    }
                });
        }
        /// <summary>
        /// The hit sound plays at call time, during Execute, and not when the row appears, because
        /// it sits outside the queued closure. The method queues two steps: the row of left, diff
        /// and right labels with their glows, then a splitter line below it.
        /// </summary>
        void AddMainComparsion(string left, string diff, string right, ComparsionResult comparsion)
        {
            SoundManager.PlayIntarface("race.result_hit");
            actionList.Add(0.3f, () =>
            {
                Element holder = new Rect()
                    .Style("left:0.1763sh;top:0.240sh;")
                     .AppendTo(statisticContainer)
                     .Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f)))
                     .SetName("leftLabel");

                var leftlabel = new LanteTra.UI.Label(new ScreenHeight(0.06f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.08f)
                    .SetText(left)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;")
                    .AppendTo(holder)
                    .SetOuter(true) as LanteTra.UI.Label;

                // Glows start transparent (#0f00). The switch below sets their final colour.
                var leftGlow = new TexturedRect()
                            .SetSprite(raceEndedAtlas["winner.glow.small"])
                            .Style("center:0px;top:-0.065sh;color:#0f00;width:0.3682sh;height:0.175sh;")
                            .SetOuter(parentElement)
                            .AppendTo(holder);

                holder = new Rect()
                     .Style("right:0.1763sh;top:0.240sh;")
                      .AppendTo(statisticContainer)
                      .Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f)))
                      .SetName("rightLabel");

                var rightlabel = new LanteTra.UI.Label(new ScreenHeight(0.06f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.08f)
                    .SetText(right)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;")
                    .AppendTo(holder)
                    .SetOuter(true) as LanteTra.UI.Label;

                var rightGlow = new TexturedRect()
                            .SetSprite(raceEndedAtlas["winner.glow.small"])
                            .Style("center:0px;top:-0.065sh;color:#0f00;width:0.3682sh;height:0.175sh;")
                            .SetOuter(parentElement)
                            .AppendTo(holder);

                // The diff label sits between the two times. It is coloured like the player's
                // side, so green means the player was ahead.
                holder = new Rect()
                  .Style("center:0sh;top:0.240sh;")
                   .AppendTo(statisticContainer)
                   .Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f)))
                   .SetName("diffLabel");

                var diffLable = new LanteTra.UI.Label(new ScreenHeight(0.06f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.08f)
                    .SetText(diff)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;")
                    .AppendTo(holder)
                    .SetOuter(true) as LanteTra.UI.Label;

                // Positive paints the left label, the diff label and the left glow in winner
                // colours and the right side in loser colours. Negative swaps them. Neutral makes
                // all of them grey. Each Color animation starts from the alpha-0 variant, so the
                // labels fade in.
                switch (comparsion)
                {
                    case ComparsionResult.positive:
                        leftlabel.Animate(0.3f, new Animations.Color(winnerColorA, winnerColor));
                        leftGlow.Animate(0.75f, new Animations.Color(winnerColorGlowA, winnerColorGlow));

                        diffLable.Animate(0.3f, new Animations.Color(winnerColorA, winnerColor));

                        rightlabel.Animate(0.3f, new Animations.Color(loserColorA, loserColor));
                        rightGlow.Animate(0.75f, new Animations.Color(loserColorGlowA, loserColorGlow));
                        break;
                    case ComparsionResult.neutral:
                        leftlabel.Animate(0.3f, new Animations.Color(neutralColorA, neutralColor));
                        leftGlow.Animate(0.75f, new Animations.Color(neutralColorGlowA, neutralColorGlow));

                        diffLable.Animate(0.3f, new Animations.Color(neutralColorA, neutralColor));

                        rightlabel.Animate(0.3f, new Animations.Color(neutralColorA, neutralColor));
                        rightGlow.Animate(0.75f, new Animations.Color(neutralColorGlowA, neutralColorGlow));
                        break;
                    case ComparsionResult.negative:
                        leftlabel.Animate(0.3f, new Animations.Color(loserColorA, loserColor));
                        leftGlow.Animate(0.75f, new Animations.Color(loserColorGlowA, loserColorGlow));

                        diffLable.Animate(0.3f, new Animations.Color(loserColorA, loserColor));

                        rightlabel.Animate(0.3f, new Animations.Color(winnerColorA, winnerColor));
                        rightGlow.Animate(0.75f, new Animations.Color(winnerColorGlowA, winnerColorGlow));
                        break;
                }
            })
                .Add(0.4f, () =>
                {
                    // The splitter box is sized to exactly two sprite widths. One sprite is pinned
                    // at left:0 and one FlopU copy at right:0, so the pair fills the box and meets
                    // at its centre.
                    var splitter = new Rect()
                        .SetName("splitter")
                        .Style("top:0.305sh;center:0sh;")
                        .AppendTo(statisticContainer);

                    var animSplitter = raceEndedAtlas["splitter"];
                    splitter.height = animSplitter.height;
                    splitter.width = animSplitter.width * 2;

                    new TexturedRect()
                        .SetSprite(animSplitter)
                        .Style("left:0px;")
                        .AppendTo(splitter);
                    new TexturedRect()
                        .SetSprite(animSplitter.FlopU())
                        .Style("right:0px;")
                        .AppendTo(splitter);
                });
        }

        /// <summary>
        /// positive means the left (player) column is better, negative means the right column is
        /// better, and neutral means no side is marked.
        /// </summary>
        enum ComparsionResult
        {
            positive,
            negative,
            neutral
        }
        /// <summary>
        /// Row counter for AddOtherComparsion. It is incremented once per call and never reset in
        /// this class.
        /// </summary>
        int additionIndex = 0;

        /// <summary>
        /// A negative value counts as missing: it shows as dashes and makes the row neutral.
        /// betterA includes ties (diff &lt;= 0) and betterB is strict, so equal values colour the
        /// player as winner. Example: 0.210 against 0.250 gives diff -0.04, so betterA and a
        /// positive row. Each row sits 0.07sh below the last, starting at 0.34sh: the third call
        /// (index 2) is at 0.48sh.
        /// </summary>
        void AddOtherComparsion(string name, float valueA, float valueB, bool smallIsBetter = true)
        {
            bool fallA = valueA < 0;
            bool fallB = valueB < 0;
            bool fallAny = fallA || fallB;

            var diff = valueA - valueB;

            bool betterA = smallIsBetter ? diff <= 0 : diff >= 0;
            bool betterB = smallIsBetter ? diff > 0 : diff < 0;

            // topOffset is captured before the increment, so each queued closure keeps its own row
            // position.
            var topOffset = new ScreenHeight(0.34f + additionIndex * 0.07f);
            additionIndex++;

            actionList.Add(0.2f, () =>
            {
                SoundManager.PlayIntarface("race.result_hit");
                Element leftHolder = new Rect()
                     .Style("left:0.1763sh;")
                      .AppendTo(statisticContainer)
                      .Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f)))
                      .SetName("leftLabel");

                var leftlabel = new LanteTra.UI.Label(new ScreenHeight(0.05f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f)
                    .SetText(fallA ? "- - -" : valueA.ToString("0.000"))
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;")
                    .AppendTo(leftHolder)
                    .SetOuter(true) as LanteTra.UI.Label;

                var leftGlow = new TexturedRect()
                            .SetSprite(raceEndedAtlas["winner.glow.small"])
                            .Style("center:0px;top:-0.075sh;color:#0f00;width:0.3682sh;height:0.175sh;")
                            .SetOuter(parentElement)
                            .AppendTo(leftHolder);

                // The 0.34sh top in this style is replaced later, when rightHolder.top is set from
                // topOffset.
                Element rightHolder = new Rect()
                     .Style("right:0.1763sh;top:0.34sh;")
                      .AppendTo(statisticContainer)
                      .Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f)))
                      .SetName("rightLabel");

                var rightlabel = new LanteTra.UI.Label(new ScreenHeight(0.05f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f)
                    .SetText(fallB ? "- - -" : valueB.ToString("0.000"))
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;")
                    .AppendTo(rightHolder)
                    .SetOuter(true) as LanteTra.UI.Label;

                var rightGlow = new TexturedRect()
                            .SetSprite(raceEndedAtlas["winner.glow.small"])
                            .Style("center:0px;top:-0.075sh;color:#0f00;width:0.3682sh;height:0.175sh;")
                            .SetOuter(parentElement)
                            .AppendTo(rightHolder);

                // The middle holder shows the localized name of the row, in the grey middleColor.
                Element reactionHolder = new Rect()
                  .Style("center:0sh;top:0.34sh;")
                   .AppendTo(statisticContainer)
                   .Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f)))
                   .SetName("reactionLabel");

                var reactionLable = new LanteTra.UI.Label(new ScreenHeight(0.04f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f)
                    .SetText(Localization.GetString(name))
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#9990;")
                    .AppendTo(reactionHolder)
                    .SetOuter(true)
                    .Animate(0.3f, new Animations.Color(middleColor)) as LanteTra.UI.Label;

                // Positions are set after the elements are built. The name label is moved 0.007
                // lower than the values, which fits its smaller 0.04 font next to the 0.05 values.
                leftHolder.top = topOffset;
                rightHolder.top = topOffset;
                reactionHolder.top = topOffset + 0.007f;

                //colors
                ComparsionResult comparsion = ComparsionResult.positive;
                if (fallAny)
                    comparsion = ComparsionResult.neutral;
                else if (betterA)
                    comparsion = ComparsionResult.positive;
                else if (betterB)
                    comparsion = ComparsionResult.negative;

                // The same colour mapping as the main row, without a diff label.
                switch (comparsion)
                {
                    case ComparsionResult.positive:
                        leftlabel.Animate(0.3f, new Animations.Color(winnerColorA, winnerColor));
                        leftGlow.Animate(0.75f, new Animations.Color(winnerColorGlowA, winnerColorGlow));

                        rightlabel.Animate(0.3f, new Animations.Color(loserColorA, loserColor));
                        rightGlow.Animate(0.75f, new Animations.Color(loserColorGlowA, loserColorGlow));
                        break;
                    case ComparsionResult.neutral:
                        leftlabel.Animate(0.3f, new Animations.Color(neutralColorA, neutralColor));
                        leftGlow.Animate(0.75f, new Animations.Color(neutralColorGlowA, neutralColorGlow));

                        rightlabel.Animate(0.3f, new Animations.Color(neutralColorA, neutralColor));
                        rightGlow.Animate(0.75f, new Animations.Color(neutralColorGlowA, neutralColorGlow));
                        break;
                    case ComparsionResult.negative:
                        leftlabel.Animate(0.3f, new Animations.Color(loserColorA, loserColor));
                        leftGlow.Animate(0.75f, new Animations.Color(loserColorGlowA, loserColorGlow));

                        rightlabel.Animate(0.3f, new Animations.Color(winnerColorA, winnerColor));
                        rightGlow.Animate(0.75f, new Animations.Color(winnerColorGlowA, winnerColorGlow));
                        break;
                }
            });
        }

        /// <summary>
        /// Last queued step: fades in the continue label over 0.3, then sets outputComplited once
        /// the current update has finished.
        /// </summary>
        void CompliteOutput()
        {
            actionList
                .Add(0.2f, () =>
                {
                    // continueLabel is assigned before outputComplited can become true.
                    // RemoveResult can therefore always fade it out.
                    continueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                        .SetText(Localization.GetString("race.ending.tapToContinue"))
                        .Style("bottom:0.05sh;height:0.06sh;width:100%;color:#7770;")
                        .AppendTo(parentElement)
                        .FadeIn(0.3f);


                    LanteTra.Application.ExecuteAfterUpdate(() =>
                    {
                        outputComplited = true;
                    });
                });
        }

        Element continueLabel;

        /// <summary>
        /// Before the output is complete, a tap calls Complite on the sequence and stops the
        /// running animations. After that, the tap closes the screen: Remove first detaches this
        /// handler so further taps are ignored, RemoveResult animates everything out, and Complited
        /// signals the base class.
        /// </summary>
        void ParentTap(LanteTra.UI.Element pSender, LanteTra.UI.Event pEvent)
        {
            if (outputComplited)
            {
                Remove();
                RemoveResult();
                this.Complited();
            }
            else
            {
                actionList.Complite();
                StopAnimation(parentElement);
            }
        }

        /// <summary>
        /// Stops the target's own animations and those of the children that EachChildren visits.
        /// </summary>
        void StopAnimation(Element target)
        {
            target.StopAnimation();
            target.EachChildren((e) =>
            {
                e.StopAnimation();
            });
        }

        /// <summary>
        /// Each direct child of statisticContainer fades to its own colour with alpha 0 and slides
        /// away according to its horizontal alignment. Left-aligned children move to Left(-0.5) and
        /// right-aligned ones to Right(-0.5). Centred children alternate between +0.9 and -0.9,
        /// starting with +0.9.
        /// </summary>
        void RemoveResult()
        {
            bool left = false;
            var childIndex = 0;
            statisticContainer.EachChildren((e) =>
            {
                // SetOuter is set again on each child before it moves away.
                e.SetOuter(true, null);
                var col = e.color;
                col.a = 0;
                // For every child after the first, an Animate with no effects is chained before
                // the exit animation, which staggers them. The fourth child (index 3) waits 0.05 ×
                // 3 = 0.15.
                if (childIndex > 0)
                    e.Animate(0.05f * childIndex);
                childIndex++;

                switch (e.GetAlignH())
                {
                    case ElementAlignH.left:
                        e.Animate(0.4f,
                          new Animations.Left(-0.5f),
                          new Animations.Color(col)

                              );
                        break;
                    case ElementAlignH.right:
                        e.Animate(0.4f,
                             new Animations.Right(-0.5f),
                             new Animations.Color(col)
                             );
                        break;
                    case ElementAlignH.center:
                        e.Animate(0.4f,
                               new Animations.Center(left ? -0.9f : 0.9f),
                                new Animations.Color(col)
                               );
                        left = !left;
                        break;
                }
                e.EachChildren((child) =>
                {
                    // Only children whose cashedObject includes a mesh renderer get the 0.6 fade
                    // to their own colour at alpha 0. Children without one are left unchanged.
                    if (!child.cashedObject.CheckObjectMask(CashedObjectContent.meshRenderer))
                        return;

                    // col is reused here. Color is a struct, so the value already passed to the
                    // parent's Color animation is not affected.
                    col = child.color;
                    col.a = 0;

                    child.Animate(0.6f,
                                new Animations.Color(col)
                        );
                }, false);
            }, false);

            // Fades out and removes the continue label, which is not inside statisticContainer.
            continueLabel
                .FadeRemove(0.3f);
        }
        /// <summary>
        /// Detaches the tap handler so the close branch runs only once. It then starts a Timer of 1
        /// that calls RemoveCarThumbs to destroy both thumbnail textures.
        /// </summary>
        void Remove() {
            parentElement.onTap -= ParentTap;
            new Timer(1, RemoveCarThumbs, "RaceEnding.RaceResult.RemoveCarThumbs");
        }
    }
}
