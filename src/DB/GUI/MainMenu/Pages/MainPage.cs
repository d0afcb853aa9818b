/*
 * Builds the menu's first page: five tiles placed at the corners and bottom middle of the page
 * container, plus a button outside the container that leaves the menu. The settings tile pushes a
 * Settings page onto the menu. The button removes the whole menu, which also calls its onClosed
 * callback.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;
using DB.GUI.MainMenu.Tiles;
using Event = LanteTra.UI.Event;

namespace DB.GUI.MainMenu.Pages
{
    public class MainPage : Page
    {
        public MainPage ()
        {
           
            new Profile().Style("top:0px;left:0px;").AppendTo(container);
            new Languages().Style("top:0px;right:0px;").AppendTo(container);
            new Tiles.Settinings.MainTile().Style("bottom:0px;left:0px;").AppendTo(container).OnTap(OpenSettings);
            new CloudSave().Style("bottom:0px;center:0px;").AppendTo(container);
            new Invite().Style("bottom:0px;right:0px;").AppendTo(container);

            new ToGarage( GoToGarage ).Style( "bottom:0.05sh;center:0.36sh;" ).AppendTo( this );
        }

        /// <summary>
        /// Uses menu, which PushPage has set by the time the button can be tapped.
        /// </summary>
        private void GoToGarage ( )
        {
            menu.Remove();
        }

        void OpenSettings ( Element sender, Event evnt )
        {
            menu.PushPage( new Settings() );
        }

        public class ToGarage : ButtonShared
        {
            public ToGarage ( System.Action onTap )
                : base( Localization.GetString( "mainMenu.toGarage" ), onTap, TextureSprite.roundBig_Blue )
            {
                label.SetFontSize( new Unit( 0.05f, SUnit.screenHeight ) ).Style( "top:0.022sh;" );
                Style( "width:0.50sh;height:0.11sh;" );
            }
        }

    }
}
