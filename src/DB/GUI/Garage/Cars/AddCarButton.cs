/*
 * Builds a tappable garage tile, sized like a car slot, with a background sprite, a centered icon
 * and a thin colored border; a tap pushes the Autosalon environment. Its sprites come from the
 * "ownCars" atlas, which CarsTool locks before it builds the switcher.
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
	public class AddCarButton:TexturedRect
	{
		Atlas atlas;
		Border border;

		public AddCarButton():base()
		{
			atlas = Atlas.Get("ownCars");
			SetSprite(atlas["addButton.back"]).Style("width:0.3223sh;");

			new TexturedRect().
				SetSprite(atlas["addButton.icon"]).
				Style("center:0px;middle:0px;z-index:15;").
				AppendTo(this);
			
			// The border ignores events, so taps reach this tile's own handler.
			border = new Border(new Unit(2f)).
				Style("width:100%;height:100%;color:#8ed6f3;z-index:10;").
				IgnoreEvents(true).
				AppendTo(this) as Border;
			
			border.color = new Color(0.557f, 0.832f, 0.953f);
			
			OnTap(Tap);
		}

		private void Tap(Element s, LanteTra.UI.Event e)
		{
			LanteTra.Environment.PushEnvironment(new DB.Environments.Autosalon());
		}
	}
}
