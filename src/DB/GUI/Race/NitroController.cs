/*
 * Draws a circular nitro gauge with a hold-to-boost button for one car and keeps it in step with
 * the car's engine. The constructor builds a ring mesh whose vertex data lets a custom shader fill
 * it by charge. It also subscribes to the engine's nitro status event and hooks the button's
 * touch. Touch down starts nitro on both engine and control, and the end of that same touch stops
 * it. Update copies the engine's normalized charge into the shader when it changes, and feeds the
 * shader a delayed value from an eight-slot history so recent drops can be drawn as a trailing
 * band.
 */
using System.Collections.Generic;
using UnityEngine;
using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using LanteTra.UI.Font;
using DB.Physic.Car;

namespace DB.GUI.Race
{
	public class NitroController : LanteTra.UI.Rect
	{
		private TexturedRect buttonHolder;
		private TexturedRect nitro_icon;
		private CarPhysic targetCar;
		private Material inticatorMaterial;

		/// <summary>
		/// Ring buffer of the last eight per-frame charge values. It starts full, so no trail shows
		/// at first.
		/// </summary>
		private float[] chargeHistory;
		private int historyIndex;
		private float currentCharge;

		/// <summary>
		/// Set while a finger holds the button; other touches are ignored until that finger lifts.
		/// </summary>
		private bool buisy = false;
		private bool needUpdateHistory = false;

		public NitroController(CarPhysic targetCar, LanteTra.UI.Element parent)
		{
			Style("height:50%;width:0.25sh;left:0.12sh;bottom:0.02sh;").SetName("Nitro controller").AppendTo(parent);
			
			Atlas atlas = Atlas.Get("race");

			buttonHolder = new TexturedRect().SetSprite(atlas["nitro_back"], SpriteSetMode.textureAndSize).Style("bottom:0.2171sh;center:0px;").AppendTo(this) as TexturedRect;
			this.targetCar  = targetCar;
			
			buttonHolder.OnFingerDown(FingerDown);
			targetCar.engine.onNitroStatusChange += NitroStatusChanged;

			float screenHeight = LanteTra.UI.GUI.screenHeight;

			currentCharge = 1.0f;
			chargeHistory = new float[]{1.0f,1.0f,1.0f,1.0f,1.0f,1.0f,1.0f,1.0f};

			nitro_icon = new TexturedRect().SetSprite(atlas["nitro_icon"], SpriteSetMode.textureAndSize).Style("center:0px;middle:0px;").AppendTo(buttonHolder) as TexturedRect;

			Mesh mesh = new Mesh();

			MeshElement indicator = new MeshElement(mesh, false)
				.Style("middle:0.0px;center:0px;")
				.AppendTo(buttonHolder) as MeshElement;

			// 251 vertex pairs and 250 quads, so 502 vertices and 1500 triangle indices.
			int segments = 250;

			Vector3[] vert = new Vector3[(segments+1)*2];
			int[] tri = new int[segments * 6];
			Vector2[] uv = new Vector2[vert.Length];
			Color[] color = new Color[vert.Length];

			// Outer and inner radii in pixels; at a screen height of 1000 these are 95 and 72.7.
			float r = screenHeight * 0.095f;
			float ir = r - screenHeight * 0.0223f;

			AtlasSprite sEmpty = atlas["nitro_empty"];
			AtlasSprite sFull = atlas["nitro_full"];

			Vector2 uvEmpty = new Vector2(sEmpty.uv.left, sEmpty.uv.top);
			Vector2 uvFull = new Vector2(sEmpty.uv.right, sEmpty.uv.bottom);

			inticatorMaterial = indicator.GetCurrentMaterial();

			inticatorMaterial.SetTexture("_MainTex", sEmpty.texture);
			inticatorMaterial.shader = Shader.Find("DB/UI/nitroIndicator");
			inticatorMaterial.SetFloat("_nitroCharge", 1.0f );

			// Atlas shift from the empty sprite to the full one, handed to the shader as
			// _DB_offset.
			float offsetU = sFull.uv.left - sEmpty.uv.left;
			float offsetV = sFull.uv.top - sEmpty.uv.top;
			
			inticatorMaterial.SetVector("_DB_offset", new Vector4(offsetU,offsetV));
			
			
			for(int i=0; i<=segments; i++)
			{				
				float s = (float)i / (float)segments;
				
				// Starts at -π/2 and sweeps one full turn; at i = 125, s is 0.5 and the angle is
				// about π/2. The last pair repeats the first position, so the ring closes.
				float angle = 6.2831f * s - 1.5707f;

				int index = i*2;
				
				vert[ index ] = new Vector3( Mathf.Cos(angle) * r, Mathf.Sin(angle) * r, 0 );
				vert[ index+1 ] = new Vector3( Mathf.Cos(angle) * ir, Mathf.Sin(angle) * ir, 0 );

				float x = Mathf.Lerp(uvEmpty.x,uvFull.x, s);

				uv [ index ] = new Vector2(x, uvEmpty.y);
				uv [ index+1 ] = new Vector2(x, uvFull.y);

				// The red channel holds s, from 0 at the start of the ring to 1 at its end, which
				// gives the shader each vertex's position along the gauge.
				color[index] = new UnityEngine.Color(s,0,0);
				color[index+1] = new UnityEngine.Color(s,0,0);

				if (i == 0)
				{
					continue;
				}
				
				// Each step adds the quad between the previous pair and this one as two triangles;
				// for i = 1 the indices are 1,0,2 and 1,2,3.
				int t = (i-1) * 6;
				tri [ t ]     = index - 1;
				tri [ t + 1 ] = index - 2;
				tri [ t + 2 ] = index;

				tri [ t + 3 ] = index - 1;
				tri [ t + 4 ] = index;
				tri [ t + 5 ] = index + 1;
			}
			
			mesh.vertices = vert;
			mesh.triangles = tri;
			mesh.uv = uv;
			mesh.colors = color;
			mesh.RecalculateBounds ();
		}

