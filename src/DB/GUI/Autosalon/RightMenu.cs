/*
 * Builds the right-hand car panel of the salon: five spec rows, a buy area with one of three price
 * buttons, a sale sign with an expiry countdown, and a label for an owned car. The constructor
 * creates every element once and attaches the panel to the root. SetData then refills values and
 * toggles visibility for each car shown. The silver and gold buttons open a BuyWindow on the data
 * from the latest SetData and hand it the salon's BuyCar, so SetData must run before either can be
 * clicked.
 */
using System;
using System.Text;
using UnityEngine;
using DB.Boosters;
using DB.Cars;
using DB.Environments;
using DB.Events;
using DB.GUI;
using DB.GUI.Autosalon;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Autosalon
{
    public class RightMenu:TexturedRect
    {
        private ParamData[] paramInfo;
        private BuyButtonSilver silverButton;
        private BuyButtonGold goldButton;
        private BuyButtonStore storeButton;
        private ExpireTimer expireTimer;

        private Element buyHolder;

        private Element buyedLabel;

        private Environments.Autosalon salon;
        private TexturedRect saleSign;

        /// <summary>
        /// Read when a buy button is clicked, not when the button is created, so it always follows
        /// the last SetData.
        /// </summary>
        private DB.Cars.DealerInstanceData currentInstanceData;
        private Atlas atlas;

        public RightMenu(Environments.Autosalon salon)
        {
            this.salon = salon;
            atlas = Atlas.Get("autosalon");

            Style("width:0.39sh;height:100%;color:#000c;right:0px;pixel-correction:0,0,0.2092,0#sh;")
                .AppendToRoot();

            paramInfo = new ParamData[5];
            for (int i = 0; i < 5;  i++)
            {
                ParamData paramData = new ParamData(i);
                // Rows sit 0.093 screen heights apart, starting at 0.095: row 0 is at 0.095 and
                // row 4 at 0.467, above the buy area at 0.55.
                paramData.top = new Unit(0.093f * i + 0.095f, SUnit.screenHeight);
                paramInfo[i] = paramData;

                paramData.AppendTo(this);
            }

            buyHolder = new Rect()
                .Style("width:100%;height:0.25sh;top:0.55sh;")
                .AppendTo(this);

            new Label(new Unit(0.05f, SUnit.screenHeight),Font.TextAlign.center,Font.TextVAlign.top)
                .SetText(Localization.GetString("autosalon.rMenu.buy"))
                .Style("width:100%;top:0.005sh;height:0.05sh;color:#ccc;")
                .AppendTo(buyHolder);

            silverButton = new BuyButtonSilver(() => { new BuyWindow(currentInstanceData, salon.BuyCar); })
                .Style("top:0.06sh;")
                .AppendTo(buyHolder) as BuyButtonSilver;

            goldButton = new BuyButtonGold(() => { new BuyWindow(currentInstanceData, salon.BuyCar); })
                .Style("top:0.06sh;")
                .AppendTo(buyHolder) as BuyButtonGold;

            // The store button only pops the current environment and does not use the instance
            // data.
            storeButton = new BuyButtonStore(() => { LanteTra.Environment.PopEnvironment(); })
                .Style("top:0.06sh;")
                .AppendTo(buyHolder) as BuyButtonStore;

            saleSign = new TexturedRect()
                .Style("right:0.005sh;top:0.0sh;z-index:50;")
                .SetName("saleSign")
                .AppendTo(buyHolder) as TexturedRect;

            // Sits on the panel rather than inside buyHolder, so it stays visible when the buy
            // area is hidden.
            buyedLabel = new Label(new Unit(0.05f, SUnit.screenHeight),Font.TextAlign.center,Font.TextVAlign.top)
                .SetText(Localization.GetString("autosalon.rMenu.buyed"))
                .Style("width:100%;top:0.64sh;height:0.05sh;")
                .AppendTo(this);

            expireTimer = new ExpireTimer()
                .Style("center:0px;top:0.175sh;")
                .AppendTo(buyHolder) as ExpireTimer;
        }

        public void SetData(Car targetCar, DealerInstanceData instanceData)
        {
            currentInstanceData = instanceData;
            CarScores scores = targetCar.GetCarScores();
            // The order matches the param indices in ParamData, so each score gets its own icon,
            // title and maximum.
            paramInfo[0].SetValue(scores.power);
            paramInfo[1].SetValue(scores.acceleration);
            paramInfo[2].SetValue(scores.speed);
            paramInfo[3].SetValue(scores.grip);
            paramInfo[4].SetValue(scores.transmissionTime);
            // Without a sale both the countdown and the sign are hidden. Otherwise the timer gets
            // the sale's expiry, and the sign sprite is picked by the integer value of the sale
            // kind and multiplied by 0.85.
            if (instanceData.carPrice.currentSale == PriceSale.none)
            {
                expireTimer.Hide();
                saleSign.Hide();
            }else
            {
                expireTimer.SetExpireTime(instanceData.carPrice.currentAction.expireTime).Show();
                saleSign.SetSprite(atlas["sale." + (int)instanceData.carPrice.currentSale]*0.85f,SpriteSetMode.textureAndSize).Show();
            }

            // Shows the one button matching the price type and hides the other two; a type outside
            // these three cases leaves visibility as the previous call set it.
            switch (instanceData.carPrice.type)
            {
                case PriceType.silver:
                    silverButton.SetPrice(instanceData.carPrice).Show();
                    storeButton.Hide();
                    goldButton.Hide();
                    break;
                case PriceType.gold:
                    goldButton.SetPrice(instanceData.carPrice).Show();
                    storeButton.Hide();
                    silverButton.Hide();
                    break;
                case PriceType.store:
                    storeButton.SetProduct(instanceData.carPrice).Show();
                    silverButton.Hide();
                    goldButton.Hide();
                    break;
            }

            // Ownership overrides the price area: an owned model shows the bought label in place
            // of all buy controls.
            if (Car.IsOwned(instanceData.model))
            {
                buyedLabel.Show();
                buyHolder.Hide();
            }
            else
            {
                buyedLabel.Hide();
                buyHolder.Show();
            }
        }
    }
}
