/*
 * Settings page with the audio and cash tiles placed 0.207 screen heights on either side of
 * center, and a title whose back button returns to the previous page.
 */
using System.Text;
using DB.Environments;
using LanteTra;
using LanteTra.UI;
using DB.GUI.MainMenu.Tiles.Settinings;

namespace DB.GUI.MainMenu.Pages
{
    public class Settings : Page
    {
        public Settings (  )
        {
            new Tiles.Settinings.Audio().Style( "top:0px;center:-0.207sh;" ).AppendTo( container );
            new Cash().Style( "top:0px;center:0.207sh;" ).AppendTo( container );

            new PageTitle( Localization.GetString( "mainMenu.settings.tile.title" ), this ).Style( "width:0.835sh;" ).AppendTo( this );
        }

    }
}
