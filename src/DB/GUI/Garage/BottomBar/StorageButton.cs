/*
 * Bottom-bar button that pushes the storage toolkit when toolkit changes are allowed, and shows a
 * sign while Chest.ActionAvailable() is true. The sign is re-checked when a chest is added to
 * storage or opened, and when the bottom menu is toggled on. Toggling the menu off fades the sign
 * out in 0.1 s.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using LanteTra.UI.FX;
using DB.Cars;
using DB.Chest;
using DB.Events;
using DB.GUI.Garage.Storage;
using DB.Progress;
using UnityEngine;

namespace DB.GUI.Garage.BottomBar
{
	public class StorageButton : BottomBarButton
	{
		public StorageButton(GarageMainMenu bottomMenu) : base(bottomMenu, "bottom.icon.storage", "bottomBar.lables.storage")
		{
			left = new ScreenHeight(0.745f);
			CreateSimpleSign();
		}

		public override void ActivateAction()
		{
			base.ActivateAction();
			if(bottomMenu.garageGui.allowToolkitChange)
			{
				bottomMenu.garageGui.PushToolkit(new StorageTB(bottomMenu.garageGui.environment));
			}
		}

		protected override void CheckSign()
		{
			bool signState = false;
			if(DB.Chest.Chest.ActionAvailable())
			{
				signState = true;
			}
			if(signState)
			{
				sign.FadeIn(0.4f);
			}else
			{
				// With no chest action available, the sign fades out over 0.2 s rather than hiding
				// at once.
				sign.FadeOut(0.2f);
			}
		}

		protected override void BindEvents()
		{
			base.BindEvents();
			Manager.onChest_AddedToStorage += ChestAddedToStorage;
			Manager.onChest_Opened += ChestOppened;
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

		private void ChestOppened(Chests_Opened obj)
		{
			CheckSign();
		}

		private void ChestAddedToStorage(Chests_AddedToSlot obj)
		{
			CheckSign();
		}

		protected override void UnbindEvents()
		{
			base.UnbindEvents();
			Manager.onChest_AddedToStorage -= ChestAddedToStorage;
			Manager.onChest_Opened -= ChestOppened;
		}
	}
}
