/*
 * Collects shared GUI helpers and the language picker. Helpers holds static interface sounds, a
 * number format and the drawing of inline icons inside label text; InitSounds has to run before
 * PlayClickSound, otherwise the clips it plays are unassigned. The two slider classes only apply
 * sprites from the shared atlas to the library sliders. LanguageSelect covers the screen with a
 * scrolling grid of flags. Tapping a flag highlights it and reveals the confirm button, and
 * confirming closes the window, passes the choice to the callback and stores it in player
 * preferences.
 */
using LanteTra.UI;
using LanteTra.UI.Animations;
using LanteTra.UI.Font;
using LanteTra;
using UnityEngine;
using DB.Environments;
using System;
using System.Collections.Generic;
using DB.Progress;
using System.Linq;
using System.Globalization;
using Animations = LanteTra.UI.Animations;
using Color = UnityEngine.Color;
using Event = LanteTra.UI.Event;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI
{
    public class Helpers
    {
        private static AudioClip sound_click;
        private static AudioClip sound__escapeButton;
        private static AudioClip sound__money_spend;

        /// <summary>
        /// Formats whole numbers with a space between groups of three digits and no decimals; for
        /// example 1234567 with the "N" format gives "1 234 567".
        /// </summary>
        public static NumberFormatInfo numberFormat = new NumberFormatInfo();


        static Helpers ( )
        {
            numberFormat.NumberGroupSeparator = " ";
            numberFormat.NumberGroupSizes = new int[ ] { 3 };
            numberFormat.NumberDecimalDigits = 0;
        }

        public static void InitSounds ( )
        {
            sound_click = Resources.Load<AudioClip>( "sound/click_1" );
            sound__escapeButton = Resources.Load<AudioClip>( "sound/menu_back" );
            sound__money_spend = Resources.Load<AudioClip>( "sound/money_spand" );
            
        }

        /// <summary>
        /// Each listed action plays its clip with two values drawn from small random ranges, so
        /// repeated plays differ slightly; an action with no case plays nothing.
        /// </summary>
        public static void PlayClickSound ( SoundActionID action )
        {
            switch ( action ) {
                case SoundActionID.tap_common:
                    LanteTra.UI.SoundManager.PlayIntarface( sound_click, UnityEngine.Random.Range( 1.1f, 1.15f ), false, 0.0f, UnityEngine.Random.Range( 0.97f, 1.03f ) );
                    break;
                case SoundActionID.escapeButton:
                    LanteTra.UI.SoundManager.PlayIntarface( sound__escapeButton, UnityEngine.Random.Range( 0.95f, 1.05f ), false, 0.0f, UnityEngine.Random.Range( 0.97f, 1.03f ) );
                    break;
                case SoundActionID.money_spend:
                    LanteTra.UI.SoundManager.PlayIntarface( sound__money_spend, UnityEngine.Random.Range( 0.95f, 1.05f ), false, 0.0f, UnityEngine.Random.Range( 0.97f, 1.03f ) );
                    break;
           
            }
        }


        /// <summary>
        /// The DescIconDrow variants differ only in the scale passed to DescIconDrow_Base, which
        /// changes the icon's vertical offset inside the line.
        /// </summary>
        public static void DescIconDrow ( TextEmbed embed )
        {
            DescIconDrow_Base( embed, 1.0f );
        }

        public static void DescIconDrow_ImmovableIcon ( TextEmbed embed )
        {
            DescIconDrow_Base( embed, 1.2f );
        }

        public static void DescIconDrow_StartRace ( TextEmbed embed )
        {
            DescIconDrow_Base( embed, 1.3f );
        }

        public static void DescIconDrow_45 ( TextEmbed embed )
        {
            DescIconDrow_Base( embed, 1.57f );
        }

        public static void DescIconDrow_50 ( TextEmbed embed )
        {
            DescIconDrow_Base( embed, 1.69f );
        }

        public static void DescIconDrow_55 ( TextEmbed embed )
        {
            // Halfway between the 50 and 60 variants.
            DescIconDrow_Base( embed, 1.91f );
        }

        public static void DescIconDrow_60 ( TextEmbed embed )
        {
            DescIconDrow_Base( embed, 2.13f );
        }

        public static void DescIconDrow_65 ( TextEmbed embed )
        {
            DescIconDrow_Base( embed, 2.20f );
        }

        /// <summary>
        /// Must run while a label is being rebuilt, because it reads Label.currentRebuilding; it
        /// lays out one inline icon chosen by the embed's name.
        /// </summary>
        public static void DescIconDrow_Base ( TextEmbed embed, float scale )
        {
            Label currentLabel = Label.currentRebuilding;
            // Reuses the label's existing child with the embed's name if it is a TexturedRect, so
            // rebuilding a label does not stack duplicate icons; otherwise a new one is created,
            // appended and named.
            TexturedRect textIcon = (currentLabel[embed.name] as TexturedRect) ?? new TexturedRect().AppendTo(currentLabel).SetName(embed.name) as TexturedRect;
            AtlasSprite sprite = new AtlasSprite();
            Atlas atlas = Atlas.Get( "shared" );
            // A name with no matching case leaves the freshly created empty AtlasSprite on the
            // icon.
            switch ( embed.name ) {
                case "silver": sprite = atlas["icon.silver.16"]; break;
                case "silver.big": sprite = atlas["icon.silver.32"]; break;
                case "silver.big.lock": sprite = atlas["icon.silver.lock.32"]; break;

                case "silver.huge": sprite = atlas["icon.silver.45"]; break;

                case "gold": sprite = atlas["icon.gold.16"]; break;
                case "gold.big": sprite = atlas["icon.gold.32"]; break;

                case "gold.huge": sprite = atlas["icon.gold.45"]; break;
                case "gold.huge.sh": sprite = atlas["icon.gold.45.shadow"]; break;

                case "fuel": sprite = atlas["icon.fuel"]; break;

                case "cog": sprite = atlas["icon.cog"]; break;
                case "lock": sprite = atlas["icon.lock"];break;
            }
            textIcon.SetSprite( sprite, SpriteSetMode.textureAndSize );
            // Position is set in the embed's final processing, once its position is known; the
            // lambda captures this icon, the sprite and the scale.
            embed.finalProcessing = (TextEmbed e) =>
            {       
              // The offset is computed in screen heights and converted to pixels: with scale 1.0,
              // a sprite height value of 0.02 and a 1000 pixel screen height, the icon sits (0.033
              // - 0.02) * 1000 = 13 pixels below the embed's y.
              textIcon.top = new Unit( e.position.y + ( 0.033f * scale - sprite.height.value ) * LanteTra.UI.GUI.screenHeight, SUnit.pixel );
              textIcon.left = new Unit( e.position.x , SUnit.pixel );
            };
            // Reserves the sprite's width in the text flow so the following characters do not
            // overlap the icon.
            embed.width = sprite.width;
        }
    }//Helpers

    public class SettiningIntSlider : LanteTra.UI.Advanced.IntSlider
    {
        private Atlas atlas;

        /// <summary>
        /// variantsCount goes to the base slider; the current variant is assigned only after the
        /// stretch, tics and runner are set up.
        /// </summary>
        public SettiningIntSlider( int variantsCount, int currentVariant) : base( variantsCount )
        {
            atlas = Atlas.Get("shared");

            SetStretch( new ScreenHeight( 0.0276f ), new ScreenHeight( 0.0144f ), atlas["slider.cfg.stretch"], new LanteTra.UI.Unit( 21 ) );
            SetTics( new ScreenHeight( 0.0039f ), atlas["slider.cfg.tics"] );
            SetRunner( new ScreenHeight( 0.0f ), atlas["slider.cfg.runner"] );

            value = currentVariant;
        }
    }

    public class SettiningFloatSlider : LanteTra.UI.Advanced.FloatSlider
    {
        private Atlas atlas;

        /// <summary>
        /// Same setup as the int slider but without tics; min, max and the current value go
        /// straight to the base constructor.
        /// </summary>
        public SettiningFloatSlider(float min,float max,float current) :base(min,max,current)
        {
            atlas = Atlas.Get("shared");

            SetStretch(new ScreenHeight(0.0276f),new ScreenHeight(0.0144f),atlas["slider.cfg.stretch"],new LanteTra.UI.Unit(21));            
            SetRunner(new ScreenHeight(0.0f),atlas["slider.cfg.runner"]);
        }
    }

    public class LanguageSelect : TexturedRect
    {
        private System.Action<string> languageSelected;
        private Texture backgroundTexture;
        private Atlas atlas;
        private LanguageConfirmButton selectButton;
        private bool escapeAllow;

        /// <summary>
        /// Builds the window in a fixed order: root pushed, atlas locked, flags created, then the
        /// hidden confirm button above them.
        /// </summary>
        public LanguageSelect ( System.Action<string> languageSelected, bool escapeAllow )
        {
            // Paired with PopRoot in Remove.
            owner.PushRoot();

            this.languageSelected = languageSelected;
            // Locks the language atlas under the key languageSelect, which the flags and the
            // confirm button read through Atlas.Get and which Remove unlocks.
            atlas = Atlas.LockTemporary( "texture/gui/atlas/language/", "languageSelect");
            
            Style( "z-index:400;width:100%;height:100%;" ).AppendToRoot();

            CreateLabguageButtons();

            backgroundTexture = Resources.Load<Texture2D>( "texture/languageBack" );
            // Hidden until the first flag is chosen; Setlanguage fades it in.
            selectButton = new LanguageConfirmButton( SelectionConfirmed ).Style( "center:0px;bottom:0.05sh;z-index:20;" ).AppendTo( this ).Hide() as LanguageConfirmButton;


            SetTexture( backgroundTexture );

            // Only when escape is allowed does the escape key close the window, by calling Remove
            // and returning true; escapeAllow is stored only in this case and otherwise stays
            // false.
            if ( escapeAllow ) {
                LanteTra.Environment.current.PushEscapeAction( delegate
                {
                    Remove();
                    return true;
                } );

                this.escapeAllow = escapeAllow;
            }

            Metrics.LogEvent( "language", new MetricEventParam( "showWindow" ) );
        }

        /// <summary>
        /// Lays out the flags four per row, spaced horizontally around the center in steps of
        /// xDelta screen heights.
        /// </summary>
        private void CreateLabguageButtons ( )
        {
            const float topMargin = 0.02f;
            const float lineHeight = 0.24f;
            const float xDelta = 0.34f;

            // Each code needs matching _flag, _text and _button sprites in the language atlas.
            string[] locals = { "de", "en", "es", "fr", "fa", "isn", "it", "jp", "ko", "ms", "pg", "pl", "ru" };
            ScrollingZoneVertical scrollingZone = new ScrollingZoneVertical().Style( "width:100%;height:100%;" ).AppendTo( this ) as ScrollingZoneVertical;
            // Scroll extent in pixels: for 13 codes, 13 / 3 is 4 in integer division, so 4 * 0.24
            // + 0.02 + 0.5 gives 1.48 screen heights.
            scrollingZone.scrollingZoneSize = ( ( ( locals.Length / 3 ) * lineHeight + topMargin + 0.5f ) * LanteTra.UI.GUI.screenHeight ) ;

            for ( int i = 0; i < locals.Length; i++ ) {
                string local = locals[i];
                LanguageFlag button = new LanguageFlag( local ).AppendTo( scrollingZone ) as LanguageFlag;
                button.onSelect += FlagSelected;
                // Row is i / 4, and the column offset runs -1.5, -0.5, 0.5, 1.5; i = 5 gives row 1
                // at top 0.26 and center -0.17 screen heights, and i = 12 sits alone at the left
                // end of the fourth row.
                int firstIndex = i / 4;
                float firstoffset = -1.5f + i % 4;
                button.top = new ScreenHeight( topMargin + lineHeight * firstIndex );
                button.center = new ScreenHeight( xDelta * firstoffset );
            }
        }

        /// <summary>
        /// Keeps one flag selected at a time: the previous flag is dimmed, then the new one is
        /// stored, shown on the confirm button and brightened.
        /// </summary>
        private void FlagSelected ( LanguageFlag sender )
        {
            if ( selectedFlag != null ) {
                selectedFlag.Deselect();
            }

            selectedFlag = sender;
            selectedLanguage = sender.language;
            selectButton.Setlanguage( selectedLanguage );
            selectedFlag.Select();
        }
    
        /// <summary>
        /// Closes the window before calling the callback, then stores the choice under the
        /// preference key language and flushes preferences to disk.
        /// </summary>
        private void SelectionConfirmed ( )
        {
            Remove();            

            Metrics.LogEvent( "language", new MetricEventParam( "select", selectedLanguage ) );

            languageSelected( selectedLanguage );

            UnityEngine.PlayerPrefs.SetString( "language", selectedLanguage );
            UnityEngine.PlayerPrefs.Save();
        }

        string selectedLanguage;
        LanguageFlag selectedFlag; 

        /// <summary>
        /// Undoes the constructor's setup: unlocks the temporary atlas and pops the root pushed
        /// there.
        /// </summary>
        public override void Remove ( )
        {
            base.Remove();
            Atlas.UnlockTemporary( "languageSelect" );
            // The background texture is unloaded only when escape was not allowed.
            if ( !escapeAllow ) {
                Resources.UnloadAsset( backgroundTexture );
            }
            owner.PopRoot();
        }

        #region LanguageFlag class
        /// <summary>
        /// A tappable cell made of a flag sprite and a name sprite, both looked up by the language
        /// code.
        /// </summary>
        class LanguageFlag : Rect
        {
            public event System.Action<LanguageFlag> onSelect;

            public string language;
            private bool selected;
            private TexturedRect flag;
            private TexturedRect text;

            public LanguageFlag ( string language )
            {
                Atlas atlas = Atlas.Get( "languageSelect" );
                // The starting tints match Deselect's targets, grey for the flag and light grey
                // for the name, so every flag begins unselected.
                flag = new TexturedRect().SetSprite( atlas[ language + "_flag"], SpriteSetMode.textureAndSize ).Style( "center:0px;top:0px;top:0.01sh;color:#7f7f7f;" ).AppendTo( this ) as TexturedRect;
                text = new TexturedRect().SetSprite( atlas[ language + "_text" ], SpriteSetMode.textureAndSize ).Style( "center:-0.004sh;bottom:0px;color:#cccccc;" ).AppendTo( this ) as TexturedRect;

                this.language = language;

                Style( "width:0.3381sh;height:0.22sh;" );

                // Taps on the flag that is already selected are ignored, so the selection handler
                // does not run again.
                OnTap( delegate( Element s, Event e )
                {
                    if ( selected ) return;
                    onSelect( this );
                } );
            }

            /// <summary>
            /// After stopping the current animation on each sprite, both fade to white over 0.2
            /// seconds.
            /// </summary>
            public void Select ( )
            {
                selected = true;
                flag.StopAnimation( false ).Animate( 0.2f, new Animations.Color( new Color( 1, 1, 1 ) ) );
                text.StopAnimation( false ).Animate( 0.2f, new Animations.Color( new Color( 1, 1, 1 ) ) );
            }

            public void Deselect ( )
            {
                selected = false;
                flag.StopAnimation( false ).Animate( 0.2f, new Animations.Color( new Color( 0.5f, 0.5f, 0.5f ) ) );
                text.StopAnimation( false ).Animate( 0.2f, new Animations.Color( new Color( 0.8f, 0.8f, 0.8f ) ) );
            }
        }
        #endregion

        #region LanguageConfirmButton class
        /// <summary>
        /// Confirm button whose label is a sprite from the language atlas rather than text.
        /// </summary>
        class LanguageConfirmButton : ButtonShared
        {
            private TexturedRect labelTexture;
            private bool inited;

            public LanguageConfirmButton ( Action tapAction )
                : base( null, tapAction, TextureSprite.roundBig_Blue )
            {
                Style( "width:0.58sh;height:0.13sh;" );
            }

            /// <summary>
            /// Adds the empty texture that Setlanguage fills; z-index 10 places it above the button
            /// background.
            /// </summary>
            protected override void CreateAdditionContent ( )
            {
                base.CreateAdditionContent();
                labelTexture = new TexturedRect().Style( "center:0px;middle:0px;z-index:10;" ).AppendTo( this ) as TexturedRect;
            }

            /// <summary>
            /// The first call fades in the button the constructor hid; every call swaps the label
            /// to the code's _button sprite.
            /// </summary>
            public void Setlanguage ( string language )
            {
                if ( !inited ) {
                    inited = true;
                    FadeInRecursively( 0.3f );
                }

                Atlas atlas = Atlas.Get( "languageSelect" );

                labelTexture.SetSprite( atlas[language + "_button"], SpriteSetMode.textureAndSize );
            }
        }
        #endregion
    }//LanguageSelect
}
