/*
 * Builds a full-size overlay that offers three ways to hire one employee: a day or a week for
 * gold, or an unlimited hire bought through the app store. The gold buttons go through BuyByGold,
 * which checks the player's gold, asks the server to hire, and deducts gold and hides the panel
 * only after a successful reply. The store button's completion callback only hides the panel.
 * Enable and Desable work as a pair: Enable registers a root finger-down handler that closes the
 * panel on any tap outside the buttons, and Desable removes that handler again.
 */
using System;
using DB.Online;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using UnityEngine.Purchasing;
using Action = System.Action;
using Debug = UnityEngine.Debug;
using Font = LanteTra.UI.Font;

#pragma warning disable 414

namespace DB.GUI.Garage.Online.Employee
{
    public class BuyPanel : TexturedRect
    {
        /// <summary>
        /// Identifies the employee being hired; it also forms the store product name "Employee."
        /// followed by the numeric id.
        /// </summary>
        private readonly EmployeeID employeeID;
        private Atlas                   atlasOnline;
       
        /// <summary>
        /// Slot creates this panel and hides it right away, then shows it later through Enable.
        /// </summary>
        public BuyPanel(EmployeeID employeeID)
        {
            this.employeeID = employeeID;

            BaseInit();
            CreateButtons();
            CreateLabel();
        }

        private void BaseInit()
        {
            atlasOnline = Atlas.Get("online");
            
            Style("height:100%;width:100%;z-index:20;");
            // Black at alpha 0.95, so the slot content underneath is almost covered while the
            // panel is open.
            color = new Color(0, 0, 0, 0.95f);
            
            // Reads the static sizes from Slot.CalculateSizes, so those must be computed first; at
            // a 1080-pixel screen the border is 4 and the content height is 161, so the first
            // value is 4 + 4 + 161 = 169, equal to Slot.containerHeight.
            pixelSizeCorrect = new StyleRect(Slot.containerBorder + Slot.containerBorder + Slot.contantHeight
                , Slot.containerBorder
                , Slot.containerBorder
                , Slot.containerBorder);
        }
          /// <summary>
          /// Each heading is 0.3326sh wide, like the buttons, and uses the same left, center and
          /// right anchors, so each period label sits above its price button.
          /// </summary>
          private void CreateLabel()
        {
            new Label(new ScreenHeight(0.045f), Font.TextAlign.center, Font.TextVAlign.top)
                    .SetText(Localization.GetString("online.employee.hire.day"))
                    .Style("width:0.3326sh;left:0.02sh;")
                    .AppendTo(this);
            
            new Label(new ScreenHeight(0.045f), Font.TextAlign.center, Font.TextVAlign.top)
                    .SetText(Localization.GetString("online.employee.hire.week"))
                    .Style("width:0.3326sh;center:0.0sh;")
                    .AppendTo(this);                
            
            new Label(new ScreenHeight(0.045f), Font.TextAlign.center, Font.TextVAlign.top)
                    .SetText(Localization.GetString("online.employee.hire.unlimited"))
                    .Style("width:0.3326sh;right:0.02sh;")
                    .AppendTo(this);   
        }
        
        /// <summary>
        /// The prices 100 and 500 appear twice, once in the tap handler that charges them and once
        /// in SetPrice that displays them, so both must be changed together.
        /// </summary>
        private void CreateButtons()
        {
            BuyButtonGold buyButton1 = new BuyButtonGold(() =>
                                                         {
                                                             BuyByGold(100, EmployeeHirePeriod.day);
                                                         })
                                       .SetPrice(100)
                                       .Style("bottom:0.00sh;left:0.02sh;")
                                       .AppendTo(this) as BuyButtonGold;
            
            BuyButtonGold buyButton2 = new BuyButtonGold(() =>
                                                         {
                                                             BuyByGold(500, EmployeeHirePeriod.weak);
                                                         })
                                       .SetPrice(500)
                                       .Style("bottom:0.00sh;center:0.0px;")
                                       .AppendTo(this) as BuyButtonGold;
            
            // This button takes its price from the store product "Employee." plus the numeric
            // employee id; its completion callback only hides the panel and does not touch gold.
            BuyButtonGold buyButton3 = new BuyButtonStore(() =>
                                                          {
                                                              Desable();
                                                          })
                                       .SetProduct("Employee." + (int) employeeID)
                                       .Style("bottom:0.00sh;right:0.02sh;")
                                       .AppendTo(this) as BuyButtonGold;
        }
        
