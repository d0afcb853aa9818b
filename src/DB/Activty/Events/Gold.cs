/*
 * Gold reward for an event phase: Applay adds count gold to the player state, and SetTexture shows
 * the shared gold icon with an "x" count caption.
 */
using System;

using LanteTra;
using LanteTra.UI;
using LanteTra.Common;

namespace DB.Activty.Events 
{
	public class Gold : PhaseReward
	{
		public Gold(int count) : base(EventRewardType.gold, count) { }

		public override void Applay()
		{
			// The base Applay runs first and is empty in PhaseReward.
			base.Applay();
            Progress.PlayerState.AddGold(count);
		}

		public override void SetTexture(TexturedRect target, Label desc)
		{
			target.SetSprite(Atlas.Get("shared")["icon.gold.70"], SpriteSetMode.textureAndSize).Show();
			desc.SetText("x" + this.count);
		}

		public override string hintText
		{
			get
			{
				return Localization.GetString("card.type.gold");
			}
		}
	}
}