		/// <summary>
		/// The end handler is attached to this touch's own state, so only the finger that started
		/// nitro stops it.
		/// </summary>
		private void FingerDown(LanteTra.UI.Element sender, LanteTra.UI.Event evnt)
		{
			if (buisy) { return; }
			buisy = true;

			var touchState = evnt.touchState;

			targetCar.engine.EnableNitro ();
			targetCar.control.nitroEnabled = true;

			touchState.onEnded += (FingerTouchState t) => 
			{
				buisy = false;
				targetCar.control.nitroEnabled = false;
				targetCar.engine.DisableNitro ();
			};
		}

		/// <summary>
		/// Pushes the charge at once when nitro turns off, without waiting for Update.
		/// </summary>
		private void NitroStatusChanged(bool status)
		{
			if ( status == false )
			{
				inticatorMaterial.SetFloat("_nitroCharge", targetCar.engine.nitroNormalCharge);
			}
		}

		public override void Update ()
		{
			base.Update ();

			if(targetCar.engine.nitroNormalCharge != currentCharge)
			{
				currentCharge = targetCar.engine.nitroNormalCharge;
				inticatorMaterial.SetFloat("_nitroCharge", currentCharge);
			}

			// After the write and advance, historyIndex points at the oldest entry, the value from
			// eight frames back. If charge drops from 1.0 to 0.9, _nitroHistory is 1.0 on that
			// frame and the six after it; on the next frame the oldest entry is 0.9, so it is set
			// once to -0.5.
			chargeHistory[historyIndex] = currentCharge;
			++historyIndex;

			if (historyIndex >= chargeHistory.Length)
			{
				historyIndex = 0;
			}

			if (chargeHistory[historyIndex]!=currentCharge)
			{
				needUpdateHistory = true;
				inticatorMaterial.SetFloat("_nitroHistory", chargeHistory[historyIndex]);
			}
			else if (needUpdateHistory)
			{
				inticatorMaterial.SetFloat("_nitroHistory", -0.5f);
				needUpdateHistory = false;
			}
		}

		/// <summary>
		/// Shows the gauge full and sets history to 0.0 without touching currentCharge or the
		/// buffer; returns this for chaining.
		/// </summary>
		public NitroController Reset()
		{
			inticatorMaterial.SetFloat("_nitroCharge", 1.0f);
			inticatorMaterial.SetFloat("_nitroHistory", 0.0f);
			return this;
		}

		public override void Remove ()
		{
			base.Remove();
		}
	}
}
