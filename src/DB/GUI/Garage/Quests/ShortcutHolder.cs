/*
 * Left-side column showing up to four quest shortcuts. Script add, remove and completion events
 * only set a flag, and Update rebuilds the list at most once per update when the flag is set. The
 * flag starts true, so the first update builds the list. Quests are sorted by preority in
 * descending order, with ties broken by id in ascending order.
 */
using LanteTra;
using LanteTra.UI;
// using DB.GUI.Animations; (no such namespace in this version)
using System;
using System.Collections.Generic;
using DB.Progress.Quests;
using DB.Events;

namespace DB.GUI.Garage.Quests
{
	public class ShortcutHolder : Rect
	{
		private List<QuestShortcut> actionIcons;
		private bool needRebuildList;

		public ShortcutHolder()
		{
			Style("color:#fff2;height:0.7sh;width:0.2157sh;top:0.1381sh;left:0sh;").AppendToRoot();
			obstruct3D = false;
			actionIcons = new List<QuestShortcut>(4);
			Manager.onScriptAdded += ScreptAdded;
			Manager.onScriptRemove += ScriptRemoved;
			Manager.onScriptComplited += ScriptComplited;
			needRebuildList = true;
		}

		private void ScriptComplited(DB.Events.Script_Complited evnt)
		{
			needRebuildList = true;
		}

		private void ScreptAdded(DB.Events.Script_Added evnt)
		{
			needRebuildList = true;
		}

		private void ScriptRemoved(DB.Events.Script_Remove evnt)
		{
			needRebuildList = true;
		}

		private void UpdateList()
		{
			// Every rebuild drops the old shortcuts and creates new ones from scratch.
			Empty();
			actionIcons.Clear();
			List<VisibleQuest> list = Quest.FiltredList<VisibleQuest>();
			list.Sort((VisibleQuest a, VisibleQuest b) =>
			{
				int result = b.preority.CompareTo(a.preority);
				if( result == 0 )
				{
					result = a.id.CompareTo(b.id);
				}
				return result;
			});
			for (int i = 0; i < list.Count && i < 4; i++)
			{
				VisibleQuest quest = list[i];
				QuestShortcut qs = null;
				qs = new QuestShortcut(quest);
				qs.right = new Unit(0);
				qs.AppendTo(this);
				actionIcons.Add(qs);
			}
			for (int i = 0; i < actionIcons.Count; i++)
			{
				QuestShortcut qs = actionIcons[i];
				// Rows are 0.1736 sh apart, slightly more than the 0.1710 sh icon height.
				qs.top = new ScreenHeight(i * 0.1736f);
			}
		}

		public void Disable()
		{
			// Slides to left -0.21 over 0.3 s and hides only when the animation ends. Enable shows
			// the column first so the slide back is visible.
			Animate(0.3f, () =>
			{
				Hide();
			}, new LanteTra.UI.Animations.Left(-0.21f));
		}

		public void Enable()
		{
			Show();
			Animate(0.3f, new LanteTra.UI.Animations.Left(0f));
		}

		public override void Update()
		{
			base.Update();
			if(needRebuildList)
			{
				needRebuildList = false;
				UpdateList();
			}
		}

		public override void Remove()
		{
			base.Remove();
			Manager.onScriptAdded -= ScreptAdded;
			Manager.onScriptRemove -= ScriptRemoved;
			Manager.onScriptComplited -= ScriptComplited;
		}
	}
}
