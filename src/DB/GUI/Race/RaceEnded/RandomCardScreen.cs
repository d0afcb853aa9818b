/*
 * Runs an end-of-race bonus-card screen in which reward cards are dealt, shuffled on screen and
 * then opened by tapping. Execute builds one hidden card per reward, registers Update for
 * per-frame calls and starts FadeIn. FadeIn queues the card fade-ins and then starts the mix.
 * Update then moves through the Routine states by advancing routineProgress, and at the end of the
 * second mix phase it attaches tap handlers. Each tap goes through TapOnCard to OpenCard, which
 * counts opened cards, creates the take-cards button on the first open and picks the free, gold or
 * video method for the next tap.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB.Advertisement;
using DB.Activty;
using DB.Race;
using DB.Cards;
using DB.Progress;
using DB.GUI.Popup;

namespace DB.GUI.Race.RaceEnded {
	
	public class RandomCardScreen : RewardAction {
		
		/// <summary>
		/// Update switches on these states; idle and waitSelect do no per-frame work.
		/// </summary>
		private enum Routine {
			idle,
			initFade,
			mixPhase_1,
			mixPhase_2,
			waitSelect
		}
		
		/// <summary>
		/// After the shuffle, the array order is the on-screen slot order: positions, z-order and
		/// tap indices are all taken from it.
		/// </summary>
		public BigCard[] cardsGUI;
		/// <summary>
		/// When set and still closed, any card tapped through OpenCard trades screen positions with
		/// this card, and this card is opened instead.
		/// </summary>
		public BigCard forcedCard;
		/// <summary>
		/// The name the quest scripts use for forcedCard.
		/// </summary>
		public BigCard forcedCar
		{
			get { return forcedCard; }
			set { forcedCard = value; }
		}
		
		private Routine currentRoutine;
		
		private UpdatableObject upObject;
		private float routineProgress;
		
		private AnimationCurve curve_Z_Offset;
		private AnimationCurve curve_Y_Offset_Phase_1;
		private AnimationCurve curve_Y_Offset_Phase_2;
		
		private AnimationCurve curve_Rotate_Phase_1;
		private AnimationCurve curve_Rotate_Phase_2;
		
		private ProgressReward[] rewards;
		
		private ButtonNext buttonNext;
		
		private Element parentNode;
		
		private RaceMember player;

		/// <summary>
		/// Starts as free, so the first tap costs nothing; ShowSecondCardButtons changes it after
		/// each open.
		/// </summary>
		private CardOpenMethod currentOpeningMethod;
		
		/// <summary>
		/// Horizontal spacing between neighbouring cards, in screen heights; the middle value is
		/// the slot index that lands at centre 0.
		/// </summary>
		private float cardPosition_offset;
		private float cardPosition_middle;
		
		private bool freeSecondCard;
		/// <summary>
		/// While set, the take-cards button is created disabled, and the video method is not
		/// offered.
		/// </summary>
		private bool buttonBlocked;
		
		/// <summary>
		/// Counts only opens made through OpenCard; PreopenCard and PreopenAllCard leave it
		/// unchanged.
		/// </summary>
		private int openedCardsCount;
		
		/// <summary>
		/// Raised with the card that was actually opened, which can be forcedCard rather than the
		/// tapped one.
		/// </summary>
		public event Action<BigCard> onCardOpened;
		
		public RandomCardScreen(
			Element parent,
			ProgressReward[] rewards,
			RaceMember player
		)
		{
			this.player = player;
			this.parentNode = parent;
			
			parentNode = parent;
			
			this.rewards = rewards;
			
			Atlas atlas = Atlas.LockTemporary("texture/gui/atlas/cards/", "cards");
			
			this.currentOpeningMethod = CardOpenMethod.free;
			

		}
		
		protected override void Execute( Action onComplited, Element parentElement )
		{
			
			base.Execute(onComplited, parentElement);
			
			this.cardsGUI = new BigCard[rewards.Length];
			
			for (int i = 0; i < this.cardsGUI.Length; i ++)
			{
				BigCard card = BigCard.CreateElement(rewards[i]);
				this.cardsGUI[i] = card;
				card.AppendTo(parentNode).Hide();
				// Later slots draw above earlier ones: three cards get 10, 20 and 30.
				card.zIndex = i * 10 + 10;
			}
			
			upObject = new UpdatableObject(Update);
			routineProgress = 0.0f;
			
			// Stays registered until Remove, which unregisters it.
			LanteTra.Application.RegisterUpdatableObject(upObject);
			
			curve_Z_Offset = Common.CurveDeserealize("0.0009165902:0:0.4198484:0.4198484;0.4014249:0.9596077:-0.03248453:-0.03248453;0.8:0:0:0");
			curve_Y_Offset_Phase_1 = Common.CurveDeserealize("0:1:0:0;0.801465:0.1722404:-1.534717:-1.534717;0.9972503:0.04938271:-0.1282771:-0.1282771");
			curve_Rotate_Phase_1 = Common.CurveDeserealize("0:0:2.028174:2.028174;0.2166673:0.2822299:0.4656695:0.4656695;0.7675297:0.3607073:0.2916157:0.2916157;0.8269054:0.449472:2.130299:2.130299;1:1:0.5841071:0.5841071");
			
			curve_Y_Offset_Phase_2 = Common.CurveDeserealize("0:0.05000001:0:0;0.2:-0.05:-1.534717:-1.534717;1:-1:-0.1282771:-0.1282771");
			curve_Rotate_Phase_2 = Common.CurveDeserealize("0:1:1.820149:1.820149;1:2:0.3018344:0.3018344");
			

			FadeIn();
			
		}
		
		public void FadeIn()
		{
			
			currentRoutine = Routine.initFade;
			
			routineProgress = 0.0f;
			
			ActionSequence sequence = new ActionSequence(10);
			
			// Three cards give a middle of 1.0 and an offset of 0.35, so centres are -0.35, 0 and
			// 0.35 screen heights; two cards give -0.225 and 0.225.
			cardPosition_middle = (cardsGUI.Length - 1) / 2.0f;
			
			// Any other count leaves the offset at its earlier value, which is 0 on the first
			// call.
			switch (cardsGUI.Length)
			{
				case 1:
					cardPosition_offset = 0.0f;
					break;
				case 2:
					cardPosition_offset = 0.45f;
					break;
				case 3:
					cardPosition_offset = 0.35f;
					break;
			}
			
			for (int i = 0; i < this.cardsGUI.Length; i ++)
			{
				
				BigCard card = this.cardsGUI[i];
				card.center = new Unit((i - cardPosition_middle) * cardPosition_offset, SUnit.screenHeight);
				card.middle = new Unit(0.0f);
				
				// card is declared inside the loop, so each queued action fades in its own card.
				sequence.Add(0.1f, () => {
					
					card.FadeCardIn();
					
				});
				
			}
			
			// Queued after every card fade-in, so the mix starts only once the sequence reaches
			// this step.
			sequence.Add(1.7f, () => {
				StartMixPhase_1();
			});

		}
		
		private void StartMixPhase_1()
		{
			routineProgress = 0.0f;
			currentRoutine = Routine.mixPhase_1;
		}
		
		public void Remove()
		{
			
			// Unregisters the per-frame callback and releases the card atlas before Complited
			// hands control back; the card elements are not removed here.
			LanteTra.Application.RemoveUpdatableObject(upObject);
			
			Atlas.UnlockTemporary("cards");
			
			Complited();
			
		}
		
		public void Update( float dT )
		{

			switch (currentRoutine)
			{
				
				case Routine.idle:
					break;
					
				case Routine.initFade:
					
					routineProgress = Time.deltaTime * 0.5f;
					break;
					
				case Routine.mixPhase_1:
					
					// A rate of 2.2 per second makes each mix phase last about 0.45 seconds.
					routineProgress += Time.deltaTime * 2.2f;
					
					if (routineProgress >= 1.0f)
					{
						
						routineProgress = 0.0f;
						
						currentRoutine = Routine.mixPhase_2;
						
						//cards change
						
						for (int i = 0; cardsGUI.Length >= 3 && i < 20; i++)
						{
							
							switch (UnityEngine.Random.Range(0, 3))
							{
								case 0: {
									
									BigCard swap = cardsGUI[1];
									cardsGUI[1] = cardsGUI[0];
									cardsGUI[0] = swap;

									break;
								}
								case 1: {

									BigCard swap = cardsGUI[2];
									cardsGUI[2] = cardsGUI[0];
									cardsGUI[0] = swap;

									break;
								}
								case 2: {
									
									BigCard swap = cardsGUI[1];
									cardsGUI[1] = cardsGUI[2];
									cardsGUI[2] = swap;

									break;
								}
							}

						}
						
						// Rebuilds z-order from the new slot order, so cards keep drawing back to
						// front by slot.
						for (int i = 0; i < cardsGUI.Length; i++)
						{
							
							BigCard card = cardsGUI[i];
							
							card.zIndex = i * 10 + 10;
							
						}
						
					} else {
						
						for (int i = 0; i < cardsGUI.Length; i++)
						{
							
							BigCard card = cardsGUI[i];
							
							// Slot spacing is multiplied by the phase curve, so the cards move
							// between their spread positions and the centre.
							card.center = new Unit((i - cardPosition_middle) * cardPosition_offset * curve_Y_Offset_Phase_1.Evaluate(routineProgress), SUnit.screenHeight);
					
							// Zoom changes in opposite directions on either side of the middle;
							// the middle card of three keeps a zoom of 1.
							card.SetCardZoom(1.0f + curve_Z_Offset.Evaluate(routineProgress) * (i - cardPosition_middle) * 0.1f);
							
						}
						
						float angle = curve_Rotate_Phase_1.Evaluate(routineProgress) * -1.57f;
						SetAllCardRotations(angle);
						
					}
					
					break;
					
				case Routine.mixPhase_2:
					
					routineProgress += Time.deltaTime * 2.2f;
					
					if (routineProgress >= 1.0f)
					{
						
						// Clamped to 1 so the final pose below is drawn exactly. PrepareTapEvents
						// switches the routine to waitSelect, so this branch runs only once.
						routineProgress = 1.0f;
						
						PrepareTapEvents();
						
					}
					
					for (int i = 0; i < cardsGUI.Length; i++)
					{
						
						BigCard card = cardsGUI[i];
						
						card.center = new Unit((i - cardPosition_middle) * cardPosition_offset * curve_Y_Offset_Phase_2.Evaluate(routineProgress), SUnit.screenHeight);
						
					}
					
					float angle1 = curve_Rotate_Phase_2.Evaluate(routineProgress) * -1.57f;
					SetAllCardRotations(angle1);
					
					break;
			}
			
		}
		
		private void SetAllCardRotations (float angle)
		{
			for (int i = 0; i < cardsGUI.Length; i ++)
			{
				cardsGUI[i].SetCardRotation(angle);
			}
		}
		
		private void PrepareTapEvents()
		{
			
			
			currentRoutine = Routine.waitSelect;
			
			// Called before the handlers are attached, so any card already opened by then gets no
			// tap handler.
			player.RandomCardPreopen(this);
			
			for (int i = 0; i < cardsGUI.Length; i++)
			{
				
				// A fresh copy for each iteration, so every handler keeps its own slot index.
				int index = i;
				BigCard card = cardsGUI[index];
				
				if (!card.cardOpend)
					card.OnTap((s, e) => TapOnCard(index));
				
			}
		}
		
		private void TapOnCard(int index)
		{
			
			BigCard card = cardsGUI[index];
			
			// A card opened since its handler was attached ignores further taps.
			if (card.cardOpend)
				return;
			
			switch (currentOpeningMethod)
			{
				
				case CardOpenMethod.free:
					OpenCard(card);
					break;
					
				case CardOpenMethod.gold:
					
					// Each card costs 40 gold: with 25 gold, NeedMoreGold is shown with a
					// shortfall of 15 and nothing opens.
					if (PlayerState.gold < 40)
					{
						new NeedMoreGold(40 - PlayerState.gold);
					}
					else
					{
						// OpenCard can return without opening, so gold is charged and logged only
						// if the opened count actually rose.
						int openedBefore = openedCardsCount;
						OpenCard(card);
						if (openedCardsCount > openedBefore)
						{
							PlayerState.AddGold(-40);
							Metrics.LogEvent("gold.spend", new MetricEventParam("race.openCard"));
						}
					}
					
					break;
					
				case CardOpenMethod.video:
					
					Advertisement.Advertisement.active.StartRewardedVideo((result) => {
						
						Debug.Log("Open card video complited");
						
						if (result == VideoViewResult.success)
						{
							Metrics.LogEvent("payment", new MetricEventParam("advertisement", "race.openCard"));
							
							// The open runs after the current update rather than inside the ad
							// callback, and only on a successful view.
							LanteTra.Environment.ExecuteAfterUpdate(() => {
								OpenCard(card);
							}, "Card Open by Ads");
						}
						
					});
					
					break;
					
			}
			
		}
		
		public void PreopenCard()
		{
			// Opens a random slot directly, skipping the forced-card swap, the counter and the
			// button logic in OpenCard.
			BigCard card = cardsGUI[UnityEngine.Random.Range(0, cardsGUI.Length)];
			card.OpenCard(CardSource.race);
		}
		
		public void PreopenAllCard()
		{
			
			for (int i = 0; i < cardsGUI.Length; i++)
			{
				BigCard card = cardsGUI[i];
				card.OpenCard(CardSource.race);
			}
			
			// Unlike the first open in OpenCard, this button is always faded in, whatever
			// buttonBlocked holds.
			buttonNext = (ButtonNext)new ButtonNext(Localization.GetString("race.ending.bonuscard.takecards"), Remove)
				.Style("width:0.4473sh;bottom:0.100sh;right:0.2105sh;")
				.AppendTo(parentNode)
				.FadeIn(0.25f);
			
		}
		
		public void BlockNextButton ()
		{
			
			buttonBlocked = true;
			
		}
		
		public void UnlockNextButton ()
		{
			
			buttonBlocked = false;
			
			if (buttonNext != null)
			{
				buttonNext.Disable(false);
			}
			
		}
		
		public void ShowSecondCardButtons ()
		{
			
			// Video is offered only while the ad is ready, fewer than two cards have been opened
			// and the button is not blocked; otherwise the gold price applies.
			if (Advertisement.Advertisement.active.videoReady && openedCardsCount < 2 && !buttonBlocked)
			{
				currentOpeningMethod = CardOpenMethod.video;
			}
			else
			{
				currentOpeningMethod = CardOpenMethod.gold;
			}
			
			for (int i = 0; i < cardsGUI.Length; i++)
			{
				
				BigCard card = cardsGUI[i];
				
				if (!card.cardOpend)
					card.CreateOpeningMethodIcon(currentOpeningMethod);
				
			}
			
		}
		
		private void OpenCard (BigCard card)
		{
			
			// The swap keeps the tapped screen spot: the forced card moves there and opens, and
			// the tapped card takes its old place.
			if (forcedCard != null && !forcedCard.cardOpend && card != forcedCard)
			{
				
				Unit swap = card.center;
				card.center = forcedCard.center;
				forcedCard.center = swap;
				
				card = forcedCard;
				
			}
			
			Debug.Log("Открытие карты " + currentOpeningMethod);
			
			// The first open creates the take-cards button. Later opens need a paid method, since
			// free returns here without counting. From the fourth try onward nothing opens.
			switch (openedCardsCount)
			{
				
				case 0:
					
					card.OpenCard(CardSource.race);
					
					buttonNext = (ButtonNext)new ButtonNext(Localization.GetString("race.ending.bonuscard.takecards"), Remove)
						.Style("width:0.4473sh;bottom:0.100sh;right:0.2105sh;")
						.AppendTo(parentNode);

					if (buttonBlocked)
					{
						buttonNext.Disable(true);
					}
					else
					{
						buttonNext.FadeIn(0.25f);
					}
					
					break;
					
				case 1:
				case 2:
					
					if (currentOpeningMethod == CardOpenMethod.free)
						return;
					
					card.OpenCard(CardSource.race);
					
					if (buttonBlocked)
						buttonNext.Disable(false);
					
					break;
					
				default:
					return;
			}
			
			// Counting before ShowSecondCardButtons lets the method choice see the new total.
			openedCardsCount++;
			
			ShowSecondCardButtons();
			
			if (onCardOpened != null)
				onCardOpened(card);
		}
	}

}
