/*
 * Runs the main menu as a full-screen overlay with a stack of pages. Show builds a MainMenu, which
 * locks its atlas, registers an escape handler and pushes MainPage. PushPage hides the current
 * page and stacks it, and PopPage removes the current page and shows the stacked one. Each page
 * gets its menu through SetMenu during PushPage, which PageTitle's back button and page callbacks
 * rely on. Escape pops pages until none are stacked, then removes the menu, which releases its
 * resources and calls onClosed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using DB.Environments;
using DB.Progress;
using DB.Progress.MetaData;
using DB.GUI.MainMenu.Pages;
using Animations = LanteTra.UI.Animations;
using Color = UnityEngine.Color;
using Event = LanteTra.UI.Event;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.MainMenu
{
    public class MainMenu : TexturedRect
    {
        private Texture backgroundTexture;
        private Atlas atlas;
        private Stack<Page> pages;
        private Page currentPage;

        private Action onClosed;

        /// <summary>
        /// Private, so menus are created only through Show; the constructor appends itself to the
        /// root and pushes MainPage, so the menu is on screen once it returns.
        /// </summary>
        private MainMenu (Action onClosed)
        {              
            this.onClosed = onClosed;

            // Locked under mainMenu for the menu's lifetime; tiles and titles read it with
            // Atlas.Get, and Remove unlocks it.
            atlas = Atlas.LockTemporary( "texture/gui/atlas/mainMenu/", "mainMenu" );

            Style( "z-index:10;width:100%;height:100%;" ).AppendToRoot();

            backgroundTexture = Resources.Load<Texture2D>( "texture/languageBack" );
            SetTexture( backgroundTexture );
            
            // Removed again by PopEscapeAction in Remove.
            LanteTra.Environment.current.PushEscapeAction(EscapeButtonHandle);

            pages = new Stack<Page>();

            PushPage( new MainPage() );
        }

        /// <summary>
        /// The new instance is not stored; callers learn that it closed only through onClosed.
        /// </summary>
        public static void Show(Action onClosed)
        {
            new MainMenu(onClosed);
        }
        

        /// <summary>
        /// The previous page is hidden and stacked rather than removed, so returning to it restores
        /// it as it was; SetMenu runs before AppendTo, so the page has its menu by the time it is
        /// on screen.
        /// </summary>
        public void PushPage ( Page page )
        {
            if ( currentPage != null ) {
                currentPage.Hide();
                pages.Push( currentPage );
            }

            currentPage = page;
            currentPage.SetMenu( this );
            currentPage.AppendTo( this );
        }

        /// <summary>
        /// Removes the current page and shows the one beneath it; with an empty stack the current
        /// page is removed and nothing replaces it.
        /// </summary>
        public void PopPage ( )
        {
            if ( currentPage != null ) currentPage.Remove();

            if ( pages.Count > 0 ) {
                currentPage = pages.Pop();
                currentPage.Show();
            }
        }

        /// <summary>
        /// With no stacked pages the menu itself closes, and its removal is deferred until after
        /// the current update instead of running inside the handler; otherwise one page is popped.
        /// </summary>
        private bool EscapeButtonHandle ( )
        {
            if (pages.Count==0)
                LanteTra.Application.ExecuteAfterUpdate(delegate{Remove();});
            else 
                PopPage();
            return false;
        }           
        
        /// <summary>
        /// Releases what the constructor acquired, namely the atlas lock, the background texture
        /// and the escape action, then calls onClosed if one was given.
        /// </summary>
        public override void Remove ( )
        {
            base.Remove();
            Atlas.UnlockTemporary( "mainMenu" );

            Resources.UnloadAsset( backgroundTexture );

            // Pops the top escape action, so this menu's handler has to be on top of the escape
            // stack at this point.
            LanteTra.Environment.current.PopEscapeAction();

            if ( onClosed != null )onClosed();
        }
        
    }//MainMenu
}

namespace DB.GUI.MainMenu.Pages
{
    public abstract class Page : Rect
    {

        /// <summary>
        /// Holds the page's tiles: 1.25 by 0.5857 screen heights, centered and 0.16 screen heights
        /// from the top.
        /// </summary>
        public Element container;

        /// <summary>
        /// Null until MainMenu.PushPage calls SetMenu, so a page constructor cannot use it.
        /// </summary>
        public MainMenu menu { get; private set; } 

        public Page ()
        {
            Style( "width:100%;height:100%;" );
            container = new Rect().Style( "width:1.25sh;height:0.5857sh;center:0px;top:0.160sh;" ).AppendTo( this );
        }

        public void SetMenu ( MainMenu menu )
        {
            this.menu = menu;
        }
    }
    
    public class PageTitle : Rect
    {
        Tiles.Tile backButton;
        Page page;

        /// <summary>
        /// Lays out a micro back tile on the left and the title text beside it at 0.06 screen
        /// heights.
        /// </summary>
        public PageTitle ( string title, Page page )
        {
            Atlas mainMenu = Atlas.Get( "mainMenu" );

            Style( "height:0.1210sh;top:0.05sh;center:0px;" );
            backButton = new Tiles.Tile( Tiles.Tile.TileSize.micro ).Style( "left:0px;z-index:10;" ).AppendTo( this ) as Tiles.Tile;
            backButton.back.SetSprite( mainMenu["tile.back.back"], SpriteSetMode.textureOnly );

            new Label(new ScreenHeight(0.06f), TextAlign.left,TextVAlign.top,null).SetText(title,false).Style( "width:100%;top:0.023sh;left:0.12sh;" ).AppendTo( this );

            this.page = page;

            backButton.onTap += TapOnBack;
        }

        /// <summary>
        /// Pops the page that owns this title, which requires page.menu to be set, that is, the
        /// page was pushed.
        /// </summary>
        void TapOnBack ( Element pSender, Event pEvent )
        {
            page.menu.PopPage();
        }
    }
   
}

namespace DB.GUI.MainMenu.Tiles
{
    public class Languages : Tile
    {
        Atlas languageAtlas;

        /// <summary>
        /// Shows the current locale's flag and name, scaled by 0.8 and 0.9, and opens the language
        /// picker on tap.
        /// </summary>
        public Languages ()
            : base( TileSize.wide )
        {
            back.SetSprite( atlas["tile.back.language"], SpriteSetMode.textureOnly );

            // Locked here under languageSelect and unlocked in Remove.
            languageAtlas = Atlas.LockTemporary( "texture/gui/atlas/language/", "languageSelect" );

            string localization = Localization.prefix;
            TexturedRect localizationFlag = new TexturedRect().SetSprite( languageAtlas[localization + "_flag"]*0.8f, SpriteSetMode.textureAndSize ).Style( "center:0px;top:0px;" ).AppendTo( back ) as TexturedRect;
             TexturedRect localizationText = new TexturedRect().SetSprite( languageAtlas[localization + "_text"]*0.9f, SpriteSetMode.textureAndSize ).Style( "center:0px;bottom:0.01sh;" ).AppendTo( back ) as TexturedRect;

            onTap += tapAction;
        }

        /// <summary>
        /// Opens the picker with escape allowed; when a language is confirmed, PrepareToRestert is
        /// called with an empty callback.
        /// </summary>
        void tapAction ( Element pSender, Event pEvent )
        {
            new LanguageSelect( delegate( string local )
            {
                LanteTra.Application.PrepareToRestert( delegate
                {
                } );
            }, true );
        }

        public override void Remove ( )
        {
            base.Remove();
            Atlas.UnlockTemporary( "languageSelect" );
        }
    }

    public class CloudSaveButton : ButtonShared
    {
        public CloudSaveButton (Action tapAction)
            : base( Localization.GetString( "garage.burger.cloud.save" ), tapAction, TextureSprite.roundBig_Blue )
        {
            style = "width:0.34sh;";
            label.SetFontSize( new Unit( 0.045f, SUnit.screenHeight ) ).style = "top:0.0185sh;";
        }
    }

    /// <summary>
    /// Small tile that starts as a cloud icon with a title and, on the first tap, switches to the
    /// sync state, the time since the last cloud save and a save button.
    /// </summary>
    public class CloudSave : Tile
    { 
        private bool contentOpened;

        private TexturedRect icon;
        private TexturedRect titleHolder;

        private Element contentHolder;

        private Label stateLabel;
        private Label saveDelayTime;
        private CloudSaveButton saveButton;

        const float fadeTime = 0.3f;

        public CloudSave ()
            : base( TileSize.small )
        {
            back.SetSprite( atlas["tile.back.cloud"], SpriteSetMode.textureOnly );

            titleHolder = new TexturedRect().Style( "width:100%;height:0.0697sh;bottom:0sh;color:#000c;" ).AppendTo( back ) as TexturedRect;
            Element title = new Label( new ScreenHeight( 0.046f ), TextAlign.center, TextVAlign.top, null ).SetText( Localization.GetString("mainMenu.cloud.tile.title"), false ).Style( "width:100%;top:0.005sh;" ).AppendTo( titleHolder );

            icon = new TexturedRect().SetSprite( atlas["icon.cloud"],SpriteSetMode.textureAndSize ).Style( "center:0.006sh;middle:-0.028sh;" ).AppendTo( back ) as TexturedRect;

            contentHolder = new Rect().Style("width:100%;height:100%;").AppendTo(back).Hide();

            stateLabel = new Label( new ScreenHeight( 0.035f ), TextAlign.center, TextVAlign.top, null ).SetLineHeight(0.85f).SetText("",false).Style( "width:100%;height:0.05sh;center:0px;top:0.01sh;" ).AppendTo( contentHolder ) as Label;
            saveDelayTime = new Label( new ScreenHeight( 0.045f ), TextAlign.center, TextVAlign.top, null ).SetLineHeight( 0.85f ).Style( "width:85%;height:0.05sh;center:0px;top:0.05sh;color:#888;" ).AppendTo( contentHolder ) as Label;

            // Starts disabled, matching buttonEnabled's initial false, until Update finds the
            // cloud routine idle.
            saveButton = new CloudSaveButton( SaveToCLoud ).Disable().Style( "center:0px;top:0.15sh;" ).AppendTo( contentHolder ) as CloudSaveButton;

            // Sets the label once now; Update refreshes it only after the tile is opened.
            UpdateStateLabel( OwnerGarage.current.cloudState );

            // When cloud saving is not allowed the tile gets no tap handler and never opens;
            // instead every child is desaturated and darkened to 65%.
            if ( Social_Controller.active.cloudSaveAllow ) {
                onTap += TapAction;
            } else {
                EachChildren( ( Element e ) =>
                {
                    e.Render_Correction(RMode_Correction.saturation).saturation=0f;
                    e.color *= new Color(0.65f,0.65f,0.65f,1);
                }, true );
            }
        }

        /// <summary>
        /// Only the first tap opens the content; later taps do nothing here.
        /// </summary>
        void TapAction ( Element pSender, Event pEvent )
        {
            if ( !contentOpened ) {
                SwitchContent();
            }
        }

        /// <summary>
        /// The title and icon slide and fade out over fadeTime and are hidden by a timer once that
        /// ends, while the content fades in over 0.39 seconds.
        /// </summary>
        void SwitchContent ( )
        {
            contentOpened = true;
            titleHolder.Animate( fadeTime, new Animations.Bottom( -0.1f ), new Animations.Color( new Color( 0, 0, 0, 0 ) ) );
            icon.Animate( fadeTime, new Animations.Middle( -0.15f ), new Animations.Color( new Color( 0, 0, 0, 0 ) ) );
            new Timer( fadeTime, delegate { icon.Hide(); titleHolder.Hide(); }, "CloudSave.SwitchContent", false, null );
            contentHolder.FadeInRecursively( fadeTime + 0.09f );
        }

        public virtual void SaveToCLoud ( )
        {
            OwnerGarage.current.CloudSaveRequest();
        }

        private bool buttonEnabled;
        private CloudSincrinizationState cloudSaveState;

        /// <summary>
        /// Stores the state even for values that have no case, so Update does not keep retrying
        /// them; the label then keeps its previous text.
        /// </summary>
        private void UpdateStateLabel (CloudSincrinizationState cloudSaveState)
        {
            this.cloudSaveState = cloudSaveState;
            switch ( cloudSaveState )
            {                    
                case CloudSincrinizationState.updatingCloudData: stateLabel.SetText(Localization.GetString("garage.burger.cloud.state.check"),false); break;
                case CloudSincrinizationState.waitConflictResolve: stateLabel.SetText( Localization.GetString( "garage.burger.cloud.state.conflict" ), false ); break;
                case CloudSincrinizationState.upToDate: stateLabel.SetText( Localization.GetString( "garage.burger.cloud.state.actual" ), false ); break;
            }
        }

        /// <summary>
        /// Turns seconds into days, hours and minutes and drops the seconds: 90061 gives 1 day,
        /// then 3661 gives 1 hour, then 61 gives 1 minute, so "1 D  01h  01m". Zero days or hours
        /// are left out, so 86520 gives "1 D  02m".
        /// </summary>
        private string GetGameTimeString(int time)
        {
            int days = time / (24 * 3600);
            time = time % (24 * 3600);
            int hours = time / 3600;
            time = time % 3600;
            int minuts = time / 60;

            StringBuilder sb = new StringBuilder( 50 );

            if ( days > 0 )
                sb.Append( days ).Append( " D  " );

            if ( hours > 0 )
                sb.Append( hours.ToString( "00" ) ).Append( "h  " );

            sb.Append( minuts.ToString( "00" ) ).Append( "m" );

            return sb.ToString();
        }

        /// <summary>
        /// Starts at -1 so the first Update after opening always writes the delay text.
        /// </summary>
        int lastMinuts = -1;

        /// <summary>
        /// Does nothing until the tile is opened, then polls every update and touches the labels
        /// and the button only when their inputs change.
        /// </summary>
        public override void Update ( )
        {
            base.Update();

            if ( !contentOpened ) return;

            if ( OwnerGarage.current.cloudState != cloudSaveState ) {
                UpdateStateLabel( OwnerGarage.current.cloudState );
            }

            // Elapsed in-game time since the last cloud save, treated as seconds; the delay text
            // is rebuilt once per whole minute.
            int lastSave = Statistics.ingameTime - GameMetaData.cloudSave.lastCloudSave;
            int minut = lastSave / 60;

            if ( minut != lastMinuts ) {
                lastMinuts = minut;
                saveDelayTime.SetText( Localization.GetFormatetString("garage.burger.cloud.saveDesc", GetGameTimeString( lastSave ) ), false );
            }

            
            // The save button is enabled only while the cloud save routine is idle.
            bool enabled = Social_Controller.active.cloudSaveRoutine == CloudSaveRoutine.idle;

            if ( enabled != buttonEnabled ) {
                buttonEnabled = enabled;
                saveButton.Disable( !buttonEnabled );
            }
            
        }


    }//CloudSave

    public class LogoutButton : ButtonShared
    {
        private TexturedRect icon;

        /// <summary>
        /// Sets the label's font size and the button's width; any icon is added in
        /// CreateAdditionContent.
        /// </summary>
        public LogoutButton ( Action onTap )
            : base( Localization.GetString( "mainMenu.profile.logout" ), onTap, TextureSprite.roundBig_Blue )
        {
            label.SetFontSize( new Unit( 0.045f, SUnit.screenHeight ) ).Style( "top:0.0185sh;" );
            Style( "width:0.40sh;" );
        }

        protected override void CreateAdditionContent ( )
        {
            base.CreateAdditionContent();
            // For Play Services sign-ins only, an icon is added at the left and the label is
            // shifted right by 0.02 screen heights to make room for it.
            if ( ProfileMeneger.currentAuthentification.method == AuthType.playService ) {
                icon = new TexturedRect().SetSprite( Atlas.Get( "mainMenu" )["icon.googlePlay"], SpriteSetMode.textureAndSize ).Style( "middle:0px;left:0.01sh;" ).AppendTo( this ) as TexturedRect;
                label.left = new ScreenHeight( 0.02f );
            }
        }
    }//LogoutButton
}
