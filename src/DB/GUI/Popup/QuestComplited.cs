/*
 * Celebrates a completed quest by showing its name, a background picture chosen by quest id and a
 * row of reward icons, plus a button that finishes the quest and flies the icons away before
 * closing. Instances are made only through Open, which defers construction through
 * NotificatorBase.CheckOverlay. The constructor locks two atlases and loads two bundles, and
 * Remove unlocks both atlases and unloads both bundles. The background arrives asynchronously, so
 * its callback checks removed before touching the container.
 */
namespace DB.GUI.Popup
{
	using LanteTra;
	using LanteTra.Develop;
	using DB.Progress.Quests;
	using LanteTra.UI;
	using LanteTra.UI.Animations;
	using DB.Progress.Rewards;
	using UnityEngine;
	using Color = LanteTra.UI.Animations.Color;
	using Rect = LanteTra.UI.Rect;
	using Font = LanteTra.UI.Font;

	public class QuestComplited : NotificatorBase
	{
		Atlas atlas;
		Label windowText;
		VisibleQuest quest;
		Element rewardContainer;

		/// <summary>
		/// Private: only Open in this class creates instances.
		/// </summary>
		QuestComplited(VisibleQuest quest) : base(Localization.GetString("popup.questComplited.title"))
		{
			this.quest = quest;
			this.zIndex = 350;

			this.windowBack.width = new ScreenHeight(1.0f);
			this.windowBack.height = new ScreenHeight(0.6552f);

			PrepareResources();
			CreateBackground();
			CreateRewards();

			new Label(new ScreenHeight(0.072f), Font.TextAlign.center, Font.TextVAlign.middle, null)
				.SetColorFilling()
				.SetText(quest.name)
				.Style("top:0.038sh;width:90%;height:0.1842sh;center:0px;z-index:10;")
				.AppendTo(this._container);

			// Escape does not close this popup; the handler only returns false.
			Environment.current.PushEscapeAction(() =>
			{
				return false;
			});
		}

		public static void Open(VisibleQuest quest)
		{
			NotificatorBase.CheckOverlay(() =>
			{
				new QuestComplited(quest);
			});
		}

		void PrepareResources()
		{
			this.atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");
			// No reference is kept to the quests atlas; ReleaseResourses unlocks it by name.
			Atlas.LockTemporary("texture/gui/atlas/quests/", "quests");

			BundleManager.LoadBundle("textures/gui/bmp_quests", "bmp_quests");
			BundleManager.LoadBundle("textures/gui/bmp_icons_small", "icon_small");
		}

		/// <summary>
		/// Mirrors PrepareResources except for the popup atlas, which Remove unlocks on its own.
		/// </summary>
		void ReleaseResourses()
		{
			Atlas.UnlockTemporary("quests");

			BundleManager.UnloadBundle("bmp_quests");
			BundleManager.UnloadBundle("icon_small");
		}

		void CreateBackground()
		{
			BundleManager.GetBundle("bmp_quests", (b) =>
			{
				// The bundle may arrive after the popup was removed, and then nothing is added.
				if (removed)
				{
					return;
				}

				// Starts fully transparent (#fff0) and fades to 20% alpha over 0.3 s only when the
				// quest picture is found.
				TexturedRect back = new TexturedRect()
					.SetSprite(atlas["silver.back"], SpriteSetMode.textureAndSize, 0, 0)
					.Style("width:100%;height:100%;pixel-correction:0.08,0.003,0.003,0.003#sh;color:#fff0;")
					.AppendTo(this._container) as TexturedRect;

				// Picture names are "picture_" plus the numeric quest id, for example picture_12
				// for id 12.
				string textureName = "picture_" + (int)quest.id;
				Texture tex = b.GetObjectOrNull<Texture>(textureName);
				if (tex != null)
				{
					back.SetTexture(tex).Animate(0.3f, new Color(new UnityEngine.Color(1, 1, 1, 0.2f)));
				}
				else
				{
					DevTools.Report("Quest icon not found", string.Empty, ReportLevel.warning);
				}
			});
		}

		void CreateRewards()
		{
			float scH = LanteTra.UI.GUI.screenHeight;

			new Label(new ScreenHeight(0.05f), Font.TextAlign.center, Font.TextVAlign.top, null)
				.SetText(Localization.GetString("quest.gui.reward"))
				.Style("width:100%;height:0.045sh;bottom:0.34sh;z-index:5;color:#aaa;")
				.AppendTo(_container);

			this.rewardContainer = new Rect()
				.Style("height:0.1842sh;width:60%;center:0px;bottom:0.14sh;z-index:5;")
					.AppendTo(_container);

			Progress.ProgressReward[] rewards = quest.rewards;
			if (rewards != null)
			{
				// Each icon gets a whole-pixel step of 14.5% of screen height; on a 1080-pixel
				// screen that is 156, so three rewards make the centred container 468 pixels wide.
				float pixelStep = (int)(scH * 0.145f);
				for (int i = 0; i < rewards.Length; i++)
				{
					Progress.ProgressReward r = rewards[i];
					AbstractQuestRewardIcon icon = AbstractQuestRewardIcon.CreateElement(rewards[i]);

					icon.left = new Unit(pixelStep * i);
					icon.AppendTo(rewardContainer);
				}

				rewardContainer.width = new Unit(pixelStep * rewards.Length);
			}

			new Garage.Quests.Content.GetRewardButton(GetQuestReward)
				.Style("center:0px;bottom:0.03sh;z-index:10;")
				.AppendTo(_container);
		}

		void GetQuestReward()
		{
			if (this.quest.state == Progress.Quests.QuestState.complited)
			{
				this.quest.Finish();

				float scH = LanteTra.UI.GUI.screenHeight;
				float scW = LanteTra.UI.GUI.screenWidth;
				// The target starts just past the right screen edge, slightly above the top.
				Vector2 targetPosition = new Vector2(scW + 0.12f * scH, -0.04f * scH);
				// The 0.16 screen heights are split across the rewards, for example four rewards
				// on a 1000-pixel screen give 40 pixels.
				float offset = quest.rewards != null ? scH * 0.16f / quest.rewards.Length : 0f;

				ActionSequence seq = new ActionSequence(10);
				this.rewardContainer.EachChildren((elem) =>
				{
					var pos = elem.v2Position;
					// Position is read before re-parenting and then set again as absolute left and
					// top, so the icon leaves the popup without jumping.
					elem.AppendToRoot();
					elem.left = new Unit(pos.x);
					elem.top = new Unit(pos.y);
					elem.zIndex = 500;
					// targetPosition is a captured local, so the scheduled animations read its
					// value at the time they run.
					targetPosition.x -= offset;

					seq.Add(0.075f, () =>
					{
						elem.Animate(0.55f, CurvesPrefab.smoothStart, () =>
						{
							elem.Remove();
						},
						new Left(targetPosition.x),
						new Top(targetPosition.y),
						new Scale(new Vector2(0.45f, 0.45f)));

						// The icon's first child and the element after it fade to transparent over
						// 0.7 s while the icon flies.
						elem.firstChild.Animate(0.7f, new Color(new UnityEngine.Color(1,1,1,0.0f)))
							.nextElement.Animate(0.7f, new Color(new UnityEngine.Color(1,1,1,0.0f)));
					});


				}, false);

				seq.Reverse();

				// Closes right after scheduling; the icons now hang from the root, and each
				// removes itself when its flight ends.
				this.Close();
			}
		}

		public override void Remove()
		{
			Environment.current.PopEscapeAction();
			Atlas.UnlockTemporary("popup");

			ReleaseResourses();
			base.Remove();
		}
	}
}
