/*
 * A small main-menu tile that, when tapped, shares a bundled picture with localized invitation
 * text. It draws a background, a dark header strip with a title along the bottom and a centred
 * icon. It hooks Share to onTap, and Share hands straight over to the method that writes the image
 * to disk and opens the share sheet.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using Font = LanteTra.UI.Font;

namespace DB.GUI.MainMenu.Tiles
{
	public class Invite : Tile
	{
		public Invite() : base(Tile.TileSize.small)
		{
			back.SetSprite(atlas["tile.back.share"]);

			Element header		= new TexturedRect().Style("width:100%;height:0.0697sh;bottom:0px;color:#000c;").AppendTo(back);
			Element headerLabel	= new Label(new ScreenHeight(0.046f), Font.TextAlign.center, Font.TextVAlign.top).SetText(Localization.GetString("mainMenu.invite.tile.title")).Style("width:100%;top:0.005sh;").AppendTo(header);

			Element iteam		= new TexturedRect().SetSprite( atlas["icon.share"], SpriteSetMode.textureAndSize).Style("center:0.006sh;middle:-0.028sh;").AppendTo(back);

			// Every tap runs the whole export-and-share sequence again.
			onTap += Share;
		}


		
		private void Share(Element pSender, LanteTra.UI.Event pEvent)
		{

			AndroidShare_PremissionGranted();
		}

		private void AndroidShare_PremissionGranted()
		{
			// The image goes under a fixed name in the app's temporary cache folder, so each share
			// deletes and rewrites the file from the previous one.
			string dateForShare = System.IO.Path.Combine(UnityEngine.Application.temporaryCachePath, "shareImage.png");

			if (System.IO.File.Exists(dateForShare))
			{
				System.IO.File.Delete(dateForShare);
			}
			Texture2D sharePic = Resources.Load<Texture2D>("sharePicture");
			byte[] bytes = sharePic.EncodeToPNG();
			System.IO.File.WriteAllBytes(dateForShare, bytes);

			// The message text is the localized invite string followed by a store link on a new
			// line.
			new NativeShare()
				.AddFile( dateForShare )
				.SetSubject( LanteTra.Localization.GetString("mainMenu.invite.subject") )
				.SetText( LanteTra.Localization.GetString("mainMenu.invite.text") + "\nhttps://play.google.com/store/apps/details?id=com.PriviTo.DragBattle&referrer=utm_source%3Dviral%26utm_medium%3Dphoto" )
				.Share();
		}
	}
}
