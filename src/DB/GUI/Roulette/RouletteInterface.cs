/*
 * Builds the roulette screen: a tiled strip of reward slots, side borders, prize markers, the spin
 * and free-spin panels and a Continue button. Slots come from the reward list generated for
 * RouletteDataManager.seed, and a weighted draw with that seed picks PrizeElement, the slot
 * RouletteMotor must stop on. Update drives the motor each frame. When a spin starts the motor
 * calls HideAllPanel, and when it stops on the prize it calls WaitingAccept, which applies the
 * reward and draws a new seed. Continue then calls ShowAllPanel, which rebuilds the slots and
 * rebinds the motor.
 */
using System;
using System.Collections.Generic;
using DB.Events;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;
using Random = UnityEngine.Random;
using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;
using DB.Progress;
using DB.Progress.Rewards;
using DB.Roulette;

namespace DB.GUI.Roulette
{
	public class RouletteInterface
	{
		public RouletteMotor engine;

		private Element prizeElement;
		private Label freeRotateCountLabel;

		public Element holder;
		public ButtonShared continueButton;
		SpinButtonsPanel spinButtonsPanel;
		FreeRotatePanel freeRotateField;

		TexturedRect topTarget;
		TexturedRect bottomTarget;

		Element parent;
		Atlas rouletteAtlas, sharedAtlas;

		public RoulettePrize face;

		Dictionary<ProgressReward, Element> dictProgressReward;
		public Element PrizeElement;

		private struct RandomStruct
		{
			public int headRange; // Верхняя граница от 0
			public string nameElement;
		}

		/// <summary>
		/// Both atlases are fetched before LoadResources because building the holder reads
		/// rouletteAtlas.
		/// </summary>
		public RouletteInterface(Element parent)
		{
			rouletteAtlas = Atlas.Get("roulette");
			sharedAtlas = Atlas.Get("shared");

			this.parent = parent;

			LoadResources();
		}

		public void LoadResources()
		{
			// Paired with UnlockTemporary("cards") in UnloadResources.
			Atlas.LockTemporary("texture/gui/atlas/cards/", "cards");

			CreateRewardsHolder();

			// Stop line for the motor: half the screen aspect ratio, shifted back by the holder's
			// left pixel correction so it lines up with the holder's own coordinates.
			// The slots' positions are in screen heights; the correction is kept in its own unit.
			StyleRect correction = holder.pixelSizeCorrect;
			float correctionLeft = correction.unitType == SUnit.pixel ? correction.left / LanteTra.UI.GUI.screenHeight : correction.left;
			float iR_R = LanteTra.UI.GUI.aspectRation / 2f - correctionLeft;

			// Created after CreateRewardsHolder because the motor's constructor reads holder and
			// its first child slot.
			engine = new RouletteMotor(this, iR_R, HideAllPanel, WaitingAccept);

			holder.OnFingerDrag(HolderDrag);

			// Both subscriptions are removed in UnloadResources; a spin-allowed event starts the
			// motor, which calls HideAllPanel first.
			Manager.onRoulette_FreeChanged += OnRouletteFreeChanged;
			RouletteAction.allowSpin += AllowSpin;
		}

		#region Draw

		void CreateRewardsHolder()
		{
			float h = LanteTra.UI.GUI.screenHeight;
			AtlasSprite back = rouletteAtlas["rewards.contener.tile"];
			Element backGround =
				new TileTextureRect()
					.SetTexture(back.texture, back.uv,
						new Vector2(0.1315f, 0.1315f) * h).
					Style("width:100%;height:0.2552sh;bottom:0.2302sh;")
					.SetName("backGround")
					.AppendTo(parent);

			holder =
				new TexturedRect()
					.Style("width:100%;height:100%;color:#fff1;pixel-correction:0,0.0828#sh;")
					.SetName("holder")
					.AppendTo(backGround);

			AtlasSprite borderL = rouletteAtlas["rewards.contener.border"];
			new StretchVertical(new ScreenHeight(0.0131f)).
				SetSprite(borderL, new Unit(10f)).
				AppendTo(backGround).
				Style("middle:0px;left:0.0815sh;z-index:20;height:0.246sh;");

			new StretchVertical(new ScreenHeight(0.0131f)).
				SetSprite(borderL.FlopU(), new Unit(10f)).
				AppendTo(backGround).
				Style("middle:0px;right:0.0815sh;z-index:20;height:0.246sh;");

			spinButtonsPanel = new SpinButtonsPanel().AppendTo(parent) as SpinButtonsPanel;
			freeRotateField = new FreeRotatePanel().AppendTo(parent) as FreeRotatePanel;

			continueButton =
				new ContinueButton(ShowAllPanel).
					Style("center:0px;bottom:0.0565sh;").Hide().
					AppendTo(parent) as ButtonShared;

			CreateTarget();
			CreateRouletteSlots(holder);
		}

		#endregion Draw

		#region UI action

		private void AllowSpin()
		{
			if (engine != null)
				engine.OnAllowSpin();
		}

		private void OnRouletteFreeChanged(Roulette_FreeChanged changed)
		{
		}

		public void UnloadResources()
		{
			engine.Destroy();

			Atlas.UnlockTemporary("cards");

			Manager.onRoulette_FreeChanged -= OnRouletteFreeChanged;
			RouletteAction.allowSpin -= AllowSpin;
		}

		/// <summary>
		/// Passed to the motor as its end callback and receives the slot it stopped on. The reward
		/// is read from that slot's "reward" attribute and applied, then a new seed is drawn so the
		/// next slot rebuild uses different data.
		/// </summary>
		private void WaitingAccept(Element prizeElement)
		{
			GameProgress.EndAtomicTransaction();
			ProgressReward reward = prizeElement.GetAttribute<ProgressReward>("reward");
			reward.ApplayReward();

			SetPrize(RoulettePrize.CreateElement(reward));

			RouletteDataManager.NewSeed();
			continueButton.Show();
		}

