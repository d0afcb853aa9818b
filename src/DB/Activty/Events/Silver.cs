/*
 * Silver reward: Applay adds count silver to the player state under the unknown_In currency
 * stream. SetTexture shows the shared silver icon, placed by an inline style, with an "x" count
 * caption.
 */
using System;

using LanteTra;
using LanteTra.UI;
using LanteTra.Common;

namespace DB.Activty.Events 
{
	public class Silver : PhaseReward
	{
		public Silver(int count) : base(EventRewardType.silver, count) { }

		public override void Applay()
		{
			base.Applay();
			Progress.PlayerState.AddSilver(count, CurrencyStream.unknown_In);
		}

		public override void SetTexture(TexturedRect target, Label desc)
		{
			target.SetSprite(Atlas.Get("shared")["icon.silver.70"], SpriteSetMode.textureAndSize).Style("center:0px;middle:-0.02sh;").Show();
			desc.SetText("x" + this.count);
		}

		public override string hintText
		{
			get
			{
				return Localization.GetString("card.type.silver");
			}
		}
	}
}
