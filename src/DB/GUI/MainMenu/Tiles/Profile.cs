/*
 * A wide main-menu tile showing the signed-in player's avatar, user name and player ID, with a
 * logout button. The values are read once in the constructor from the current authentication
 * result and the social platform's local user, so the tile does not update if they change later.
 */
using UnityEngine;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using LanteTra.Develop;
using UnityEngine.SocialPlatforms;
using Font = LanteTra.UI.Font;

namespace DB.GUI.MainMenu.Tiles
{
	public class Profile : Tile
	{
		private LanteTra.UI.TexturedRect	avatar;


		public Profile() : base(Tile.TileSize.wide)
		{
			back.Style("color:#16171b;");

			AuthResult auth = ProfileMeneger.currentAuthentification;
			ILocalUser localUser = Social_Controller.localUser;

			avatar	= new LanteTra.UI.TexturedRect().Style("width:0.1710sh;height:0.1710sh;top:0.0092sh;left:0.0092sh;").AppendTo(back) as LanteTra.UI.TexturedRect;
			// Falls back to the placeholder sprite from the mainMenu atlas when no avatar texture
			// has been loaded.
			LanteTra.UI.TexturedRect avatarElement = Social_Controller.localPlayerAvatar == null ? avatar.SetSprite(Atlas.Get("mainMenu")["avatar.unknown"]) : avatar.SetTexture(Social_Controller.localPlayerAvatar);

			LanteTra.UI.Label name = new Label(new ScreenHeight(0.055f), Font.TextAlign.left, Font.TextVAlign.top, null).SetText(localUser.userName).Style("width:0.3815sh;height:0.07sh;right:0px;color:#e1e1e1;top:0.01sh;").AppendTo(back) as Label;
			LanteTra.UI.Label id = new Label(new ScreenHeight(0.033f), Font.TextAlign.left, Font.TextVAlign.top, null).SetText("ID:" + auth.playerID).Style("width:0.3815sh;height:0.07sh;right:0px;color:#bbb;top:0.07sh;").AppendTo(back) as Label;

			LogoutButton logout = new LogoutButton(Logout).Style("bottom:0.01sh;right:0.01sh;").AppendTo(back) as LogoutButton;
		}




		private void Logout()
		{
			LanteTra.Develop.DevTools.Report("Logout ", string.Empty, LanteTra.Develop.ReportLevel.warning);
	
			ProfileMeneger.Logout();
			// The restart preparation is queued until after the current update instead of running
			// inside the tap handler, and it gets an empty completion callback.
			LanteTra.Application.ExecuteAfterUpdate(delegate { LanteTra.Application.PrepareToRestert(delegate { }); });
		}
	}
}
