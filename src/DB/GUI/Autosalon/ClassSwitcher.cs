/*
 * Shows the full-screen car class picker. It tiles a shared shading texture across the screen,
 * freezes the 3D view behind it by capturing the camera image and stopping the camera's rendering,
 * and lays out six ClassHolder tiles in two rows of three. A tile gets a sale badge when the
 * environment reports sales for its class, and tapping the tile opens that class's car list.
 * Remove restarts the rendering that the constructor stopped.
 */
using LanteTra.UI;
using UnityEngine;
using Environments = DB.Environments;

namespace DB.GUI.Autosalon
{
	public class ClassSwitcher:TileTextureRect
	{
		Environments.Autosalon environment;
		
		TexturedRect freezeBack;
		
		TexturedRect[] switchers;
		
		public ClassSwitcher(Environments.Autosalon environment){
			this.environment = environment;
			
			Atlas atlasShared = Atlas.Get("shared");
			AtlasSprite ts = atlasShared["screen.shader"];
			SetTexture(ts.texture, ts.uv,new Vector2(100,70)).Style("width:100%;height:100%;z-index:50;").AppendToRoot();
			
			//freeze bg
			MainGameCamera camera = this.environment.GetCamera();
			
			if(camera!=null){
				RenderTexture texture = camera.CaptureScreenAndStopRendering();
				freezeBack = new TexturedRect().SetTexture(texture)
					.Style("width:100%;height:100%;pixel-correction:1;z-index:-50;")
					.Render_Correction(RMode_Correction.alphaSmoothStep)
					.SetAlphaSmoothStep(-1,-1) as TexturedRect;
				
				freezeBack.AppendTo(this);
			}
			

			
			switchers = new TexturedRect[6];
			
			// The array is indexed by tile number, so it must keep the same length as switchers;
			// the last two entries are placeholders of the undefined class.
			Cars.CarClass[] classes = new Cars.CarClass[]{Cars.CarClass.A,Cars.CarClass.B,Cars.CarClass.C,Cars.CarClass.D,Cars.CarClass.undefined,Cars.CarClass.undefined};
			
			for(int i=0;i<switchers.Length;i++){
				ClassHolder switcher = new ClassHolder(i);
				
				// Integer division i/3 gives the row and i%3 gives the column. For example, tile 4
				// lands at top 0.171+0.3815 = 0.5525sh with center 0.
				switcher.top = new Unit(i/3*0.3815f+0.171f,SUnit.screenHeight);
				switcher.center = new Unit((-1 + i%3)*0.3815f,SUnit.screenHeight);
				switcher.AppendTo(this);
				
				if(this.environment.HaveSalesForClass(classes[i])){
					switcher.EnableSales();
				}

				int iter = i;
				switcher.OnTap((sender,evnt)=>{
					// Only tiles 0 to 3 open a list; tiles 4 and 5, which map to the undefined
					// class, ignore taps.
					if(iter>3){return;}
					this.environment.ShowCarList(classes[iter]);
				});
			}
		}
		
		public override void Remove ()
		{
			base.Remove ();
			
			// Like the constructor, this tolerates a missing camera.
			MainGameCamera camera = environment.GetCamera();
			if(camera!=null){
				camera.ContinueRendering();
			}
		}

	}
}
