using System;
using LanteTra.UI;

namespace DB.GUI.Race.RaceEnded
{
	/// <summary>
	/// The big "next" button of the race-end card screens: shows the title and runs the action
	/// (leaving the screen) on tap; Disable greys it out while the cards are still opening.
	/// </summary>
	public class ButtonNext : ButtonShared
	{
		public ButtonNext(string title, Action tapAction) : base(title, tapAction, TextureSprite.roundBig)
		{
		}
	}
}
