/*
 * Builds a horizontally scrolling bar that lists the player's cars as slots, followed by an
 * add-car tile. The bar is attached to the UI root and starts below the screen edge. It rebuilds
 * the whole list after each car-added event, deferred until after the current update. It tracks
 * the last selected slot, so selecting a new one deselects the old one and sets the global
 * selected car. Remove unsubscribes it from the car-added event.
 */
using System;
using UnityEngine;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB.Cars;
using DB.Events;

namespace DB.GUI.Garage.Cars
{
	public class CarSwitcher:TexturedRect
	{
		ScrollingZoneHorizontal scrollingZone;
		System.Collections.Generic.List<CarSlot> carSlots;
		Action<Car> onCarChanged;
		CarSlot lastSlot;

		public CarSwitcher(Action<Car> onCarChanged):base()
		{
			// The later bottom value wins, so the bar stays hidden below the screen until SlideIn
			// animates it to 0.
			Style("width:100%;height:0.2092sh;color:#000e;bottom:0px;bottom:-0.2092sh;")
				.AppendToRoot();
			
			scrollingZone = new ScrollingZoneHorizontal().Style("width:100%;height:100%;").AppendTo(this) as ScrollingZoneHorizontal;
			carSlots = new System.Collections.Generic.List<CarSlot>(35);
			this.onCarChanged = onCarChanged;
			BuildCarList();
			Manager.onCarAdded += CarAdded;
		}

		private void CarAdded(Cars_AddToOwn evnt)
		{
			LanteTra.Application.ExecuteAfterUpdate(BuildCarList);
		}

		private void BuildCarList()
		{
			System.Collections.Generic.List<Car> cars = Car.playerCars;

			float screenHeight = UnityEngine.Screen.height;
			float marginBetweenItems = screenHeight * 0.0263F;
			// Slot pitch in pixels is 0.3223 of the screen height, rounded, plus 4. For example,
			// at a height of 1080, 348.08 rounds to 348, which gives 352.
			int slotWidth = (int)(screenHeight * 0.3223F + 0.5) + 4;

			Car selected = Car.selected;
			scrollingZone.Empty();
			// Content width covers every car plus the add tile, adds two margins and subtracts 1%
			// of the screen height.
			scrollingZone.scrollingZoneSize = ((cars.Count + 1) * slotWidth) + (marginBetweenItems * 2.0F) - (0.01F * screenHeight);

			for (int i = 0; i < cars.Count; i++)
			{
				Car car = cars[i];
				CarSlot slot = new CarSlot(car, CarSelected).
					Style("height:100%;pixel-correction:4,0,5,0;").
					AppendTo(scrollingZone) as CarSlot;

				// Each slot sits one pitch further right, offset by a single leading margin.
				slot.left = new Unit(i * slotWidth + marginBetweenItems);

				if(selected == car)
				{
					slot.Select();
					lastSlot = slot;
				}
			}

			Element addButton = new AddCarButton().
				Style("height:100%;pixel-correction:4,0,5,0;").
				AppendTo(scrollingZone);

			// The add tile takes the position after the last car.
			addButton.left = new Unit(cars.Count * slotWidth + marginBetweenItems);
		}

		private void CarSelected(CarSlot slot)
		{
			if(lastSlot != null)
			{
				lastSlot.Deselect();
			}

			lastSlot = slot;
			slot.Select();

			Car.SelectCar(slot.car);
		}

		public void SlideIn()
		{
			Animate(0.3F, new LanteTra.UI.Animations.Bottom(0.0F)); 
		}

		public void SlideOut()
		{
			Animate(0.3F, new LanteTra.UI.Animations.Bottom(-0.2105F));
		}

		public override void Remove()
		{
			Manager.onCarAdded -= CarAdded;
			base.Remove();
		}
	}
}
