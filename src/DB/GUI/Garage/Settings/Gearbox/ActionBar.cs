/*
 * A row of three ActionIcons (apply, revert, testdrive) whose taps all go through IconAction to
 * one handler.
 */
using LanteTra.UI;
using DB.Cars;
using DB;

using System;

namespace DB.GUI.Garage.Settings.Gearbox
{
	public class ActionBar : Rect
	{
		Element basketMark;
		Label markLabel;

		public ActionBar()
		{
			Style("width:1.20sh;height:0.125sh;center:0px;bottom:0.06sh;");

			new ActionIcon(ActionIconType.apply)
				.SetAction(IconAction)
				.Style("center:-0.12sh;")
				.AppendTo(this);

			new ActionIcon(ActionIconType.revert)
				.SetAction(IconAction)
				.Style("center:0.12sh;")
				.AppendTo(this);

			new ActionIcon(ActionIconType.testdrive)
				.SetAction(IconAction)
				.Style("right:0.0px;")
				.AppendTo(this);
		}

		public event Action<ActionIconType> onAction;

		/// <summary>
		/// Assigns rather than adds, so it replaces any handler set before.
		/// </summary>
		public ActionBar SetActionHandler(Action<ActionIconType> handler)
		{
			onAction = handler;
			return this;
		}

		/// <summary>
		/// If no handler is set, taps are ignored.
		/// </summary>
		void IconAction(ActionIconType icon)
		{
			if(onAction != null)
				onAction(icon);
		}
	}
}
