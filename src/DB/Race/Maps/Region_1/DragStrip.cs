/*
 * Sets up the drag strip map. Once the base class has loaded the scene, MapAssetPrepare gives
 * every asphalt piece one shared material with a flat mirror reflection, and Remove tears the
 * mirror down after the base cleanup. The other overrides answer fixed layout questions for two
 * lanes, indexed 0 and 1: lane positions, warm-up spots and the start animation set.
 */
using UnityEngine;
using System.Collections.Generic;
using LanteTra.DataProcess;
using DB.Race;
using DB.Environments;
using DB.GUI.Cameras;
using LanteTra.Tools.Unity;


namespace DB.Race.Maps.Region_1
{
	public class DragStrip : Map
	{
		private FlatMirror flatMirror;

		public DragStrip() : base(MapID.region_1_DragStrip)
		{
			this.assetName = "map_dragstrip";
		}

		public override void MapAssetPrepare(LanteTra.BundleDescriptor bundle)
		{
			// The base call must come first, since it fills environment, whose sceneGO and camera
			// are used below.
			base.MapAssetPrepare(bundle);
			var sceneGo = environment.sceneGO;
			var asphaltRoot = sceneGo.transform.Find("asphalt_all");
			var mat = new Material(Shader.Find("dbm/map/dragstrip/asphalt"));
			var asphalt = bundle.GetObject<Texture2D>("resources/asphalt");
			var asphaltBlur = bundle.GetObject<Texture2D>("resources/asphalt_blur");
			var mask = bundle.GetObject<Texture2D>("resources/asphalt_mask");
			asphalt.filterMode = FilterMode.Trilinear;
			mask.filterMode = FilterMode.Trilinear;
			mat.SetTexture("_MainTex", asphalt);
			mat.SetTexture("_MainTexB", asphaltBlur);
			mat.SetTexture("_Mask", mask);
			mat.SetTextureScale("_MainTex", new Vector2(8, 10));
			mat.SetTextureScale("_Mask", new Vector2(12, 12));
			// Each direct child of asphalt_all gets the same material instance, so the texture and
			// reflection settings apply to all of them at once.
			foreach (Transform t in asphaltRoot)
				t.gameObject.GetComponent<Renderer>().sharedMaterial = mat;
			flatMirror = new FlatMirror(2, 1, 2);
			flatMirror.SetLayerMask(18432);
			flatMirror.SetMirrorPlane(new Plane(Vector3.up, 0));
			// The mirror reflects about the ground plane y = 0, and its first mip level becomes
			// the material's reflection texture.
			mat.SetTexture("_FlatMirrorReflect", flatMirror.mipLevels [0]);
			flatMirror.SetViewCamera(environment.GetCamera());
		}

		public override void Remove()
		{
			base.Remove();
			// No mirror when the race is taken down before its scene was prepared.
			if (this.flatMirror != null)
				this.flatMirror.Remove();
		}

		public override PathPoint GetPathPoint(int index, float distance)
		{
			var p =  new PathPoint();
			p.forward = Vector3.forward;
			p.position.z = distance;
			// Lane 0 sits at x = 4 and lane 1 at x = -4, with z equal to the travelled distance;
			// any other index keeps x at 0.
			switch (index)
			{
			case 0:
				p.position.x = (float)4.0;
				break;
			case 1:
				p.position.x = (float)-4.0;
				break;
			}

			return p;
		}

		public override PathPoint GetHeatingPlace(int index)
		{
			var p = new PathPoint();
			p.forward = Vector3.forward;

			switch (index)
			{
			case 0:
				p.position = new Vector3(3.22f,0.96f,-54.5f);
				break;
			case 1:
				p.position = new Vector3(-3.9f,0.93f,-55.6f);
				break;
			}
			return p;
		}

		public override AnimationSet GetStartAnimation()
		{
			var a = new AnimationSet();
			a.SetCameraAnimation("camera_animation/startPosition/official/variant.0");
			a.SetCarAnimations("car_animation/startPosition/official/variant.0.player", "car_animation/startPosition/official/variant.0.opponent", true);
			return a;
		}
	}
}
