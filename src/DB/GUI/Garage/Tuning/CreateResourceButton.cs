/*
 * Provides two sized, styled buttons for the tuning resource window. CreateResourceButton shows a
 * localized craft caption with a price in its label and runs the tap action it is given.
 * OpenBlueprintButton charges gold to open a resource's recipe, then calls the supplied callback
 * so the caller can rebuild its view.
 */
using DB.Progress;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;

namespace DB.GUI.Garage.Tuning
{
    public class CreateResourceButton : ButtonShared
    {
        public CreateResourceButton(System.Action tapAction, int price) : base(LanteTra.Localization.GetString("storage.boosters.create"), tapAction, TextureSprite.roundBig)
        {
            label.SetFontSize(new ScreenHeight(0.065f)).SetEmbedProcess(Helpers.DescIconDrow_65).Style("top:0.013sh;height:0.07sh;");
            // Argument 1, the localized caption, comes first, then the inline icon markup for the
            // embed process set above, then the price formatted with N through
            // Helpers.numberFormat.
            label.SetText(string.Format(Helpers.numberFormat, "{1}   <* e:silver.huge;></> {0:N}", price, LanteTra.Localization.GetString("tuning.resources.create.button")), false);

            width = new ScreenHeight(0.5f);
            height = new ScreenHeight(0.11f);
        }
    }

    public class OpenBlueprintButton : ButtonShared
    {
        Resource resource;
        int blueprintPrice;

        protected System.Action onBlueprintOpened;

        /// <summary>
        /// The base gets a null tap action; ClickAction is attached at the end of the constructor,
        /// after the resource and price fields it reads are assigned.
        /// </summary>
        public OpenBlueprintButton(Resource resource, System.Action onBlueprintOpened)
        : base(LanteTra.Localization.GetFormatetString("tuning.resources.openBlueprint", resource.blueprintPrice), null, TextureSprite.roundBig_Orange)
        {
            this.resource = resource;
            this.onBlueprintOpened = onBlueprintOpened;

            // The price is cached here, so the gold charged matches the amount shown in the label
            // built from the same property.
            blueprintPrice = this.resource.blueprintPrice;

            label.SetFontSize(new ScreenHeight(0.05f)).SetEmbedProcess(Helpers.DescIconDrow_55).Style("top:0.023sh;height:0.08sh;");
            Style("width:0.50sh;height:0.11sh;");

            tapAction = ClickAction;
        }

        void ClickAction()
        {
            // With too little gold, only the popup opens, for the shortfall: price 50 with 30 gold
            // asks for 20 more. Nothing is opened or charged.
            if (PlayerState.gold < blueprintPrice)
            {
                new DB.GUI.Popup.NeedMoreGold(blueprintPrice - PlayerState.gold, true);
                return;
            }


            resource.OpenRecipe();
            PlayerState.AddGold(-blueprintPrice);
            
            // Runs after the recipe is opened and gold is deducted, so a rebuilt view already sees
            // the resource as opened.
            onBlueprintOpened();

            Metrics.LogEvent("gold.spend",
                new MetricEventParam("openReceipt",
                    new MetricEventParam("recource", resource.id)
                )
            );

            Metrics.LogEvent("gold.spend",
                new MetricEventParam("openReceipt",
                    new MetricEventParam("price", blueprintPrice)
                )
            );
        }
    }
}
