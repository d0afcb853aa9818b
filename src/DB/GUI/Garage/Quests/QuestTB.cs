/*
 * Quest menu that pairs a thumbnail column with a content panel. The constructor reserves the
 * quests atlas and two bundles, then reads the filtered quest list. With an empty list it shows a
 * localized message and stops early. Otherwise it builds the column and the panel and shows the
 * quest of the thumb selected at start. When smoothFade is set, both parts are moved off first and
 * slid in by Activation. Remove releases the atlas, the bundles and the completing-window lock.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using System.Collections.Generic;
using DB.Core.Control;
using DB.Events;
using DB.Progress.Quests;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Quests
{
	public class QuestTB : Menu
	{
		Thumbs.Container	thumbsContainer;
		GUI.Garage.Quests.Content.ContentHolder questContent;
		bool smoothFade;

		public QuestTB(LanteTra.Environment environment, VisibleQuest targetQuest, bool smoothFade) : base(environment)
		{
			Atlas.LockTemporary("texture/gui/atlas/quests/", "quests");
			BundleManager.LoadBundle("textures/gui/bmp_quests", "bmp_quests");
			BundleManager.LoadBundle("textures/gui/bmp_icons_small", "icon_small");

			List<VisibleQuest> quests = Quest.FiltredList<VisibleQuest>();

			if(quests.Count == 0)
			{
				new Label(new ScreenHeight(0.06f), Font.TextAlign.center, Font.TextVAlign.top).SetText(Localization.GetString("quest.gui.emptyList")).Style("width:100%;top:0.47sh;color:#ccc;").AppendTo(container);
				// The early return leaves thumbsContainer and questContent null and smoothFade
				// false, so Activation never touches them.
				return;
			}
			
			thumbsContainer = new Thumbs.Container(this, targetQuest, quests);
		 	questContent = new Content.ContentHolder(this);

			Thumbs.Thumb currentThumb = thumbsContainer.currentThumb;
			if(currentThumb != null)
			{
				// The initial selection is forced and does not raise onSelected, so the panel is
				// filled here.
				SetQuest(currentThumb.quest);
			}

			this.smoothFade = smoothFade;
			if(smoothFade)
			{
				thumbsContainer.PrepareToFade();
				questContent.PrepareToFade();
			}
			VisibleQuest.LockComplitingWindow();
		}

		/// <summary>
		/// Container calls this each time the user picks a different thumb.
		/// </summary>
		public void SetQuest(VisibleQuest quest)
		{
			 questContent.SetQuest(quest);
		}

		

		public override void Activation(System.Action onComplited)
		{
			base.Activation(onComplited);
			// Runs only after PrepareToFade moved both parts out in the constructor.
			if(smoothFade)
			{
				thumbsContainer.Activation();
				questContent.Activation();
			}
		}

		public override void Deactivation(System.Action onComplited)
		{
			base.Deactivation(onComplited);
		}

		public override void Remove()
		{
			base.Remove();
			Atlas.UnlockTemporary("quests");
			BundleManager.UnloadBundle("bmp_quests");
			BundleManager.UnloadBundle("icon_small");
			VisibleQuest.UnlockComplitingWindow();
		}
	}
}
