/*
 * Describes the mountain road map, which keeps the base asset setup and only adds a race-length
 * tweak in SetRace, plus fixed lane, warm-up and start animation data.
 */
using System.Collections.Generic;
using DB.Activty;
using DB.Environments;
using UnityEngine;

namespace DB.Race.Maps.Region_2
{
	public class MountinRoad : Map
	{

		public MountinRoad() : base(MapID.region_2_MountinRoad)
		{
			this.assetName = "map_mountain_road";
		}


		public override void MapAssetPrepare(LanteTra.BundleDescriptor asset)
		{
			base.MapAssetPrepare(asset);
		}

		public override void SetRace(Race race)
		{
			base.SetRace(race);

			// apply race specified settings

			switch (race.activity.raceDefinition.length)
			{
			// The scene holds two finish objects: a quarter race hides the one named finish_804.6,
			// a half race hides finish_402.3, and any other length keeps both visible.
			case RaceLength.quarter:
				this.sceneGO.transform.Find("finish_804.6").gameObject.SetActive(false);
				break;
			case RaceLength.half:
				this.sceneGO.transform.Find("finish_402.3").gameObject.SetActive(false);
				break;
			default:
				break;
			}
		}

		public override PathPoint GetPathPoint(int index, float distance)
		{
			var p =  new PathPoint();
			p.forward = Vector3.forward;
			p.position.z = distance;
			switch (index)
			{
			case 0:
				p.position.x = (float)1.29;
				break;
			case 1:
				p.position.x = (float)-2.64;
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
				p.position = new Vector3(1.19f,0.96f,-14.5f);
				break;
			case 1:
				p.position = new Vector3(-2.64f,0.93f,-18.6f);
				break;
			}
			return p;
		}

		public override void Remove()
		{
			base.Remove();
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
