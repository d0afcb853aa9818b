/*
 * A full-screen overlay that shows the garage snapshot desaturated under a tiled screen pattern,
 * with one preview card per studio. Picking a non-XR studio switches the environment to it
 * directly. Picking "AR" or "XR_Simple" first checks Android camera permission. Without it, a
 * message box is shown, and closing it requests permission, which re-runs the selection when
 * granted.
 */
using LanteTra;
using DB.GUI.Popup;
using LanteTra.UI;
using UnityEngine;

namespace DB.Environments.PhotoStudio
{
	public class StudioSelector : TexturedRect
	{
		private readonly StudioEnvironment lobbyEnv;

		private StudioPreview[] previews;

		public StudioSelector(StudioEnvironment lobbyEnv, RenderTexture garageSnapshot)
		{
			this.lobbyEnv = lobbyEnv;

			BaseInit();
			CreateBackground(garageSnapshot);
			CreatePreviews();
		}

		void BaseInit()
		{
			this.Style("width:100%;height:100%;z-index:50;");
			// Attached to the GUI root on creation, at z-index 50, so it covers the studio until
			// hidden.
			AppendToRoot();
		}

		void CreateBackground(Texture garageSnapshot)
		{
			Atlas atlas = Atlas.Get("shared");

			// The snapshot texture is drawn with saturation correction and alpha smoothstep.
			this.SetTexture(garageSnapshot)
				.Render_Correction(RMode_Correction.saturation)
				.SetAlphaSmoothStep();

			AtlasSprite screenShader = atlas["screen.shader"];

			// IgnoreEvents lets taps pass through the pattern layer to the preview cards.
			var background = new TileTextureRect()
				.SetTexture(screenShader.texture, screenShader.uv, new Vector2(100f, 70f))
				.Style("width:100%;height:100%;z-index:10;color:#fffe;")
				.IgnoreEvents(true)
				.AppendTo(this)
				.SetName("Background") as TileTextureRect;
		}

		void CreatePreviews()
		{
			this.previews = new StudioPreview[]{
				new StudioPreview("AR", StudioSelected),
				new StudioPreview("Garage", StudioSelected),
				new StudioPreview("Port", StudioSelected),
			};

			for (int i =0;i < previews.Length;i++) {
				StudioPreview p = this.previews[i];

				p.middle = new ScreenHeight(0);
				// Card centers are (i-1)*0.4sh, so -0.4, 0 and 0.4sh from the middle.
				p.center = new ScreenHeight((i-1)*0.4f);
				p.AppendTo(this);
			}
		}

		void StudioSelected(string studioName)
		{
			Debug.Log("Stodio selected "+studioName);

			// "XR_Simple" is checked too, though only "AR" is offered here.
			if(studioName == "AR" || studioName == "XR_Simple")
			{
				StartXRStudiuoAndrid(studioName);
			}
			else
				lobbyEnv.SwitchToStudio(studioName);
		}

		void StartXRStudiuoAndrid(string studioName)
		{
			// With permission already granted, switching is immediate and no popup is shown.
			if(UniAndroidPermission.IsPermitted(AndroidPermission.CAMERA))
			{
				lobbyEnv.SwitchToStudio(studioName);
			}
			else
			{
				new MessageBox(Localization.GetString("popup.title.attention"),
				               Localization.GetString("arCamera.permission.text"))
					.BindCloseAction(()=>{ RequestCameraPermission(studioName); });
			}
		}

		void RequestCameraPermission(string studioName)
		{
			// The grant callback calls StudioSelected again, which re-checks permission. The other
			// two callbacks are null, so a refusal leaves the selector as it was.
			UniAndroidPermission.RequestPermission(
				AndroidPermission.CAMERA,
				()=>{ StudioSelected(studioName); },
				null,
				null
			);
		}
	}
}
