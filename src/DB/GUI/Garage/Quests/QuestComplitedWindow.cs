/*
 * Full-screen overlay for a quest. The private constructor locks the quests atlas and loads two
 * bundles before drawing anything. It then captures the current camera frame, stops that camera's
 * rendering and uses the frame as its own texture, with a tiled shared sprite drawn over it.
 * Remove undoes each step: it resumes the camera and releases the atlas and both bundles.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using DB.Events;
using DB.Core.Control;
using DB.Progress.Quests;
using System;

namespace DB.GUI.Garage.Quests
{	
	public class QuestComplitedWindow : TexturedRect
	{
		Camera3D camera;
		TileTextureRect container;

		Atlas atlasShared;

		GUI.Garage.Quests.Content.ContentHolder questContent;

		VisibleQuest quest;

		/// <summary>
		/// Open is the way in, because it pushes a fresh GUI root before this runs.
		/// </summary>
		QuestComplitedWindow(VisibleQuest quest)
		{
			atlasShared = Atlas.Get("shared");
			this.quest = quest;

			Atlas.LockTemporary("texture/gui/atlas/quests/", "quests");
			BundleManager.LoadBundle("textures/gui/bmp_quests", "bmp_quests");
			BundleManager.LoadBundle("textures/gui/bmp_icons_small", "icon_small");

			CaptureScreenshot();
			CreateBaskground();
			CreateQuestContant();
		}

		void CaptureScreenshot()
		{
			camera = LanteTra.Environment.current.GetCamera();
			// The window appends itself to the root pushed in Open and shows the frozen frame
			// full-screen.
			SetTexture(camera.CaptureScreenAndStopRendering()).Style("width:100%;height:100%;pixel-correction:1;").AppendToRoot();
		}

		void CreateBaskground()
		{
			var bacAtlas = atlasShared["screen.shader"];
			container = new TileTextureRect().SetTexture(bacAtlas.texture, bacAtlas.uv, new Vector2(100, 70), Vector2.zero).Style("width:100%;height:100%;z-index:10;").AppendTo(this) as TileTextureRect;
		}

		void CreateQuestContant()
		{
		}

		public override void Remove()
		{
			base.Remove();
			// camera is set in CaptureScreenshot, so Remove relies on the constructor having
			// completed.
			camera.ContinueRendering();
			Atlas.UnlockTemporary("quests");
			BundleManager.UnloadBundle("bmp_quests");
			BundleManager.UnloadBundle("icon_small");
		}

		public static void Open(VisibleQuest quest)
		{
			// The root is pushed first so AppendToRoot in CaptureScreenshot lands on the new root.
			LanteTra.UI.GUI.active.PushRoot();
			new QuestComplitedWindow(quest);
		}
	}
}
