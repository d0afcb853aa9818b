using System;
using LanteTra;

namespace DB.GUI.Garage.Quests.Content
{
	/// <summary>
	/// Green "get reward" button of a completed quest; runs its action once when tapped.
	/// </summary>
	public class GetRewardButton : ButtonShared
	{
		public GetRewardButton(Action tapAction) : base(
			Localization.GetStringOrNull("quest.gui.getReward") ?? Localization.GetString("quest.gui.reward"),
			tapAction, TextureSprite.roundBig_Green)
		{
			singleUse = true;
			label.SetFontSize(new LanteTra.UI.Unit(0.058f, LanteTra.UI.SUnit.screenHeight)).Style("top:0.0185sh;height:0.1sh;");
			Style("width:0.58sh;height:0.11sh;");
		}
	}
}
