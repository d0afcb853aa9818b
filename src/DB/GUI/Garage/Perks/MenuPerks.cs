/*
 * Builds the skills screen once in the constructor: a title, a skill-points label and, for each
 * PerkTier value in enum order, a column of tappable perk tiles that are kept in tiles together
 * with their Perk. A tap goes to PerkTapped, which only asks the perk to upgrade. The screen is
 * redrawn by Refresh when the character perk-learned event fires, so the handler is subscribed
 * before the first draw and unsubscribed in Remove. BlockForTraining and Unblock toggle a flag
 * that TryDeactivate checks before it lets the menu close.
 */
using System;
using System.Collections.Generic;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage.Perks
{
	/// <summary>
	/// The character's skills: one column per tier, one tile per perk (learned, ready to learn,
	/// or locked), and the skill points left. Tapping a perk that can be learned learns it. In the
	/// level-up training the menu cannot be left until Unblock.
	/// </summary>
	public class MenuPerks : Menu
	{
		readonly Label pointsLabel;
		/// <summary>
		/// Perk and tile pairs in build order; Refresh walks this list to recolour every tile.
		/// </summary>
		readonly List<KeyValuePair<Perk, TexturedRect>> tiles = new List<KeyValuePair<Perk, TexturedRect>>();
		bool blockedForTraining;

		static readonly Color learnedColor = new Color(0.2f, 0.55f, 0.25f, 0.9f);
		static readonly Color readyColor = new Color(0.1f, 0.35f, 0.6f, 0.9f);
		static readonly Color lockedColor = new Color(0.2f, 0.2f, 0.2f, 0.9f);

		public MenuPerks(LanteTra.Environment environment) : base(environment)
		{
			new Label(new ScreenHeight(0.06f), Font.TextAlign.center, Font.TextVAlign.top)
				.SetText(Localization.GetStringOrNull("perks.gui.title") ?? "Skills")
				.Style("width:100%;height:0.07sh;top:0.12sh;")
				.AppendTo(container);

			pointsLabel = new Label(new ScreenHeight(0.04f), Font.TextAlign.center, Font.TextVAlign.top)
				.Style("width:100%;height:0.05sh;top:0.2sh;color:#f8cb43;")
				.AppendTo(container) as Label;

			PerkTier[] tiers = (PerkTier[])Enum.GetValues(typeof(PerkTier));
			for (int column = 0; column < tiers.Length; column++)
			{
				Rect tierHolder = new Rect()
					.Style("width:0.4sh;height:0.6sh;top:0.28sh;")
					.AppendTo(container) as Rect;
				// Columns are centred around zero and placed 0.45sh apart: with three tiers,
				// columns 0, 1 and 2 get -0.45sh, 0 and 0.45sh.
				tierHolder.center = new ScreenHeight((column - (tiers.Length - 1) / 2f) * 0.45f);

				List<Perk> perks = Perk.GetByTier(tiers[column]);
				for (int row = 0; row < perks.Count; row++)
				{
					Perk perk = perks[row];
					// perk is declared inside the loop, so each tap closure keeps its own perk and
					// not the last one.
					TexturedRect tile = new TexturedRect()
						.SetName("perk_" + perk.id)
						.Style("width:100%;height:0.05sh;")
						.OnTap((s, e) => PerkTapped(perk))
						.AppendTo(tierHolder) as TexturedRect;
					// Tiles are 0.05sh tall and placed every 0.06sh, which leaves a 0.01sh gap
					// between rows.
					tile.top = new ScreenHeight(row * 0.06f);
					new Label(new ScreenHeight(0.028f), Font.TextAlign.center, Font.TextVAlign.middle)
						.SetText(Localization.GetStringOrNull("perk." + perk.id + ".name") ?? perk.id.ToString())
						.Style("width:95%;height:100%;center:0px;")
						.IgnoreEvents(true)
						.AppendTo(tile);
					tiles.Add(new KeyValuePair<Perk, TexturedRect>(perk, tile));
				}
			}

			DB.Events.Manager.onCharacterPerkLerned += PerkLearned;
			Refresh();
		}

		void PerkTapped(Perk perk)
		{
			// This is the same test Refresh uses for the ready colour, so only tiles shown as
			// ready react to a tap.
			if (perk.learned || !perk.available || !perk.ready)
				return;
			// The result is not used; the tiles change colour only when the perk-learned event
			// calls Refresh.
			perk.TryUpgrade();
		}

		void PerkLearned(DB.Events.Character_Perk_Lerned evnt)
		{
			Refresh();
		}

		void Refresh()
		{
			pointsLabel.SetText((Localization.GetStringOrNull("perks.gui.points") ?? "Skill points") + ": " + Perk.GetAvailablePoints());
			foreach (KeyValuePair<Perk, TexturedRect> entry in tiles)
			{
				Perk perk = entry.Key;
				// Learned wins over everything else; otherwise a perk must be both available and
				// ready to get the ready colour, and any other perk is shown as locked.
				entry.Value.color = perk.learned ? learnedColor : (perk.available && perk.ready ? readyColor : lockedColor);
			}
		}

		/// <summary>Level-up training: the menu stays until a perk is learned and Unblock is called.</summary>
		public void BlockForTraining()
		{
			blockedForTraining = true;
		}

		public void Unblock()
		{
			blockedForTraining = false;
		}

		public override bool TryDeactivate()
		{
			// While blocked, base.TryDeactivate is not called at all, so the menu stays open.
			return !blockedForTraining && base.TryDeactivate();
		}

		public override void Remove()
		{
			base.Remove();
			// Unsubscribing keeps the static event from calling Refresh on a removed menu.
			DB.Events.Manager.onCharacterPerkLerned -= PerkLearned;
		}
	}
}
