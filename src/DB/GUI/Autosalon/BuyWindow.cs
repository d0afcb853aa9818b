/*
 * Runs the dialog that names and buys a car. It shows a text field and either a gold or a silver
 * buy button, chosen by the car's price type. When the button is tapped, the dialog requires a
 * non-empty name, checks the player's balance, deducts the price, and then hands the entered name
 * to the caller's callback.
 */
using UnityEngine;
using LanteTra;

using DB.Progress;
using DB.GUI.Popup;
using LanteTra.UI.Animations;
using LanteTra.UI.Font;
using SDK=LanteTra.UI;

namespace DB.GUI.Autosalon
{
	public class BuyWindow:NotificatorBase
	{
		InputField input;

		Cars.DealerInstanceData instanceData;
		bool isGold;
		
		System.Action<string> buyCallback;

		public BuyWindow (Cars.DealerInstanceData instanceData, System.Action<string> buyCallback):base(Localization.GetString("autosalon.notification.title"),Localization.GetString("autosalon.notification.enterName"),true)
		{
			// This is decided once, so the same flag picks both the button type built below and
			// the currency charged in BuyAction.
			isGold = instanceData.carPrice.type==Environments.PriceType.gold;

			textLabel.top = new SDK.Unit(0.06f,SDK.SUnit.screenHeight);
			input = new InputField().Style("center:0px;top:0.19sh;width:80%;").AppendTo(_container) as InputField;

			if(isGold){
				BuyButtonGold cost = new BuyButtonGold(BuyAction).Style("width:80%;bottom:0.03sh;center:0px;").AppendTo(_container) as BuyButtonGold;
				cost.SetPrice(instanceData.carPrice);
			}else{
				BuyButtonSilver cost = new BuyButtonSilver(BuyAction).Style("width:80%;bottom:0.03sh;center:0px;").AppendTo(_container) as BuyButtonSilver;
				cost.SetPrice(instanceData.carPrice);
			}

			// The fields are assigned after the buttons are built; BuyAction reads them only when
			// a button is tapped.
			this.instanceData = instanceData;
			this.buyCallback = buyCallback;
		}
		
		void BuyAction(){
			// An empty name flashes the message label pink and back to white in two 0.33 s steps,
			// and nothing is charged.
			if(string.IsNullOrEmpty(input.value)){
				textLabel.Animate(0.33f,CurvesPrefab.smoothStop,new LanteTra.UI.Animations.Color(new UnityEngine.Color(1,0.5f,0.5f)))
					.Animate(0.33f,CurvesPrefab.smoothStop,new LanteTra.UI.Animations.Color(UnityEngine.Color.white));
				return;
			}
			
			if(isGold){
				int needGold = instanceData.carPrice.priceValue;
				if(PlayerState.gold<needGold){
					// For example, a price of 100 with 80 gold opens the shortfall popup for 20
					// and stops without charging.
					new NeedMoreGold(needGold - PlayerState.gold,true);
					return;
				}else{
					PlayerState.AddGold(-needGold);
				}
			}else{
				int needSilver = instanceData.carPrice.priceValue;
				if(PlayerState.silver<needSilver){
					new NeedMoreSilver(needSilver - PlayerState.silver);
					return;
				}else{
					PlayerState.AddSilver(-needSilver,CurrencyStream.out_rims_buy);
				}
			}
			
			// This is reached only after the currency has been deducted, so the callback receives
			// the name for a car that is already paid for.
			buyCallback(input.value);

		}

	}
}
