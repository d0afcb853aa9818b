/*
 * Sets up a standalone scene with one randomized car in a physics world, a chase camera, a text
 * readout and a throttle sprite. The constructor builds these and makes its GUI the active one.
 * Update first advances the rotation controller and then the world by the frame time, and only
 * then places the camera, so the camera follows the car's updated position.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using DB.Physic;
using DB.Physic.Car;
using LanteTra.UGUI;
using DB.Cars;
using DB.GUI;

namespace DB.Environments
{
	public class PhysicsTest : Environment
	{
		World world;
		DB.Cars.Car car;

		Vector3 cameraPos;
		Label statusLabel;

		public PhysicsTest()
		{
			camera3d = new MainGameCamera ();
			gui = new LanteTra.UI.GUI (this);
			world = new World (7);

			var prefab = CarPrefab.GetPrefab (1);
			car = new DB.Cars.Car (prefab.GetRandomized(),this);

			new CarPhysic (car,world);
			car.InitModel (false);
			cameraPos = new Vector3 (13f,3f,13f);

			DB.RotationController.Init ();
			LanteTra.UI.GUI.active = gui;

			statusLabel = new Label (LanteTra.UI.Font.Font.Get ("MyriadProC"),new Unit(0.03f,SUnit.screenHeight),TextAlign.left,TextVAlign.top)
				.SetLineHeight(1)
				.SDF_SetThreshold (0.2f,0.65f)
				.SetText (string.Empty)
					.Style ("width:100%;height:100px;left:0.1sh;bottom:0.06sh;z-index:10;color:#fff;")
					.AppendToRoot () as Label;


			Atlas.Add ("race",Resources.Load ("texture/gui/atlas/race/atlas") as Texture2D,(Resources.Load("texture/gui/atlas/race/map") as TextAsset).text,(size) => new Unit (size/760,SUnit.screenHeight));


			new TexturedRect ()
				.SetSprite (Atlas.Get ("race") ["throttle"], SpriteSetMode.textureAndSize,0,0)
				.Style("middle:0px;right:0.08sh;z-index:20;")
				.AppendToRoot ();

		}

		public override void Update ()
		{
			base.Update ();

			DB.RotationController.Update ();

			world.Update (Time.deltaTime);

			var p = car.physic.position;
			var dif = cameraPos - p;
			var diflength = dif.magnitude;
			// The camera hangs on a 10-unit leash. Inside that distance it stays put; beyond it,
			// it is pulled along the car-to-camera line to exactly 10 units away. For example, a
			// gap of 15 is scaled by 10/15.
			if (diflength > 10) {
				dif *= 10 / diflength;
				cameraPos = p + dif;
			}
			// The eye sits 3.3 units above the leashed point and aims at the car, so it looks down
			// on it.
			var position = cameraPos + Vector3.up * 3.3f;
			camera3d.position = position;
			camera3d.rotation = Quaternion.LookRotation (p - position);

			// Shows the controller angle shifted by 90 next to the car's current control value.
			statusLabel.SetText ("RC:"+(DB.RotationController.angle + 90)+" Car:"+car.physic.control);
		}
	}
}
