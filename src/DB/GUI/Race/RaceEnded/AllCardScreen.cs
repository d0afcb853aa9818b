/*
 * Post-race reward step that shows each ProgressReward as a BigCard, spreads the cards
 * horizontally, deals them face-down, opens them one by one and then waits for a button. The
 * constructor only stores the parent and the rewards. Execute builds the cards, temporarily locks
 * the "cards" atlas and calls FadeIn, which schedules every animation on an ActionSequence. The
 * button calls Remove, which unlocks the atlas and calls Complited to hand control back through
 * RewardAction. FadeIn reads cardsGUI, so it needs Execute to have run first.
 */
using System;
using DB.Cards;
using DB.Progress;
using LanteTra.UI;
using DB.Activty;
using LanteTra;
using UnityEngine;
using LanteTra.Tools.Unity;


namespace DB.GUI.Race.RaceEnded {
    public class AllCardScreen : RewardAction {
        /// <summary>
        /// Holds one card per reward, in reward order, filled in Execute.
        /// </summary>
        BigCard[] cardsGUI;
        Element parentNode;

        public AllCardScreen(Element parent, ProgressReward[] rewards) {
            this.rewards = rewards;
            parentNode = parent;
        }
        
        protected override void Execute(Action onComplited, Element parentElement) {
            base.Execute(onComplited, parentElement);

            // The curves are parsed again on every Execute and stored in fields.
            curve_Z_Offset = Common.CurveDeserealize("0.0009165902:0:0.4198484:0.4198484;0.4014249:0.9596077:-0.03248453:-0.03248453;0.8:0:0:0");
            curve_Y_Offset_Phase_1 = Common.CurveDeserealize("0:1:0:0;0.801465:0.1722404:-1.534717:-1.534717;0.9972503:0.04938271:-0.1282771:-0.1282771");
            curve_Rotate_Phase_1 = Common.CurveDeserealize("0:0:2.028174:2.028174;0.2166673:0.2822299:0.4656695:0.4656695;0.7675297:0.3607073:0.2916157:0.2916157;0.8269054:0.449472:2.130299:2.130299;1:1:0.5841071:0.5841071");
            // Раскрытие карт
            curve_Y_Offset_Phase_2 = Common.CurveDeserealize("0:0.05000001:0:0;0.2:-0.05:-1.534717:-1.534717;1:-1:-0.1282771:-0.1282771");
            curve_Rotate_Phase_2 = Common.CurveDeserealize("0:1:1.820149:1.820149;1:2:0.3018344:0.3018344");

            cardsGUI = new BigCard[rewards.Length];

            // This temporary lock is paired with UnlockTemporary("cards") in Remove.
            Atlas cardAtlas = Atlas.LockTemporary("texture/gui/atlas/cards/", "cards");
            for (int i = 0; i < cardsGUI.Length; i++) {
                BigCard card = BigCard.CreateElement(rewards[i]);
                cardsGUI[i] = card;
                card.AppendTo(parentNode).Hide();
                // Z-index grows with position, giving 10, 20, 30 for three cards.
                card.zIndex = i * 10 + 10;
            }
            
            FadeIn();
        }

        public void FadeIn() {
            ActionSequence seq = new ActionSequence(10);
            // Cards are centred on the middle index, in screen heights. With 3 cards the middle is
            // 1 and the offset 0.35, giving -0.35, 0 and 0.35. With 2 cards the middle is 0.5 and
            // the offset 0.45, giving -0.225 and 0.225. Any other count keeps whatever value the
            // offset field already holds.
            cardPosition_middle = (cardsGUI.Length - 1) / 2f;
            switch (cardsGUI.Length) {
                case 1: cardPosition_offset = 0; break;
                case 2: cardPosition_offset = 0.45f; break;
                case 3: cardPosition_offset = 0.35f; break;
            }

            for (int i = 0; i < cardsGUI.Length; i++) {
                BigCard card = cardsGUI[i];
                card.center = new Unit((i - cardPosition_middle) * cardPosition_offset, SUnit.screenHeight);
                card.middle = new Unit(0);
                // Every deal step is added before any open step, so all cards are dealt face-down
                // before the first one turns.
                seq.Add(0.1f, () => {     // Выезд карты
                    card.FadeCardIn();
                    card.TurnToShirt();
                });
            }
            for (int i = 0; i < cardsGUI.Length; i++) {
                BigCard card = cardsGUI[i];
                seq.Add(0.3f, () => {
                    card.OpenCard(CardSource.race);
                });
            }
            // The button comes last, and pressing it runs Remove to finish this step.
            seq.Add(0.5f, () => {
                buttonNext = new ButtonNext(Localization.GetString("race.ending.bonuscard.takecards"), Remove);
                buttonNext.Style("width:0.4473sh;bottom:0.100sh;right:0.2105sh;").AppendTo(parentNode).FadeIn(0.5f);
            });
        }

        /// <summary>
        /// Remove unlocks the atlas locked in Execute and signals completion. The cards stay
        /// appended to parentNode.
        /// </summary>
        public void Remove() {
            Atlas.UnlockTemporary("cards");
            Complited();
        }

        // Параметры в Абсолютном значении(угол)
        private void SetAllCardRotations(float angle) {
            for (int i = 0; i < cardsGUI.Length; i++) {
                cardsGUI[i].SetCardRotation(angle);
            }
        }


        AnimationCurve curve_Z_Offset;
        AnimationCurve curve_Y_Offset_Phase_1;
        AnimationCurve curve_Y_Offset_Phase_2;
        AnimationCurve curve_Rotate_Phase_1;
        AnimationCurve curve_Rotate_Phase_2;
        ProgressReward[] rewards;
        ButtonNext buttonNext;
        float cardPosition_offset;
        float cardPosition_middle;

    }
}
