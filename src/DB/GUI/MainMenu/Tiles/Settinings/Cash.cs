/*
 * A tall settings tile that shows how much disk the asset cache uses, as a ring gauge and a
 * megabyte figure, with a button to clear it. The constructor reads the cache sizes, draws the
 * ring through CreateMesh with the used fraction, and adds the labels and ClearCashButton. That
 * button opens ClearNotification. Confirming there saves progress and closes the application
 * through the restart preparation, while cancel or Escape only removes the popup.
 */
using System;
using UnityEngine;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Advanced;
using Font = LanteTra.UI.Font;

namespace DB.GUI.MainMenu.Tiles.Settinings
{
	public class Cash : Tile
	{
		public Cash() : base(Tile.TileSize.tall)
		{
			back.SetSprite(atlas["tile.back.cach"]);

			Element header		= new TexturedRect().Style("width:100%;height:0.0697sh;top:0px;color:#000c;").AppendTo(back);
			Element headerLabel	= new Label(new ScreenHeight(0.046f), Font.TextAlign.center, Font.TextVAlign.top).SetText(Localization.GetString("mainMenu.settings.cach.title")).Style("width:100%;top:0.005sh;").AppendTo(header);

			long occupiedSpace = Caching.spaceOccupied;
			long availableSpace = Caching.maximumAvailableDiskSpace;
			// Any free-space figure above 1 GiB (1073741824 bytes) is replaced by 512 MiB before
			// the ratio is taken.
			if (availableSpace > 1073741824)
				availableSpace = 536870912;
			// Converts bytes to MiB for display; 5242880 bytes becomes 5.0 and prints as "5.0 MB".
			float casheMB = occupiedSpace / 1048576f;

			// Used fraction = occupied / (occupied + available). For example, 256 MiB used with
			// available capped at 512 MiB gives 256/768 ≈ 0.33. If both sizes are zero, the float
			// division gives NaN.
			CreateMesh((float)occupiedSpace / (float)(occupiedSpace + availableSpace));

			new LanteTra.UI.Label(new Unit(0.03f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top).SetText(Localization.GetString("garage.burger.cash.used")).SDF_SetThreshold(0.1f, 0.5f).Style("width:100%;height:0.05sh;top:0.20sh;color:#ccc;").AppendTo(back);
			new LanteTra.UI.Label(new Unit(0.065f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top).SDF_SetThreshold(0.04f, 0.5f).SetText(casheMB.ToString("0.0") + " MB").SDF_SetThreshold(0.1f, 0.5f).Style("width:100%;height:0.05sh;top:0.22sh;").AppendTo(back);

			new ClearCashButton().Style("center:0px;bottom:0.007sh;").AppendTo(back);



		}


		private UnityEngine.Material	inticatorMaterial;

		/// <summary>
		/// Builds a flat ring of 160 quads between an outer radius of 0.142 screen heights and an
		/// inner radius 0.0286 smaller. It maps the empty-gauge sprite along the ring and passes
		/// the progress value and the UV offset to the full-gauge sprite as shader parameters.
		/// </summary>
		private void CreateMesh(float occupiedSpace)
		{
			float		screenH	 = LanteTra.UI.GUI.screenHeight;

			Mesh		mesh_;
			MeshElement mesh	 = new MeshElement(mesh_ = new Mesh()).Style("middle:-0.017sh;center:0px;").AppendTo(back) as MeshElement;

			int			segments = 32 * 5;
			Vector3[]	vertices = new Vector3[(segments + 1) * 2];
			int[]		tries	 = new int[segments * 6];
			Vector2[]	uvs		 = new UnityEngine.Vector2[vertices.Length];
			Color[]		colors	 = new Color[vertices.Length];

			float		r		 = screenH * 0.142f;
			float		ri		 = r - screenH * 0.0286f;

			AtlasSprite background = atlas["caching.space.empty"];
			AtlasSprite foreground = atlas["caching.space.full"];

			Vector2 uvStart		 = new Vector2(background.uv.left, background.uv.top);
			Vector2 uvEnd		 = new Vector2(background.uv.right, background.uv.bottom);

			inticatorMaterial = mesh.GetCurrentMaterial();
			inticatorMaterial.SetTexture("_MainTex", background.texture);
			inticatorMaterial.shader = Shader.Find("DB/UI/radial_Progress");
			inticatorMaterial.SetFloat("_progress", occupiedSpace);

			float	fu = foreground.uv.left - background.uv.left;
			float	fv = foreground.uv.top - background.uv.top;

			inticatorMaterial.SetVector("_DB_offset", new Vector4(fu, fv));

			for (int i = 0; i <= segments; i++)
			{
				// a runs from 0 to 1 around the ring. The angle is about 2π times a, shifted back
				// by about π/2, so the first and last vertex pairs land on almost the same point.
				float a = (float)i / segments;
				float f = 6.2831f * a - 1.5707f;

				int ind = i*2;
				vertices[ind]   = new UnityEngine.Vector3(Mathf.Cos(f) * r,  Mathf.Sin(f) * r,  0);
				vertices[ind+1] = new UnityEngine.Vector3(Mathf.Cos(f) * ri, Mathf.Sin(f) * ri, 0);

				float u = Mathf.Lerp(uvStart.x, uvEnd.x, a);
				uvs [ind]	= new Vector2(u, uvStart.y);
				uvs [ind+1] = new Vector2(u, uvEnd.y);

				// The red channel holds the same 0-to-1 position, so each vertex tells the shader
				// how far along the ring it lies.
				colors[ind] = new Color(a, 0f, 0f);
				colors[ind+1] = new Color(a, 0f, 0f);

				if (i > 0)
				{
					// Each step joins the previous pair (outer ind-2, inner ind-1) and the current
					// pair into two triangles. For i=1, ind=2, and the six entries are 1,0,2 and
					// 1,2,3.
					int ind1 = (i-1)*6;
					tries[ind1 + 0] = ind - 1; tries[ind1 + 1] = ind - 2; 	tries[ind1 + 2] = ind;
					tries[ind1 + 3] = ind - 1; tries[ind1 + 4] = ind; 		tries[ind1 + 5] = ind + 1;
				}
			}

			mesh_.vertices		= vertices;
			mesh_.triangles		= tries;
			mesh_.uv			= uvs;
			mesh_.colors		= colors;

			mesh_.RecalculateBounds();
		}

	}

	public class ClearCashButton : ButtonShared
	{
		public ClearCashButton() : base(string.Empty, TapAction, ButtonShared.TextureSprite.roundBig_Blue)
		{
			this.SetLabelText(LanteTra.Localization.GetString("garage.burger.cash.clear"));
			style = "width:0.3618sh;height:0.1052sh;";

			label.SetFontSize(new Unit(0.05f, SUnit.screenHeight)).style = "top:0.017sh;";
		}

		private static void TapAction()
		{
			new ClearNotification();
		}
	}


	public class ClearNotification : NotificatorBase
	{
		public static ClearNotification current;
		private bool handlerBinded = false;

		public ClearNotification() : base(LanteTra.Localization.GetString("garage.burger.cashing.notification.title"), LanteTra.Localization.GetString("garage.burger.cashing.notification.text"), true)
		{
			new LanteTra.UI.Label(new Unit(0.045f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.middle).SetText(LanteTra.Localization.GetString("painting.notification.buy.or")).Style("width:0.082sh;height:0.04sh;center:0px;top:0.295sh;color:#ccc;").AppendTo(_container);

			current = this;

			new NotificationButtonBlue(LanteTra.Localization.GetString("garage.burger.cashing.notification.clear"), Clear).Style("left:0.02sh;bottom:0.0197sh;").AppendTo(_container);
			new NotificationButtonBlue(LanteTra.Localization.GetString("garage.burger.cashing.notification.cansel"), Cansel).Style("right:0.02sh;bottom:0.0197sh;").AppendTo(_container);

			   handlerBinded = true;
			   // This handler is pushed on top of the one from the base constructor. It clears
			   // handlerBinded before closing, so Remove then skips popping it.
			   LanteTra.Environment.current.PushEscapeAction(delegate() { handlerBinded = false; Close(); return false; });
		}

		private void Clear()
		{
			GameProgress.ImmediatelySave();

			// Progress is saved now and again inside the restart callback, which runs two update
			// passes later.
			LanteTra.Application.ExecuteAfterUpdate(delegate 
			{	
				LanteTra.Application.ExecuteAfterUpdate(delegate 
				{
					LanteTra.Application.PrepareToRestert(delegate 
					{ 
						GameProgress.ImmediatelySave();
						LanteTra.Application.Close(); //перезапуск       		
					}); 
				});
			});
		}

		private void Cansel()
		{
			Close();
		}

		public override void Remove()
		{
			if (handlerBinded) LanteTra.Environment.current.PopEscapeAction(); //Убираем обработчик кнопки ESC если попап был закрыт не им.
			base.Remove();
			current = null;
		}
	}
}
