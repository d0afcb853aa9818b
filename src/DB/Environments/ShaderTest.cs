/*
 * Test environment with a fixed camera, its own physics world and three buttons. One button spawns
 * a random car from four dealer definitions, one creates a flat mirror tied to the camera, and one
 * drops a randomly placed cube. Cars are laid out along x, and Update steps the physics world each
 * frame.
 */
using DB.Cars;
using DB.Environments.Eject;
using DB.Environments.GaragePlace.Instance.SaleCar;
using DB.Environments.Location;
using DB.GUI;
using DB.GUI.EjectAnimation;
using DB.GUI.RaceAnimation;
using DB.GUI.Sprite;
using DB.Physic;
using DB.Physic.Car;
// using DB.Physic.Track.Weather; (no such namespace in this version)
using LanteTra;
using LanteTra.Common;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using LanteTra.UI.GUIElements.DialoqueRoot;
using LanteTra.UI.GUIElements.Windows;
using LanteTra.UI.Sprites;
// using Security.Cryptography; (no such namespace in this version)
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Rendering;

namespace DB.Environments
{
    public class ShaderTest: LanteTra.Environment
    {
        private Physic.World world;
        private Car car;
        
        private List<CarDefenition> cars;

        private int buttonClick = 0;

		private FlatMirror flatMirror;

        private int carIndex;

        public ShaderTest()
		{	
            this.camera3d = new MainGameCamera();
            this.gui = new LanteTra.UI.GUI(this);
            
            world = new Physic.World();
            
            camera3d.position = new Vector3(7.05f,3.83f,-5.79f);
            camera3d.rotation = Quaternion.Euler(28, -24.86f, 0);

            // Buttons stack along the right edge at increasing bottom offsets, given in the
            // style's sh units.
            new ActionButton("Машина", AddCar).Style("bottom:0.1sh;right:0.1sh;").AppendTo(gui.rootNode);
            new ActionButton("Гараж", LoadScene).Style("bottom:0.2sh;right:0.1sh;").AppendTo(gui.rootNode);
            new ActionButton("Бокс", AddBox).Style("bottom:0.3sh;right:0.1sh;").AppendTo(gui.rootNode);


            InitCars();
		}

		private void InitCars()
		{
			cars = new List<CarDefenition>(10);
			
			cars.Add( CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.bmw", null, -1));
			cars.Add( CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.cobalt", null, -1));
			cars.Add( CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.nissan240", null, -1));
			cars.Add( CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.toyota", null, -1));
		}

        private void AddBox()
        {
            GameObject box = GameObject.Instantiate(Resources.Load<GameObject>("models/Cube"));
            Transform t = box.transform;

            // The integer Random.Range excludes its maximum, so x is 1 to 9 and z is -6 to 5, at a
            // height of 2.
            t.position = new Vector3(UnityEngine.Random.Range(1,10), 2, UnityEngine.Random.Range(-6,6));
            t.localRotation = UnityEngine.Random.rotationUniform;
        }

        private void AddButton()
		{
			buttonClick ++;
			switch(buttonClick)
			{
				case 1: LoadScene(); break;
				default: AddCar(); break;
			}
		}

        private void LoadScene()
        {
            Debug.Log("Гразим гараж");

			// The mirror is created only on the first press; later presses do nothing.
			if( flatMirror == null )
			{
				flatMirror = new FlatMirror(1,1,0);

				flatMirror.SetViewCamera( GetCamera());
				
			}
        }

        private void SceneLoaded(AssetBundle asset)
        {
            Debug.Log("загрузили!"); 
        }

        void CreateButton()
        {
        }

		private void AddCar()
		{
			Debug.Log("Добавляем машину!");

			// Picks a random definition from the list; every car shares this environment's physics
			// world.
			car = new Car(cars.GetRandom(),this);
			new CarPhysic(car, world);
			car.InitModel(false,false,Car.LoadingType.oneMoment);


			// Each new car sits 3 units further along x than the last: 0, 3, 6 and so on.
			car.physic.position = new Vector3(carIndex*3, 0.7f, 0);
			carIndex++;
		}

      

        public override void Update () {
            base.Update();
            // Steps physics with the frame time after the base update.
            world.Update( Time.deltaTime);
        }
    }
}
