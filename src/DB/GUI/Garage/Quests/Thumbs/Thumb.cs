/*
 * Card for one quest in the thumbnail column. It shows a picture loaded asynchronously from the
 * bmp_quests bundle, a title bar, a progress bar and a state icon. It follows the quest's progress
 * and state events while it exists: progress resizes the bar, completion switches to green
 * styling, and a finished quest asks the parent Container to remove the card. Tapping an
 * unselected card raises onSelected and then animates the selected look; the Container deselects
 * the previous card. Remove detaches the quest handlers.
 */
using DB.Progress.Quests;
using LanteTra;
using LanteTra.UI;
using System;
using UnityEngine;
using Font = LanteTra.UI.Font;
using Event = LanteTra.UI.Event;


namespace DB.GUI.Garage.Quests.Thumbs
{
	public class Thumb : Border
	{
		TexturedRect picture;
		Label titleLabel;
		TexturedRect icon;
		TexturedRect progress;
		TexturedRect iconHolder;

		Atlas atlas;
		Atlas atlasGarage;

		Container parentContaner;
		public readonly VisibleQuest quest;

		static Color selectedColor = new Color(0.6f, 0.69f, 0.73f);
		static Color deselectedColor = new Color(0.16f, 0.2f, 0.21f);

		const float animationTime = 0.2f;

		bool selected;

		public Thumb(VisibleQuest quest, Container parentContaner) : base(new ScreenHeight(0.0039f))
		{
			this.quest = quest;
			this.parentContaner = parentContaner;

			atlas = Atlas.Get("quests");
			atlasGarage = Atlas.Get("garage");
			
			Style("height:0.2039sh;width:0.35sh;right:0.0sh;z-index:25;");
			
			picture = new TexturedRect().Style("width:100%;height:100%;z-index:-20;color:#7f7f7f;").AppendTo(this) as TexturedRect;
			// The callback can run after the card is gone, so it first checks removed.
			BundleManager.GetBundle("bmp_quests", new Action<BundleDescriptor>((BundleDescriptor b) =>
				{
					if(this.removed)
						return;
					// The texture name comes from the quest id as an integer, for example
					// "picture_7".
					string texName = "picture_" + (int)quest.id;
					Texture t = b.GetObjectOrNull<Texture>(texName);
					if(t != null)
					{
						this.picture.SetTexture(t);
					}
					else
					{
						// With no texture the picture keeps its grey fill and a warning is
						// reported.
						LanteTra.Develop.DevTools.Report("Quest icon not found", string.Empty, LanteTra.Develop.ReportLevel.warning);
					}
				}));
			

			Element iconBack = new TexturedRect().Style("width:100%;height:0.0552sh;color:#000000c0;").AppendTo(picture);
			titleLabel = new Label(new ScreenHeight(0.04f), Font.TextAlign.center, Font.TextVAlign.top).SetText(this.quest.name).Style("width:100%;height:0.045sh;top:0.004sh;").AppendTo(iconBack) as Label;


			Element progressBack = new TexturedRect().SetSprite(atlas["thumb.progress.back"], SpriteSetMode.textureAndSize, 0, 0).Style("width:100%;bottom:0.008sh;pixel-correction:0,0.0105#sh;").AppendTo(picture);
			progress = new TexturedRect().SetSprite(atlas["thumb.progress.forward"], SpriteSetMode.textureAndSize, 0, 0).AppendTo(progressBack) as TexturedRect;
			// quest.progress is a fraction: 0.25 fills a quarter of the bar.
			progress.width = new Percent(quest.progress * 100f);

			iconHolder = new TexturedRect().Style("z-index:5;left:0.0sh;bottom:-0.001sh;").AppendTo(picture) as TexturedRect;
			
			AtlasSprite sprite;
			string iconFolder = "quest.icon." + quest.iconName;
			// Quests without a matching garage sprite fall back to the character icon.
			if(atlasGarage.ContainsSprite(iconFolder))
			{
				sprite = atlasGarage[iconFolder];
			}
			else
			{
				sprite = atlasGarage["quest.icon.character"];
			}
			icon = new TexturedRect().SetSprite(sprite, SpriteSetMode.textureOnly, 0, 0).Style("center:0px;middle:0px;").AppendTo(iconHolder) as TexturedRect;
			// Icons are drawn at 65% of the sprite size: a 100×80 sprite becomes 65×52.
			icon.width = sprite.width * 0.65f;
			icon.height = sprite.height * 0.65f;

			ApplayComplited(quest.state == QuestState.complited);

			color = deselectedColor;
			onTap += IconTap;

			quest.onProgressChanged += Quest_onProgressChanged;
			quest.onStateChanged += Quest_onStateChanged;
		}


