using DB.GUI;
using LanteTra;

namespace DB.PremiumShop.Actions
{
	/// <summary>
	/// The window an offer opens over the current screen (ShopAction.OpenWindow): the pop-up frame
	/// titled as offers are, with its close button; the offer puts its picture and buttons in
	/// the container. It closes itself when its offer is withdrawn.
	/// </summary>
	public class ActionWindoww : NotificatorBase
	{
		public readonly ShopAction action;

		public ActionWindoww(ShopAction action) : base(Localization.GetString("actions.window.preview"), null, true)
		{
			this.action = action;
			SetName("ActionWindoww");
			Events.Manager.onShopActionRemoved += ActionRemoved;
		}

		void ActionRemoved(Events.Shop_Action_Removed evnt)
		{
			if (evnt.action == action)
				Close();
		}

		public override void Remove()
		{
			base.Remove();
			Events.Manager.onShopActionRemoved -= ActionRemoved;
		}
	}
}
