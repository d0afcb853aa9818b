/*
 * Runs the chest-opening screen from start to finish. The constructor makes itself `current`,
 * locks the card atlas and icon bundles, and blocks the escape action and the quest-completing
 * window. It then freezes the camera, pushes a GUI root and spawns the chest models. It also
 * generates and applies the rewards and builds one hidden face-down card per reward. After
 * flipTime, CreateCardHolder fades in the container, and FirstCard is handed PrepareCardGUI, which
 * slides the cards into a row and flips them. A tap on the background then executes the reward
 * actions, and Remove undoes each acquisition before `onComplited` is invoked.
 */
using System;
using System.Collections.Generic;
using DB.Activty;
using DB.Chest;
using DB.Events;
using DB.GUI.TopBar;
using DB.Progress;
using LanteTra;
using LanteTra.Math;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;
using GUI = LanteTra.UI.GUI;
using Timer = LanteTra.Timer;
using Environment = LanteTra.Environment;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Chests
{
	using Quests = DB.Progress.Quests;
	public class ChestOpening
	{
		/// <summary>
		/// Set by the constructor and cleared by Remove only while it still points at this
		/// instance.
		/// </summary>
		public static ChestOpening current;
		public event Action onComplited;

		Chest.Chest chest;

		Environment currentEnvironment;

		Atlas cardAtlas;
		ScrollingZoneHorizontal cardHolder;

		List<ProgressReward> rewards;

		MainGameCamera environmentCamera;
		LanteTra.UI.GUI currentGUI;
		GameObject studioGO;
		GameObject chestGO;

		const float fadeTime = 0.85f;
		Element background;

		const float flipTime = 1.5f;
		/// <summary>
		/// Filled by CreateCardGUI in reward order, so card i belongs to rewards[i].
		/// </summary>
		BigCard[] cardsGUI;

		public ChestOpening (Chest.Chest chest, Action onComplited)
		{
			ChestOpening.current = this;

			this.onComplited = onComplited;
			this.chest = chest;

			// Each resource taken here and below is released in Remove: the atlas by
			// UnlockTemporary, the bundles by UnloadBundle, the escape action by PopEscapeAction.
			cardAtlas = Atlas.LockTemporary ("texture/gui/atlas/cards/", "cards");
			BundleManager.LoadBundle ("textures/gui/bmp_icons_big", "icon_big");
			// The cards' icons (SmallCard.SetIcon), wherever the chest is opened from.
			BundleManager.LoadBundle ("textures/gui/bmp_icons_small", "icon_small");

			currentEnvironment = Environment.current;
			currentEnvironment.PushEscapeAction (() => false);

			CreateBaseGUI ();
			CreateChestContent ();
			CreateChestStudio ();

			// The card holder is built only after flipTime (1.5 s), so the chest models are on
			// screen alone first.
			ActionSequence ac = new ActionSequence (5, true);
			ac.Add (flipTime, CreateCardHolder);

			Quests.VisibleQuest.LockComplitingWindow ();
		}

		void CreateChestContent ()
		{
			rewards = chest.CreateContent ();
			try {
				Manager.Chest_OpeningProcessing (chest, rewards);

				CreateCardGUI ();
				RewardAction.EnableRewards ();
			} catch (Exception e) {
				Debug.LogException (e);
				// The rewards still apply below; the flip shows the cards that were made.
				if (rewards == null)
					rewards = new List<ProgressReward> ();
				// If CreateCardGUI threw partway, the array has trailing nulls, and if it never
				// ran it is null; either way only the cards actually built are kept.
				cardsGUI = Array.FindAll (cardsGUI ?? new BigCard [0], card => card != null);
			}

			// Rewards are applied even when processing or card creation failed above.
			if (rewards != null) {
				foreach (ProgressReward reward in rewards) {
					Manager.Resource_CardOpened (reward, Cards.CardSource.chest);
					reward.ApplayReward ();
				}
			}
		}

		void CreateBaseGUI ()
		{
			environmentCamera = currentEnvironment.GetCamera ();
			// Rendering stays stopped until Remove calls ContinueRendering.
			RenderTexture screen = environmentCamera.CaptureScreenAndStopRendering (0);

			currentGUI = currentEnvironment.gui;
			currentGUI.PushRoot ();

			new TopBar.TopBar (Environment.current, true);
		}

		void CreateChestStudio ()
		{
			studioGO = GameObject.Instantiate (Resources.Load<GameObject> ("models/chest/studio"));
			Transform trStudio = studioGO.transform;
			trStudio.position = Vector3.zero;
			trStudio.rotation = Quaternion.identity;

			CreateChest ();
		}

		void CreateChest ()
		{
			chestGO = GameObject.Instantiate (Resources.Load ("models/chest/chest_" + chest.chestModel)) as GameObject;
			Transform chestTransform = chestGO.GetComponent<Transform> ();
			chestTransform.position = Vector3.zero;
		}

		void CreateCardHolder ()
		{
			float width = LanteTra.UI.GUI.screenHeight;

			Atlas shared = Atlas.Get ("shared");
			AtlasSprite _as = shared ["screen.shader"];
			background = new TileTextureRect ()
			.SetTexture (_as.texture, _as.uv, new Vector2 (0.10f, 0.07f) * width, Vector2.zero)
			.Style ("width:100%;height:100%;z-index:10;color:#fff0;")
			.AppendToRoot ()
			;
			// Every element here starts as transparent white (#fff0) and animates to white, which
			// fades it in; the background takes 0.425 s.
			background.Animate (0.5f * fadeTime, new Animations.Color (Color.white));


			_as = cardAtlas ["chest.contener.tile"];
			Element holder = new TileTextureRect ()
			.SetTexture (_as.texture, _as.uv, new Vector2 (0.15f, 0.15f) * width, Vector2.zero)
			.Style ("width:100%;height:0.4513sh;top:0.2631sh;color:#fff0;")
			.AppendTo (background)
			;

			Element topBorder = new TexturedRect ()
			.SetSprite (cardAtlas ["chest.contener.top"], SpriteSetMode.textureAndSize)
			.Style ("width:100%;top:-0.071sh;color:#fff0;")
			.SetOuter (background)
			.AppendTo (holder)
			;

			Element bottomBorder = new TexturedRect ()
			.SetSprite (cardAtlas ["chest.contener.bottom"], SpriteSetMode.textureAndSize)
			.Style ("width:100%;bottom:-0.074sh;color:#fff0;")
			.SetOuter (background)
			.AppendTo (holder)
			;

			Element splitter = new TexturedRect ()
			.SetSprite (cardAtlas ["chest.title.splitter"], SpriteSetMode.textureAndSize)
			.Style ("width:1.15sh;top:0.175sh;color:#fff0;")
			.AppendTo (background)
			;

			Element titleLabel = new Label (new ScreenHeight (0.057f), Font.TextAlign.left, Font.TextVAlign.top)
			.SetText (Localization.GetString ("chest.opening.containt"))
			.Style ("top:0.185sh;width:1.15sh;left:0.3sh;color:#fff0;")
			.AppendTo (background)
			;

			// With fadeTime 0.85 the offsets come out as: holder 0.30 s, splitter 0.38 s, borders
			// 0.47 s, FirstCard 0.72 s, title 0.81 s, tap label 3.0 s.
			ActionSequence seq = new ActionSequence (10, true);
			seq.Add (0.35f * fadeTime, () => holder.Animate (0.35f * fadeTime, new Animations.Color (Color.white)));
			seq.Add (0.35f * fadeTime + 0.1f * fadeTime, () => splitter.Animate (0.35f * fadeTime - 0.05f * fadeTime, new Animations.Color (Color.white)));
			seq.Add (0.35f * fadeTime + 0.2f * fadeTime, () => {
				topBorder.Animate (0.35f * fadeTime, new Animations.Color (Color.white));
				bottomBorder.Animate (0.35f * fadeTime, new Animations.Color (Color.white));
			});
			seq.Add (0.35f * fadeTime + 0.5f * fadeTime, () => {
				FirstCard firstCard = new FirstCard (PrepareCardGUI)
					.Style ("top:0.06sh;left:0.1973sh;")
					.AppendTo (holder) as FirstCard
				;
			});
			seq.Add (0.35f * fadeTime + 0.6f * fadeTime, () => titleLabel.Animate (0.6f * fadeTime, new Animations.Color (Color.white), new Animations.Left (0.1f)));
			seq.Add (3.0f, () => {

				Element tapToContinue = new Label (new Unit (0.05f, LanteTra.UI.SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
					.SetText (Localization.GetString ("chest.opening.tapToContinue"))
					.Style ("bottom:0.05sh;height:0.06sh;width:100%;color:#7770;")
					.AppendTo (background).Hide ()
					.FadeIn (0.3f, null)
				;

				// The tap handler is attached only once the prompt appears, so the screen cannot
				// be dismissed earlier.
				background.onTap += ContinueTap;
			});
			seq.CalculateDeleys ();

			cardHolder = new ScrollingZoneHorizontal ().Style ("width:100%;height:100%;")
				.AppendTo (holder) as ScrollingZoneHorizontal
			;
			// Scrolling stays blocked until the flip routine in PrepareCardGUI completes.
			cardHolder.BlockScrilling (true);
		}

		void ContinueTap (Element pSender, LanteTra.UI.Event pEvent)
		{
			// Detaching first means repeated taps cannot execute the rewards twice.
			pSender.onTap -= ContinueTap;
			DB.Activty.RewardAction.ExecuteRewards (background, () => {
				RewardAction.DesableRewards ();
				// Teardown and the completion callback run only after ExecuteRewards reports back.
				Remove ();
				if (onComplited != null) {
					onComplited ();
				}
			});
		}

		void CreateCardGUI ()
		{
			cardsGUI = new BigCard [rewards.Count];
			for (int i = 0, lenght = rewards.Count; i < lenght; i++) {
				ProgressReward reward = rewards [i];
				BigCard card = BigCard.CreateElement (reward);
				card.Style ("top:0.06sh;left:0.1973sh;");
				// A higher zIndex places later cards above earlier ones while they are stacked at
				// the starting position.
				card.zIndex = i * 6;
				card.TurnToShirt ();
				card.Hide ();

				cardsGUI [i] = card;
			}
		}

		#region animations
		void PrepareCardGUI ()
		{
			float width = LanteTra.UI.GUI.screenHeight;

			// Each card takes 0.24 sh plus a 0.05 sh gap after a 0.05 sh margin; for 3 rewards,
			// (0.05 + 3 × 0.29) = 0.92 sh.
			float holderSize = (0.05f + rewards.Count * (0.24f + 0.05f)) * width;
			cardHolder.scrollingZoneSize = holderSize;

			foreach (BigCard card in cardsGUI) {
				card.Show ().AppendTo (cardHolder);
			}

			// Flip starts are staggered across 0.4 of the progress range; with 4 cards, each
			// starts 0.1 after the previous one.
			float rotationOffset = (0.4f / rewards.Count);
			float rotationLength = 0.3f;

			ProgressRoutine prCards = new ProgressRoutine ((progress) => {
				// Scaling by 1.3 finishes the slide at progress ≈ 0.77, before the last flips end.
				float localProgress = Interpolation.HermiteCubicSimple (0, 0, Mathf.Clamp (progress * 1.3f, 0, 1));

				for (int i = 0, lenght = cardsGUI.Length; i < lenght; i++) {
					BigCard card = cardsGUI [i];
					// Card i moves from the shared start left of 0.1973 sh to 0.05 + i × 0.29 sh;
					// card 2 ends at 0.63 sh.
					float left = Mathf.Lerp (0.1973f, 0.05f + i * (0.24f + 0.05f), localProgress);
					card.left = new ScreenHeight (left);

					// Card i flips during progress 0.3 + i × offset up to 0.3 later; with 4 cards,
					// card 3 flips over 0.6–0.9, so every flip ends before progress reaches 1.
					float prog = Mathf.Max (Mathf.Min (1, (progress - i * rotationOffset - 0.3f) / rotationLength), 0);
					// The rotation goes from π to 0, matching the TurnToShirt state the cards were
					// created in.
					card.SetCardRotation (Mathf.Lerp (3.1415925f, 0, Interpolation.HermiteCubicSimple (0, 0, prog)));
				}
			}, flipTime);

			// Once all flips finish, each card runs its progress animation and the row becomes
			// scrollable.
			prCards.onComplited = () => {
				foreach (BigCard card in cardsGUI) {
					card.AnimateProgress ();
				}

				cardHolder.BlockScrilling (false);
			};

			prCards.Start ();
		}

		#endregion

		void Remove ()
		{
			GameObject.Destroy (chestGO);
			GameObject.Destroy (studioGO);

			environmentCamera.ContinueRendering ();

			currentGUI.PopRoot ();
			
			Atlas.UnlockTemporary ("cards");

			BundleManager.UnloadBundle ("icon_big");
			BundleManager.UnloadBundle ("icon_small");

			currentEnvironment.PopEscapeAction ();

			Quests.VisibleQuest.UnlockComplitingWindow ();

			// A newer ChestOpening may already have replaced `current`, and it must not be
			// cleared.
			if (current == this) {
				current = null;
			}
		}
	}
}
