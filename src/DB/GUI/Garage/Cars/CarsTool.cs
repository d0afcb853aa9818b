/*
 * Garage toolkit for choosing owned cars. It locks the "ownCars" atlas, creates the car switcher,
 * slides it in on activation and out on deactivation, and on removal removes the switcher and
 * unlocks the atlas. Activation reports completion immediately. Deactivation reports it through a
 * 0.3-second timer, matching the slide-out animation length.
 */
using System;
using UnityEngine;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB.Progress;
using DB.Progress.MetaData;
using DB.GUI.Tutorial.Features;
using DB.GUI.Cameras;
using LanteTra;
using DB.Cars;
using DB.Environments;

namespace DB.GUI.Garage.Cars
{
	public class CarsTool:Toolkit
	{
		public static Atlas carsAtlas;
		public static CarsTool current;
		CarSwitcher switcher;

		public CarsTool():base()
		{
			carsAtlas = Atlas.LockTemporary("texture/gui/atlas/ownedCars/", "ownCars");
			switcher = new CarSwitcher(CarChanged);
		}

		private void CarChanged(Car car)
		{
			
		}

		public override bool StopRendering ()
		{
			return false;
		}

		public override void Activation (Action onComplited)
		{
			onComplited();
			base.Activation (onComplited);
			switcher.SlideIn();
		}

		public override void Deactivation (Action onComplited)
		{
			switcher.SlideOut();
			base.Deactivation (onComplited);
			new Timer(0.3F, onComplited, "CarsTool.Deactivation");
		}

		public override void Remove()
		{
			switcher.Remove();
			Atlas.UnlockTemporary("ownCars");
		}
	}
}