		private void Quest_onStateChanged(Quest quest)
		{
			QuestState state = quest.state;
			// A finished quest removes the card; any other state only restyles it.
			if(state == QuestState.finished)
			{
				parentContaner.RemoveThumb(this);
			}
			else
			{
				ApplayComplited(state == QuestState.complited);
			}
		}

		private void Quest_onProgressChanged(Quest quest)
		{
			progress.width = new Percent(quest.progress * 100f);
		}

		void ApplayComplited(bool complited)
		{
			AtlasSprite backIcon;
			backIcon = new AtlasSprite();
			// Completed quests get a green back icon, a green tint and a green title gradient.
			// Other states get the blue-white look.
			if(complited)
			{
				backIcon = atlasGarage["quest.back.complited"];
				icon.color = new Color(0.7f, 1f, 0.7f);
				titleLabel
					.SDF_Effect_DropShadow(new Color(182/255f, 249/255f, 1, 80/255f), 0.1f, 0.33f)
					.SetColorFilling(new Color(140/255f, 250/255f, 192/255f), new Color(70/255f, 255/255f, 96/255f), Font.FontColorFilling.verticalGradient);
			}
			else
			{
				backIcon = atlasGarage["quest.back.progress"];
				icon.color = Color.white;
				titleLabel
					.SDF_Effect_DropShadow(new Color(182/255f, 249/255f, 1, 80/255f), 0.1f, 0.33f)
					.SetColorFilling(Color.white, new Color(140/255f, 191/255f, 250/255f), Font.FontColorFilling.verticalGradient);
			}

			iconHolder.SetSprite(backIcon, SpriteSetMode.textureOnly, 0, 0);
			// The holder is sized from the chosen back sprite, also at 65%.
			iconHolder.width = backIcon.width * 0.65f;
			iconHolder.height = backIcon.height * 0.65f;
		}

		public event Action<Thumb> onSelected;

		public void PrepareToFade()
		{
			 // Sets the off-position that Activation animates back to 0.
			 right = new ScreenHeight(0.4f);
		}

		public void Activation()
		{
			Animate(0.25f, CurvesPrefab.smoothStop, new LanteTra.UI.Animations.Right(0));
		}

		public void Deactivation()
		{
			Animate(0.25f, CurvesPrefab.smoothStop, new LanteTra.UI.Animations.Right(0.4f));
		}

		void IconTap(Element pSender, Event pEvent)
		{
			// Tapping the selected card does nothing, so there is no repeat click sound or
			// reselect.
			if(selected)
				return;
			Helpers.PlayClickSound(SoundActionID.tap_common);
			// Raised before Select so the Container deselects the previous card first.
			if(onSelected != null)
				onSelected(this);
			Select(false);
		}

		public void Select(bool forsed)
		{
			selected = true;
			// A forced select sets the selected look at once, as for the initial selection.
			// Otherwise the color and the 0.008 sh shift animate over animationTime.
			if(forsed)
			{
				color = selectedColor;
				picture.color = Color.white;
				right = new ScreenHeight(0.008f);
			}else
			{
				picture.StopAnimation().Animate(animationTime, new LanteTra.UI.Animations.Color(new Color(1, 1, 1)));
				StopAnimation().Animate(animationTime, new LanteTra.UI.Animations.Color(selectedColor), new LanteTra.UI.Animations.Right(0.008f));
			}
		}

		public void Deselect()
		{
			selected = false;
			// Dims the picture back to half grey and returns the card to right 0.
			picture.StopAnimation().Animate(animationTime, new LanteTra.UI.Animations.Color(new Color(0.5f, 0.5f, 0.5f)));
			StopAnimation().Animate(animationTime, new LanteTra.UI.Animations.Color(deselectedColor), new LanteTra.UI.Animations.Right(0));
		}
	
		public override void Remove()
		{
			base.Remove();
			// Unsubscribing stops quest events from reaching a removed card.
			quest.onProgressChanged -= Quest_onProgressChanged;
			quest.onStateChanged -= Quest_onStateChanged;
		}
	}
}
