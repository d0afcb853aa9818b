/*
 * Scrolling column of quest thumbs stacked at a fixed pixel step. On creation it selects the thumb
 * of the target quest, or the first one if that quest is not listed. New VisibleQuests reported by
 * Manager.onScriptAdded get a thumb appended at the end. A thumb whose quest finishes calls
 * RemoveThumb, and the thumbs below slide up in turn. Selection changes are passed to
 * QuestTB.SetQuest. Remove unsubscribes from the manager.
 */
using DB.Core.Control;
using DB.Events;
using DB.Progress.Quests;
using LanteTra;
using LanteTra.UI;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace DB.GUI.Garage.Quests.Thumbs
{
	public class Container : ScrollingZoneVertical
	{
		List<Thumb>					thumbsList;
		QuestTB						questTB;
		float						topOffset;
		float						step;

		public Container(QuestTB questTB, VisibleQuest targetQuest, List<VisibleQuest> questsList)
		{
			this.questTB = questTB;
			Style("height:100%;width:0.388sh;color:#222;").AppendTo(this.questTB.container);

			thumbsList = new List<Thumb>(questsList.Count);

			float sh = LanteTra.UI.GUI.screenHeight;

			topOffset = 0.0947f * sh;
			// The step is truncated to whole pixels. At a 1080 px screen, step = 231 and topOffset
			// ≈ 102.3, so thumb i sits at 231·i + 102.3.
			step = (int)(0.214f * sh);
			
			int targetedQuest = 0;
			for(int i = 0; i < questsList.Count; i++)
			{
				VisibleQuest quest = questsList[i];
				Thumb thumb = new Thumb(quest, this);

				thumb.top = new Unit(step * i + topOffset);
				if(targetQuest == quest)
				{
					targetedQuest = i;
				}

				thumb.onSelected += QuestSelected;
				thumb.AppendTo(this);

				thumbsList.Add(thumb);
			}

			// Guards an empty list: 0 < 0 is false, so currentThumb stays null.
			if(targetedQuest < thumbsList.Count)
			{
				var thumb = thumbsList[targetedQuest];
				// A forced select sets the look instantly and raises no onSelected.
				thumb.Select(true);
				currentThumb = thumb;
			}

			// With 3 thumbs at 1080 px this gives 3·231 + 102.3 + 24.1 ≈ 819.4.
			scrollingZoneSize = thumbsList.Count * step + topOffset + sh * 0.0223f;

			Manager.onScriptAdded += ScriptAdded;
		}

		void ScriptAdded(Script_Added evnt)
		{
			// Added quests that are not VisibleQuest get no thumb.
			VisibleQuest quest = evnt.quest as VisibleQuest;
			if(quest == null)
				return;
			Thumb thumb = new Thumb(quest, this);
			// New thumbs go after the last one and slide in; scrollingZoneSize is enlarged
			// to match.
			thumb.top = new Unit(step * thumbsList.Count + topOffset);
			UnityEngine.Debug.Log($"Quest added {evnt.quest.id}   {thumb.top.value}");

			thumb.onSelected += QuestSelected;
			thumb.AppendTo(this);

			thumb.PrepareToFade();
			thumb.Activation();

			thumbsList.Add(thumb);
			scrollingZoneSize = thumbsList.Count * step + topOffset + LanteTra.UI.GUI.screenHeight * 0.0223f;
		}

		public void RemoveThumb(Thumb thumb)		// complited thumb removed
		{
			for(int i = 0; i < thumbsList.Count; i++)
			{
				Thumb t = thumbsList[i];
				if(t == thumb)
				{
					if(thumb == currentThumb)
					{
						// Clearing this keeps QuestSelected from deselecting a removed thumb.
						currentThumb = null;
					}
					
					thumb.Deactivation();
					thumbsList.RemoveAt(i);

					// The sequence holds the delayed outer step plus one move per thumb below the
					// removed one. With 5 thumbs and index 1 removed: 4 − 1 + 1 = 4.
					ActionSequence seq = new ActionSequence(thumbsList.Count - i + 1, true);
					seq.Add(0.1f, ()=>
					{
						// Captured i still holds the removed index because of the break below.
						// Each following thumb moves to its new slot, one every 0.075 s.
						for(int j = i; j < thumbsList.Count; j++)
						{
							Thumb movedThomb = thumbsList[j];
							float targetPos = step * j + topOffset;
							seq.Add(0.075f, () =>
							{
								movedThomb.Animate(0.25f, CurvesPrefab.smoothInertial, new LanteTra.UI.Animations.Top(targetPos));
							});
						}
		
					});

					break;
				}
			}
		}

		public Thumb currentThumb { get; protected set; }

		public void PrepareToFade()
		{
			foreach(Thumb t in thumbsList)
			{
				t.PrepareToFade();
			}
		}

		public void Activation()
		{
			// Slides the thumbs in one after another, 0.05 s apart.
			ActionSequence seq = new ActionSequence(thumbsList.Count, true);
			foreach(Thumb t in thumbsList)
			{
				seq.Add(0.05f, t.Activation);
			}
		}

		public void Deactivation()
		{}

		void QuestSelected(Thumb selected)
		{
			// Thumb raises onSelected before selecting itself, so the old thumb is deselected
			// first.
			if(currentThumb != null)
			{
				currentThumb.Deselect();
			}
			currentThumb = selected;
			
			questTB.SetQuest(selected.quest);
		}

		public override void Remove()
		{
			base.Remove();
			// Without this, the removed container would keep adding thumbs for new quests.
			Manager.onScriptAdded -= ScriptAdded;
		}
	}
}
