/*
 * Bottom-bar button that pushes the car menu toolkit when toolkit changes are allowed, and shows a
 * sign while the selected car has upgrades available. The sign is re-checked when available tuning
 * changes, when another car is selected and when the bottom menu is toggled on.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using LanteTra.UI.FX;
using DB.Cars;
using DB.Events;
using DB.Progress;
using UnityEngine;

namespace DB.GUI.Garage.BottomBar
{
	public class UpgradeButton : BottomBarButton
	{
		public UpgradeButton(GarageMainMenu bottomMenu) : base(bottomMenu, "bottom.icon.upgrade", "bottomBar.lables.upgrade")
		{
			left = new ScreenHeight(0.1736f);
			CreateSimpleSign();
		}

		public override void ActivateAction()
		{
			base.ActivateAction();
			if(bottomMenu.garageGui.allowToolkitChange)
			{
				bottomMenu.garageGui.PushToolkit(new Menu_Car(bottomMenu.garageGui.environment));
			}
		}

		protected override void CheckSign()
		{
			bool signState = false;
			// The null check comes first, so with no selected car the sign stays off and
			// GetAvailableUpgrades is never called.
			if(Car.selected != null && Car.selected.GetAvailableUpgrades() > 0)
			{
				signState = true;
			}
			if(signState)
			{
				sign.FadeIn(0.4f);
			}else
			{
				sign.FadeOut(0.2f);
			}
		}

		protected override void BindEvents()
		{
			base.BindEvents();
			Manager.onCarAvailableTuningChanged += AvailableUpgradesChanged;
			Car.onCarSelected += CarChanged;
			bottomMenu.onMenuToggle += (menu, state)=>
			{
				if(state)
				{
					CheckSign();
				}else
				{
					sign.FadeOut(0.1f);
				}
			};
		}

		private void CarChanged(Car car)
		{
			CheckSign();
		}

		private void AvailableUpgradesChanged(Cars_AvailableTunungChanged evnt)
		{
			CheckSign();
		}

		protected override void UnbindEvents()
		{
			base.UnbindEvents();
			Manager.onCarAvailableTuningChanged -= AvailableUpgradesChanged;
			Car.onCarSelected -= CarChanged;
		}
	}
}
