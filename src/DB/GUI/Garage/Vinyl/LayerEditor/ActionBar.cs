/*
 * Builds a row of five action icons (apply, clone, remove, move up, move down) and routes every
 * icon tap to one handler, along with the icon's type. SetActionHandler assigns rather than adds,
 * so each call replaces the previous handler. With no handler set, taps are ignored.
 */
namespace DB.GUI.Garage.Vinyl.LayerEditor
{
	using DB.Cars.Aero;
	using LanteTra.UI;
	using System;

	public class ActionBar : Rect
	{
		public event Action<ActionIconType> onAction;

		public ActionBar()
		{
			Style("width:1.1sh;height:0.125sh;center:0px;");

			Element applyIcon = new ActionIcon(ActionIconType.apply).SetAction(IconAction).Style("center:-0.2sh;").AppendTo(this);
			Element cloneIcon = new ActionIcon(ActionIconType.clone).SetAction(IconAction).Style("center:0px;").AppendTo(this);
			Element removeIcon = new ActionIcon(ActionIconType.remove).SetAction(IconAction).Style("center:0.2sh;").AppendTo(this);
			Element upIcon = new ActionIcon(ActionIconType.moveUp).SetAction(IconAction).Style("right:0.0sh;").AppendTo(this);
			Element downIcon = new ActionIcon(ActionIconType.moveDown).SetAction(IconAction).Style("left:0.0sh;").AppendTo(this);

		}

		public void SetActionHandler(Action<ActionIconType> handler)
		{
			onAction = handler;
		}

		private void IconAction(ActionIconType icon)
		{
			if(onAction != null){
				onAction(icon);
			}
		}
	}
}