		/// <summary>
		/// Slots are redrawn before engine.ReInit so the motor binds to the new first slot; the
		/// drag handler removed by HideAllPanel is attached again.
		/// </summary>
		public void ShowAllPanel()
		{
			continueButton.Hide();
			spinButtonsPanel.Come();
			freeRotateField.Come();
			topTarget.Hide();
			bottomTarget.Hide();

			RedrawRouletteSlots();

			if (face != null)
				face.Empty();
			engine.ReInit(holder);
			holder.OnFingerDrag(HolderDrag);
		}

		/// <summary>
		/// The motor's start callback; removing the drag handler keeps the player from moving the
		/// strip during a spin.
		/// </summary>
		public void HideAllPanel()
		{
			spinButtonsPanel.Leave();
			freeRotateField.Leave();

			topTarget.Show();
			bottomTarget.Show();

			SetPrize(new UnknownPrize());

			holder.OnFingerDrag_Remove(HolderDrag);
		}

		private void RedrawRouletteSlots()
		{
			holder.
				EachChildren(
					(element) => {
						element.Remove();
					}, false);

			Element elem = CreateRouletteSlots(holder);
		}

		#endregion UI action

	#region MotorRoulette

		/// <summary>
		/// Mostly vertical drags are ignored. The motor receives the total horizontal pixel offset
		/// from the touch start and turns it into per-update steps; resetting prevState when the
		/// touch ends makes the next drag start from zero.
		/// </summary>
		void HolderDrag(Element sender, Event ev)
		{
			FingerTouchState touch = ev.touchState;
			var delta = touch.position - touch.startPosition;
			if (Mathf.Abs(delta.x) < Mathf.Abs(delta.y))
				return;

			touch.onEnded += ((t) => { engine.prevState = 0.0f; });

			touch.onUpdate += ((t) =>
                 {
                     var x = touch.position - touch.startPosition;
                     engine.FreeMoveRoulette(x.x);
                 });
		}
		#endregion

		/// <summary>
		/// The previous prize face is emptied before the new one is appended.
		/// </summary>
		public void SetPrize(RoulettePrize prize)
		{
			if (face != null)
				face.Empty();

			face =
				prize.
					Style("width:0.4671sh;height:0.4144sh;center:0px;top:0.0644sh;").
					AppendTo(parent) as RoulettePrize;
		}

		/// <summary>
		/// Unity's Random is seeded with the current seed and its previous state is restored at the
		/// end. Each reward must be a distinct object, since Dictionary.Add throws on a repeated
		/// key. Weights 5,3,2 give a range of 10; a draw of 6 leaves 1, then -2, so the second slot
		/// becomes PrizeElement. With all weights zero, PrizeElement stays null. The given parent
		/// is returned.
		/// </summary>
		public Element CreateRouletteSlots(Element _parent)
		{
			DataRoulette data = new DataRoulette(RouletteDataManager.seed);
			List<DB.Roulette.RandomStruct> listStruct = data.GenerateRandomReward();

			PrizeElement = null;
			Random.State newRandState = Random.state;
			Random.InitState(RouletteDataManager.seed);

			dictProgressReward = new Dictionary<ProgressReward, Element>();
			RInterface lis = new RInterface(_parent);
			int maximumHeadRange = 0;
			for (int i = 0; i < listStruct.Count; i++)
			{
				DB.Roulette.RandomStruct rs = listStruct[i];
				var v = AbstractRouletteRewardIcon.CreateElement(rs.reward);
				lis.AddElement(v, i);
				dictProgressReward.Add(rs.reward, v);
				maximumHeadRange += rs.weightWinChance;
			}

			var val = Random.Range(0, maximumHeadRange);
			foreach (var rs in listStruct)
			{
				val -= rs.weightWinChance;
				// Победил ли игрок
				if (val >= 0) continue;

				// Победил и мы берем нужный элемент
				PrizeElement = dictProgressReward[rs.reward];
				break;
			}

			Random.state = newRandState;
			return _parent;
		}

		/// <summary>
		/// Two markers above and below the strip, the lower one flipped vertically, hidden until a
		/// spin starts.
		/// </summary>
		private void CreateTarget()
		{
			AtlasSprite prizeTargetSprite = rouletteAtlas["rewards.target"];
			topTarget =
				new TexturedRect().SetSprite(prizeTargetSprite, SpriteSetMode.textureAndSize).
					Style("bottom:0.4657sh;center:0px;z-index:30;").Hide().
					AppendTo(parent) as TexturedRect;

			bottomTarget =
				new TexturedRect().SetSprite(prizeTargetSprite.FlopV(), SpriteSetMode.textureAndSize).
					Style("bottom:0.2078sh;center:0px;z-index:30;").Hide().
					AppendTo(parent) as TexturedRect;
		}


		public void Update()
		{
			engine.Do();
		}



	}

	/// <summary>
	/// Places slots left to right on the given parent, not on itself, starting at 0.0289sh with a
	/// 0.0197sh gap, the same gap the motor keeps. With widths of 0.1, the second slot's left is
	/// 0.1486sh.
	/// </summary>
	public class RInterface:Rect
	{
		private readonly Rect data;

		private Element parent;

		private float distance = 0.0289f;

	public RInterface(Element _parent)
		{
			parent = _parent;
		}


		public void AddElement(AbstractRouletteRewardIcon element, int num)
		{
			element.left = new Unit(distance, SUnit.screenHeight);
			element.name = String.Format("listRouletteElements {0}", num);
            element.AppendTo(parent);

            distance += element.width.value + 0.0197f;
		}

	}
	
}
