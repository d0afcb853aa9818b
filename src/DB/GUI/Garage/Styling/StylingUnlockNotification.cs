/*
 * Two styling popups. BuyNotification sells one styling variant for silver or gold. It checks the
 * balance, marks the variant available on the selected car's model, deducts the price, closes, and
 * passes the variant id to the caller's callback. The silver button is disabled while the
 * variant's tier is not open. AttentionNotification warns about unsaved styling on a slot and lets
 * the player stay or leave; leaving rolls back the car's styling and escapes. Each popup pushes an
 * escape action when built and pops it when it goes away.
 */
using System.Collections.Generic;

using LanteTra;
using LanteTra.UI;
using DB.Cars;
using DB.Progress;
using DB.Progress.Collections;
using UnityEngine;

using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Styling
{ 
    using Cars = DB.Cars;
    public class BuyNotification : NotificatorBase
    {
        /// <summary>
        /// Set in the constructor and cleared in Remove, so it points at the open buy popup or is
        /// null.
        /// </summary>
        public static BuyNotification current;

        StylingVariantDescription variant;
        System.Action<int> buyCallback;
        StylingSlots slot;

        public BuyNotification(StylingVariantDescription variant, StylingSlots slot, System.Action<int> buyCallback):base(Localization.GetString("bodyStyling.notification.title"),
            Localization.GetString("bodyStyling.notification.buy"), true)
        {
            new Label(new Unit(0.045f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.middle)
                .SetText(Localization.GetString("bodyStyling.notification.buy.or"), false)
                .Style("width:0.082sh;"+
                        "height:0.04sh;" +
                        "center:0px;" +
                        "top:0.295sh;" +
                        "color:#ccc;")
                .AppendTo(_container);

            current = this;

            var silverButton = new NotificationBuyButton(variant.costSilver, NotificationButtonType.silver, PaySilver)
                .Style("left:0.02sh;" +
                       "bottom:0.0197sh;")
                .AppendTo(_container) as NotificationBuyButton;

            var goldButton = new NotificationBuyButton(variant.costGold, NotificationButtonType.gold, PayGold)
                .Style("right:0.02sh;" +
                       "bottom:0.0197sh;")
                .AppendTo(_container);

            var isOpen = Cars.Styling.GetTierOpenState(variant.tier);
            int itemsToOpen = Progress.Collections.Storage.GetItems(CollectionItemID.styling).count;

            // Gold stays usable either way; only silver waits for the tier to open.
            if (!isOpen.openned)
            {
                silverButton.Disable(true);
            }

            this.variant = variant;
            this.slot = slot;
            this.buyCallback = buyCallback;

            SetIcon(Atlas.Get("styling")["icon.buy"]);
            // Escape closes the popup. The matching PopEscapeAction is in Remove.
            Environment.current.PushEscapeAction(() => { Close(); return false; } );
        }

        void PayGold()
        {
            // On a shortfall, the prompt gets the missing amount: with gold 30 and cost 50 it
            // receives 20, and nothing is unlocked or charged.
            if (PlayerState.gold < variant.costGold)
            {
                new Popup.NeedMoreGold(variant.costGold - PlayerState.gold, true);
                return;
            }

            // Availability is set on the selected car's prefab model before the price is deducted.
            var car = Cars.Car.selected.prefab.model;
            Cars.Styling.SetAvailable(car, slot, variant.variantId);
            PlayerState.AddGold(-variant.costGold);

             // Close runs before the callback receives the variant id.
             Close();

             if (buyCallback != null)
                buyCallback(variant.variantId);
        }

        void PaySilver()
        {
            if (PlayerState.silver < variant.costSilver)
            {
                new Popup.NeedMoreSilver(variant.costSilver - PlayerState.silver);
                return;
            }

            var car = Cars.Car.selected.prefab.model;
            Cars.Styling.SetAvailable(car, slot, variant.variantId);
            // Unlike gold, silver is charged with the out_car_styling_open currency stream.
            PlayerState.AddSilver(-variant.costSilver, CurrencyStream.out_car_styling_open);

            Close();

            if (buyCallback != null)
                buyCallback(variant.variantId);
        }

        public override void Remove()
        {
            Environment.current.PopEscapeAction();
            base.Remove();
            current = null;
        }
    }

    public class AttentionNotification:NotificatorBase
    {
        /// <summary>
        /// Falls back to StylingTool.current when none is passed. It can still be null, and GoAway
        /// checks for that.
        /// </summary>
        StylingTool stylingTool;
        /// <summary>
        /// Close and Remove can both run for one popup; this flag makes the escape action pushed in
        /// the constructor pop only once.
        /// </summary>
        bool escapeHandleRemoved = false;
        public AttentionNotification(StylingSlots partition, StylingTool stylingTool = null)
            : base(Localization.GetString("bodyStyling.notification.title"),
            string.Empty, true)
        {
            this.stylingTool = stylingTool ?? StylingTool.current;

            new NotificationButtonBlue(Localization.GetString("bodyStyling.notification.go_away"), GoAway)
                .Style("left:0.02sh;" +
                       "bottom:0.0197sh;")
                .AppendTo(_container);

            new NotificationButtonBlue(Localization.GetString("bodyStyling.notification.stay"), Stay)
                .Style("right:0.02sh;" +
                       "bottom:0.0197sh;")
                .AppendTo(_container);

            // Slots not listed in this switch set no label text.
            switch (partition)
            {
                case StylingSlots.frontBumber:
                    SetLabelText(Localization.GetString("bodyStyling.notification.unsaved.frontBumber"));
                    break;
                case StylingSlots.frontLight:
                    SetLabelText(Localization.GetString("bodyStyling.notification.unsaved.frontLight"));
                    break;
                case StylingSlots.hood:
                    SetLabelText(Localization.GetString("bodyStyling.notification.unsaved.hood"));
                    break;
                case StylingSlots.skirt:
                    SetLabelText(Localization.GetString("bodyStyling.notification.unsaved.skirt"));
                    break;
                case StylingSlots.backBumber:
                    SetLabelText(Localization.GetString("bodyStyling.notification.unsaved.backBumber"));
                    break;
                case StylingSlots.backLight:
                    SetLabelText(Localization.GetString("bodyStyling.notification.unsaved.backLight"));
                    break;
                case StylingSlots.spoiler:
                    SetLabelText(Localization.GetString("bodyStyling.notification.unsaved.spoiler"));
                    break;
                case StylingSlots.decor:
                    SetLabelText(Localization.GetString("bodyStyling.notification.unsaved.decor"));
                    break;
            }

            SetIcon(Atlas.Get("styling")["icon.attention"]);
            // Escape acts like Stay and only closes the popup.
            Environment.current.PushEscapeAction(() => { Stay(); return false; });
        }

        void Stay()
        {
            Close();
        }

		public override void Close()
		{
            if (!escapeHandleRemoved)
            {
                Environment.current.PopEscapeAction();
                escapeHandleRemoved = true;
            }
            base.Close();
        }
        void GoAway()
        {
			// While the tool is locked, this button does nothing and the popup stays open.
			if (stylingTool != null && stylingTool.locked)
				return;

			Close();
            // The order is: close this popup, roll back the car's styling, then force the current
            // environment's escape.
            Cars.Car.selected.RollbackStyling();
            Environment.current.Escape(true);
        }

        public override void Remove()
        {
            if (!escapeHandleRemoved)
            {
                Environment.current.PopEscapeAction();
                escapeHandleRemoved = true;
            }
            base.Remove();
        }
    }
}
