/*
 * Builds the top bar of the online garage screen: two splitter lines, a start-race button, the
 * player's team slots and the player's rating. Most of this GUI is created on the first FadeInMenu
 * call. Each part adds a handler to onFadeIn, and FadeInMenu raises that event with one shared
 * ActionSequence so the parts can queue their staggered fade-ins before its delays are computed.
 * The rating text refreshes when NetworkPlayer reports a rating change, and that subscription is
 * removed in Remove.
 */
using System;
using DB.Online;
using DB.Shared;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using NetState = DB.Online.NetworkPlayer;
using Animations = LanteTra.UI.Animations;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Online
{
    public class TopSegment : Rect
    {
        private readonly OnlineTB    onlineTB;
        private          Atlas       atlas;
        
        private Element    ratingPartHolder;
        private BeginOnlineRaceButton beginRaceButton;
        
        private Element    centerPartHolder;
        
        private Label      ratingLabel;
        
        private Element    teamPartHolder;

        /// <summary>
        /// Set after the first FadeInMenu, so the parts built there, and their onFadeIn handlers,
        /// are created only once.
        /// </summary>
        private bool       guiCreated;

        public TopSegment(OnlineTB onlineTB)
        {
            this.onlineTB = onlineTB;

            BaseInit();
            BindEvents();
        }
        
        private void BaseInit()
        {
            atlas = Atlas.Get("online");
            
            // Starts hidden; FadeInMenu shows it.
            Style("width:100%;height:0.2144sh;pixel-correction:0,0.02#sh;top:0.1052sh;")
                    .Hide()
                    .AppendTo(onlineTB.container);
            
            // The two splitters start hidden and offset by 0.3 screen heights in opposite
            // directions; the fade-in slides both to left 0 and animates them to white.
            Element topSplitter = new StretchHorizontal(new ScreenHeight(0.26f))
                                .SetSprite(atlas["toolkit.topbar.splitter"], new Unit(25f))
                                .Style("width:100%;top:0px;left:-0.3sh;")
                                .Hide()
                                .AppendTo(this);
            
            Element bottomSplitter = new StretchHorizontal(new ScreenHeight(0.26f))
                                .SetSprite(atlas["toolkit.topbar.splitter"], new Unit(25f))
                                .Style("width:100%;bottom:0px;left:0.3sh;")
                                .Hide()
                                .AppendTo(this);
            
            // Subscribed in BaseInit, so the splitters animate on every FadeInMenu call, not only
            // the first.
            onFadeIn += s =>
                        {
                            topSplitter.Show()
                                       .Animate(0.4f, CurvesPrefab.smoothStop
                                              , new Animations.Left(0)
                                              , new Animations.Color(UnityEngine.Color.white)
                                          );
                            
                            bottomSplitter.Show()
                                          .Animate(0.4f, CurvesPrefab.smoothStop
                                                 , new Animations.Left(0)
                                                 , new Animations.Color(UnityEngine.Color.white)
                                             );
                        };
        }

        public event Action<ActionSequence> onFadeIn;
        public event Action<ActionSequence> onFadeOut;
        
        private void BindEvents()
        {
            NetworkPlayer.onPlayerStateChanged += NetworkPlayerStateChanged;
        }

        private void UnbindEvents()
        {
            NetworkPlayer.onPlayerStateChanged -= NetworkPlayerStateChanged;
        }

        /// <summary>
        /// Only the rating bit of the change mask triggers a refresh; all other player changes are
        /// ignored here.
        /// </summary>
        private void NetworkPlayerStateChanged(PlayerStateChanged changeMask)
        {
            if ((changeMask & PlayerStateChanged.rating) != 0)
            {
                RatingUpdate();   
            }
        }

        private void CreateStartRaceGUI()
        {
            // Starts at right -0.132sh and slides to right 0 on fade-in.
            ratingPartHolder = new Rect()
                .Style("height:0.17sh;top:0.0200sh;width:0.65sh;right:-0.132sh;")
                .AppendTo(this);
       
            beginRaceButton = new BeginOnlineRaceButton(Localization.GetString("activity.action.startRace"),() => {onlineTB.TryStartRace();});
            beginRaceButton.Style("bottom:0.03sh;center:0px;")
                           .AppendTo(ratingPartHolder);
            
            onFadeIn += s =>
                        {
                            ratingPartHolder.Animate(0.3f, CurvesPrefab.smoothStop, new Animations.Right(0));
                        };
        }
        
        private void CreateRatingGUI()
        {
            centerPartHolder = new Rect()
                .Style("height:0.15sh;top:0.0802sh;width:0.29sh;center:-0.0sh;")
                .AppendTo(this);
            
            // Starts hidden with a transparent colour; it appears only through the fade queued in
            // onFadeIn.
            Label yourRating = new Label(new ScreenHeight(0.04f), Font.TextAlign.center, Font.TextVAlign.top)
                .SetColorFilling(UnityEngine.Color.white, new UnityEngine.Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
                .SetText(Localization.GetString("online.yourRating"))
                .Style("top:0.00sh;left:-0.0sh;width:100%;height:0.05sh;color:#fff0;")
                .AppendTo(centerPartHolder)
                .Hide() as Label;
            
            Element ratingIcon = new TexturedRect()
                .SetSprite(atlas["toolkit.topbar.ratingIcon"], SpriteSetMode.textureAndSize)
                .Style("left:0.033sh;bottom:0.00sh;")
                .Hide()
                .AppendTo(centerPartHolder);
            
            ratingLabel = new Label(new ScreenHeight(0.068f), Font.TextAlign.left, Font.TextVAlign.top)
                .SetText(NetState.rating.ToString())
                .Style("bottom:0.00sh;width:0.3sh;left:0.092sh;height:0.075sh;color:#ccc;")
                .AppendTo(centerPartHolder)
                .Hide() as Label;
            
            // The three fades are queued on the shared sequence with their own delay values;
            // CalculateDeleys in FadeInMenu turns these into timing after every handler has added
            // its steps.
            onFadeIn += s =>
                        {
                            centerPartHolder.Animate(0.6f, CurvesPrefab.smoothStop, new Animations.Top(0.005f));
                    
                            s.Add(0.21f, () => yourRating.FadeIn(0.25f));
                            s.Add(0.15f, () => ratingIcon.FadeIn(0.2f));
                            s.Add(0.20f, () => ratingLabel.FadeIn(0.2f));
                        };
        }
        
        private void RatingUpdate()
        {
            // ratingLabel is null until the first FadeInMenu builds it, so earlier changes are
            // dropped; the label reads the current rating when it is created.
            if(ratingLabel != null)
            {
                ratingLabel.SetText(NetState.rating.ToString());
            }
        }
        
        private void CreateTeamGUI()
        {
            teamPartHolder = new Rect()
                .Style("height:0.1930sh;top:0.005sh;width:0.475sh;left:-0.15sh;")
                .AppendTo(this);
            
            Label teamLabel = new Label(new ScreenHeight(0.04f), Font.TextAlign.center, Font.TextVAlign.top)
                .SetColorFilling(UnityEngine.Color.white, new UnityEngine.Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
                .SetText(Localization.GetString("online.yourTeam"))
                .Style("top:0.00sh;left:-0.0sh;width:100%;height:0.05sh;color:#fff0;")
                .AppendTo(teamPartHolder)
                .Hide() as Label;

            TeammateSlot[] slots = new TeammateSlot[3];
            
            for (int index = 0; index < 3; index++)
            {
                TeammateSlot slot = new TeammateSlot(index);
                slot.Style("bottom:0px;")
                    .AppendTo(teamPartHolder)
                    .Hide();
                slots[index] = slot;
            }
            
            // Left, centre and right anchors spread the three slots across the holder.
            slots[0].left   = new Unit(0);
            slots[1].center = new Unit(0);
            slots[2].right  = new Unit(0);

            onFadeIn += s =>
                        {
                            teamPartHolder.Animate(0.5f, CurvesPrefab.smoothStop, new Animations.Left(0.043f));
                    
                            s.Add(0.21f, () => teamLabel.FadeIn(0.25f));
                    
                            // Slot i is scheduled with delay 0.05 + 0.18 * i, which gives 0.05,
                            // 0.23 and 0.41.
                            for (int i = 0; i < 3; i++)
                            { 
                                // The local copy gives each lambda its own slot; reading slots[i]
                                // inside the lambda would see i after the loop ended, at 3, and
                                // index past the array.
                                var slot = slots[i];
                                s.Add(0.05f + 0.18f * i, () => slot.FadeInRecursively(0.25f));   
                            }
                        };
        }
        

        public void FadeInMenu()
        {
            Show();
           
            if (!guiCreated)
            {
                // Creation order sets the order in which onFadeIn handlers run: splitters first,
                // then start race, team and rating.
                CreateStartRaceGUI();
                CreateTeamGUI();
                CreateRatingGUI();
                guiCreated = true;
            }
            
            ActionSequence sequence = new ActionSequence(50, true);
            
            if (onFadeIn != null)
            {
                onFadeIn(sequence);
            }
            
            // Delays are computed only after every onFadeIn handler has added its steps.
            sequence.CalculateDeleys();
        }

        public override void Remove()
        {
            UnbindEvents();
            base.Remove();
        }
    }
}
