/*
 * Sets up the illegal street map the same way as the drag strip, but with a single road renderer,
 * a detail texture taken from Resources and map light data parsed from a JSON text asset in the
 * bundle. Its start animation depends on the drag race mode, so the race must be set before
 * GetStartAnimation is called. Lanes lie at x = ±2.11, and the warm-up places sit past z = 220.
 */
using System.Collections.Generic;
using DB.Environments;
using DB.GUI.Cameras;
using LanteTra.DataProcess;
using LanteTra.Tools.Unity;
using UnityEngine;

namespace DB.Race.Maps.Region_1
{
	public class Illegal : Map
	{
		private FlatMirror flatMirror;

		public Illegal() : base(MapID.region_1_Illegal)
		{
			this.assetName = "map_illegal";
		}

		public override void MapAssetPrepare(LanteTra.BundleDescriptor bundle)
		{
			base.MapAssetPrepare(bundle);

			var renderers = environment.sceneGO.GetComponentsInChildren<Renderer>();
			var sceneGO = environment.sceneGO;
			var roadRoot = sceneGO.transform.Find("road");
			//construct material
			var mat = new Material(Shader.Find("dbm/map/illegal/asphalt"));
			var roadDeffuseTexture = bundle.GetObject<Texture2D>("resources/city_road");
			mat.SetTexture("_deffuseText", roadDeffuseTexture);
			mat.SetTexture("_detailText", Resources.Load<Texture2D>("_test"));

			//apply mat
			{
				// Only the road object's own renderer gets the material; children of road keep
				// theirs.
				roadRoot.GetComponent<Renderer>().sharedMaterial = mat;
			}
			this.flatMirror = new FlatMirror(2, 1, 2);
			this.flatMirror.SetLayerMask(18432);
			this.flatMirror.SetMirrorPlane(new Plane(Vector3.up, 0));
			mat.SetTexture("_FlatMirrorReflect", this.flatMirror.mipLevels[0]);
			this.flatMirror.SetViewCamera(this.environment.GetCamera());

			// The lights asset must parse to a JSON object; if it does not, the as-cast yields
			// null, and that null is what ParseJSON receives.
			this.mapLightData = MapLightsData.ParseJSON((Json.Parse(bundle.GetObject<TextAsset>("resources/lights").text) as Dictionary<string, object>));
		}

		public override void Remove()
		{
			base.Remove();
			if (this.flatMirror != null)
				this.flatMirror.Remove();
		}

		public override PathPoint GetPathPoint(int index, float distance)
		{
			var p =  new PathPoint();
			p.forward = Vector3.forward;
			p.position.z = distance;
			switch (index)
			{
			case 0:
				p.position.x = (float)2.11;
				break;
			case 1:
				p.position.x = (float)-2.11;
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
				p.position = new Vector3(3.22f,0.96f,225.5f);
				break;
			case 1:
				p.position = new Vector3(-3.9f,0.93f,220.6f);
				break;
			}
			return p;
		}

		public override AnimationSet GetStartAnimation()
		{
			var a = new AnimationSet();
			var dr = this.race as Drag.Drag_Base;
			// Only drag races have start animations here; any other race type throws.
			if (dr == null)
				throw new System.Exception("have no animationset to race " + this.race + " in map:" + this.ToString());

			// Classic and expert share one animation, rollon uses its own and passes false as the
			// third car-animation argument, and any other mode returns an empty set.
			switch (dr.mode)
			{
			case Drag.DragRaceMode.classic:
			case Drag.DragRaceMode.expert:
				a.SetCameraAnimation("camera_animation/startPosition/illegal/classic.0");
				a.SetCarAnimations("car_animation/startPosition/illegal/classic.0.player",
					"car_animation/startPosition/illegal/classic.0.opponent", true);
				break;
			case Drag.DragRaceMode.rollon:
				a.SetCameraAnimation("camera_animation/startPosition/illegal/rollon.0");
				a.SetCarAnimations("car_animation/startPosition/illegal/rollon.0.player",
					"car_animation/startPosition/illegal/rollon.0.opponent", false);
				break;
			default:
				break;
			}

			return a;
		}
	}
}