        /// <summary>
        /// Gold is checked locally first: with 60 gold and a price of 100, a NeedMoreGold popup is
        /// created with 40 and no server request is made.
        /// </summary>
        private void BuyByGold(int goldPrice, EmployeeHirePeriod period)
        {
            if (Progress.PlayerState.gold < goldPrice)
            {
                new Popup.NeedMoreGold(goldPrice - Progress.PlayerState.gold, true);
                return;
            }
           
            // Gold is deducted only inside the success callback, so a failed hire leaves both the
            // balance and the open panel unchanged.
            DB.Online.Employee.Hire(employeeID, period, success =>
                                              {
                                                  if (success)
                                                  {
                                                      Progress.PlayerState.AddGold(-goldPrice);
                                                      Desable();
                                                  }
                                              });
        }
        
        /// <summary>
        /// Attaches the outside-tap handler to root; it stays attached until Desable removes it.
        /// </summary>
        internal void Enable()
        {
            Show();
            root.OnFingerDown(OnRootFingerDown);
        }

        private void OnRootFingerDown(Element sender, Event evnt)
        {
            Desable();
        }

        /// <summary>
        /// Called on an outside tap, after a successful gold or store purchase, and by Slot when
        /// the employee becomes unlimited.
        /// </summary>
        internal void Desable()
        {
            root.OnFingerDown_Remove(OnRootFingerDown);
            Hide();
        }
    }

    /// <summary>
    /// Orange round button that shows a gold price; its finger-down handler stops propagation, so
    /// pressing it does not reach root and trigger BuyPanel's outside-tap close.
    /// </summary>
    public class BuyButtonGold : ButtonShared
    {
        public BuyButtonGold(Action onTap)
            : base(string.Empty, onTap, TextureSprite.roundBig_Orange)
        {
            Style("height:0.095sh;width:0.3326sh;center:0px;");
            label.SetFontSize(new Unit(0.06f, SUnit.screenHeight))
                 .SetEmbedProcess(Helpers.DescIconDrow_60)
                 .Style("top:0.009sh;height:0.1sh;");
           
            OnFingerDown(OnRootFingerDown);
        }

        private void OnRootFingerDown(Element sender, Event evnt)
        {
            evnt.StopPropagation();
        }
        
        public BuyButtonGold SetPrice(int goldPrice)
        {
            // The "<* e:...>" prefix is an embed tag handled by the embed process set in the
            // constructor; the number is formatted with N under Helpers.numberFormat.
            SetLabelText(string.Format(Helpers.numberFormat, "<* e:gold.huge;></>  {0:N}", goldPrice));
            return this;
        }
    }

    /// <summary>
    /// Blue round button for a store purchase; the base class gets a null tap action and tapAction
    /// is replaced with BuyTapAction, so a tap sends a purchase request only once SetProduct has
    /// resolved a product.
    /// </summary>
    public class BuyButtonStore : ButtonShared
    {
        /// <summary>
        /// Static, so each new BuyButtonStore replaces this callback, and every instance passes the
        /// most recently assigned one to BuyRequest.
        /// </summary>
        private static Action onBuyComplited;
        private IAP.StoreProduct currentProduct;
        
        public BuyButtonStore(Action onBuyComplited)
            : base(string.Empty, null, TextureSprite.roundBig_Blue)
        {
            BuyButtonStore.onBuyComplited = onBuyComplited;
            Style("height:0.095sh;width:0.3326sh;center:0px;");
            label.SetFontSize(new Unit(0.06f, SUnit.screenHeight))
                 .SetEmbedProcess(Helpers.DescIconDrow_60)
                 .Style("top:0.009sh;height:0.1sh;");
            
            OnFingerDown(OnRootFingerDown);
            tapAction = BuyTapAction;
        }
        
        private void OnRootFingerDown(Element sender, Event evnt)
        {
            evnt.StopPropagation();
        }
        
        /// <summary>
        /// A tap before the store finishes initializing, or after a failed initialization, does
        /// nothing because currentProduct is still null.
        /// </summary>
        private void BuyTapAction()
        {
            if (currentProduct != null)
                currentProduct.BuyRequest(onBuyComplited);
        }
        
        public BuyButtonStore SetProduct(string productName)
        {
            // The label stays empty until ProcessProducts reports success; after that it shows the
            // localized price followed by the ISO currency code, for example "0.99 EUR".
            IAP.StoreManager.ProcessProducts(s =>
                                             {
                                                 if (s == IAP.StoreInitializationState.success)
                                                 {
                                                     currentProduct = IAP.StoreManager.GetProductByName(productName);
                    
                                                     ProductMetadata metadata = currentProduct.definition.metadata;
                                                     SetLabelText(string.Format("{0} {1}", metadata.localizedPrice, metadata.isoCurrencyCode));
                                                 }
                                             });
                
            return this;
        }
    }
}
