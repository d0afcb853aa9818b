/*
 * A green purchase button that, for discounted offers, shows the undiscounted price on a grey line
 * with a strike-through beneath its main text. CreateAdditionContent builds that line, the
 * constructor hides it or makes room for it depending on the sale, and SetStoreData fills in the
 * localized buy text and the old price once the store price and currency are known.
 */
using System;
using DB.PremiumShop.Actions;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using Font = LanteTra.UI.Font;

namespace DB.GUI.PremiumShop.Offers
{
    public class GreenBuyButton : NotificationButtonGreen
    {
        Sale sale;
        Label noSalePrice;

        public GreenBuyButton(string title, Action tapAction, Sale sale) : base(title, tapAction)
        {
            this.sale = sale;
            // noSalePrice is assigned only in CreateAdditionContent, so this line relies on that
            // override having run during base construction. At full price the old-price line is
            // hidden and the default size is kept.
            if(sale == Sale.fullPrice) noSalePrice.Hide();
            else
            {
                // Discounted buttons are taller, and their main label moves up to leave room for
                // the old-price line.
                height = 0.13.SH();
                label.top = 0.014.SH();
            }
        }

        protected override void CreateAdditionContent()
        {
            base.CreateAdditionContent();
            noSalePrice = (new Label(0.04.SH(), Font.TextAlign.left, Font.TextVAlign.top).SetText(string.Empty)
                                                .SetAutosize(false, true)
                                                .SetTextAreaSize(new UnityEngine.Vector2(1000, 30)) as Label)
            .Style("height:0.05sh;top:0.063sh;center:0px;color:#ccc;").AppendTo(this) as Label;
            // A thin red-tinted bar across the old price serves as its strike-through.
            new TexturedRect().Style("width:100%;height:0.004sh;top:0.024sh;color:#f00a;").AppendTo(noSalePrice);
        }

        public void SetStoreData(decimal price, string currency)
        {
            SetLabelText(Localization.GetFormatetString("actions.common.buyDonate", price, currency));
            switch (sale)
            {
                case Sale.sale_50:
                {
                    // Each case divides the price by the fraction actually paid. A price of 4.99
                    // at sale_50 shows 9.98, and 4.50 at sale_55 shows 4.50 / 0.45 = 10.00. Full
                    // price leaves the old-price label empty.
                    decimal noSalePr = price * 2;
                    noSalePrice.SetText(String.Format("{0:N2} {1}", noSalePr, currency));
                }; break;
                case Sale.sale_55:
                {
                    decimal noSalePr = price / 0.45m;
                    noSalePrice.SetText(String.Format("{0:N2} {1}", noSalePr, currency));
                }; break;
                case Sale.sale_65:
                {
                    decimal noSalePr = price / 0.35m;
                    noSalePrice.SetText(String.Format("{0:N2} {1}", noSalePr, currency));
                }; break;
                case Sale.sale_70:
                {
                    decimal noSalePr = price / 0.30m;
                    noSalePrice.SetText(String.Format("{0:N2} {1}", noSalePr, currency));
                }; break;
            }
        }
    }
}
