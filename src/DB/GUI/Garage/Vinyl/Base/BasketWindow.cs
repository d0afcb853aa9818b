/*
 * A window listing the purchases in the vinyl basket. The constructor keeps a reference to the
 * given list, sizes the window, lists each purchase's name and gold cost in a scrolling zone, and
 * adds a buy button labelled with the summed cost. BuyAction sums the costs again at tap time. If
 * the player cannot pay, it opens a popup for the shortfall and changes nothing. Otherwise it runs
 * every purchase's onPurchased callback, deducts the total and closes the window.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.UI;

using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Vinyl.Base
{
    using Progress;

    public class BasketWindow : NotificatorBase
    {
        List<Purchase> purchasesList;

        public BasketWindow(List<Purchase> purchadesList) : base(Localization.GetString("vinyl.gui.basket.purchaseList"), null, true)
        {                     
            purchasesList = purchadesList;          

            windowBack.width = new ScreenHeight(0.62f);
            windowBack.height = new ScreenHeight(0.661f);
            
            CreatePurchasesList();
            CreateBuyButton();

            
        }

        void CreateBuyButton()
        {
            int goldCost = 0;

            foreach(var e in purchasesList)
            {
                goldCost += e.goldCost;
            }
            

            new GoldOpen(goldCost, BuyAction).AppendTo(container).Style("center:0px;bottom:0.01sh;");

        }

        void BuyAction()
        {
            int total = 0;

            foreach (var e in purchasesList)
            {
                total += e.goldCost;
            } 

            // Example: a total of 50 with 30 gold opens the popup for 20 and returns before any
            // purchase runs.
            if (PlayerState.gold < total)
            {
                new Popup.NeedMoreGold(total - PlayerState.gold, true);
                return;
            }


            // Purchases with no callback are still charged, because the total above includes them.
            foreach(var e in purchasesList)
            {
                if(e.onPurchased != null)
                    e.onPurchased();
            }

            PlayerState.AddGold(-total);
            
            Close();
        }

        void CreatePurchasesList()
        {
            ScrollingZoneVertical zone = new ScrollingZoneVertical().Style("width:100%;height:0.44sh;top:0.1sh;").AppendTo(container) as ScrollingZoneVertical;

            float size = LanteTra.UI.GUI.screenHeight;

            // Row height in pixels, rounded to the nearest pixel. For example, on a 1080 px screen
            // 64.8 becomes 65.
            int totalSize = (int)(size * 0.06f + 0.5f);

            Atlas atlas = Atlas.Get("shared");

            for (int i = 0; i < purchasesList.Count; i ++)
            {
                var e = purchasesList[i];

                Element bk = null;
                

                // Odd rows get a faint white strip and even rows a plain Rect, which alternates
                // the row shading.
                if((i & 1) != 0)
                {
                    bk = new TexturedRect();
                    bk.color = new Color(1.0f, 1.0f, 1.0f, 0.1f);
                }
                else
                {
                    bk = new Rect();
                }

                bk.Style("width:100%;").AppendTo(zone);
                bk.top = new Unit(totalSize * i);
                bk.height = new Unit(totalSize);
               
                //Name add

                new Label(new ScreenHeight(0.043f),Font.TextAlign.left , Font.TextVAlign.top ).SetText(e.name).SetColorFilling(Color.white).Style("width:0.37sh;left:0.03sh;height:0.06sh;").AppendTo(bk);
                new TexturedRect().SetSprite(atlas["icon.gold.32"]).Style("top:0.01sh;right:0.12sh;").AppendTo(bk);
                new Label(new ScreenHeight(0.044f),Font.TextAlign.right, Font.TextVAlign.top ).SetText(e.goldCost.ToString()).Style("width:0.0657sh;right:0.06sh;color:#f8cb43;height:0.06sh;").AppendTo(bk);
            }

            // The scroll extent is rows times row height plus a 0.02sh margin. For example, 4 rows
            // of 65 px on a 1080 px screen gives 281.6.
            zone.scrollingZoneSize = purchasesList.Count * totalSize + size * 0.02f;


        }

        /// <summary>
        /// An orange round button whose label embeds a gold icon drawn by DrowGoldIcon.
        /// </summary>
        public class GoldOpen : ButtonShared
        {
            public GoldOpen(int cost, Action tapAction) : base(string.Empty, tapAction, TextureSprite.roundBig_Orange)
            {
                label.SetEmbedProcess(DrowGoldIcon).SetFontSize(new Unit(0.06f, SUnit.screenHeight)).Style("top:0.015sh;left:-0.0075sh;height:0.15sh;");

                // The text is set after the embed process, so the formatted cost is laid out with
                // the icon embedded.
                SetLabelTextAndRebuild(Localization.GetFormatetString("vinyl.gui.basket.buyButton", cost));

                Style("width:0.50sh;height:0.11sh;");
            }

            public static void DrowGoldIcon(Font.TextEmbed embed)
            {
                Helpers.DescIconDrow_Base(embed, 2.1f);              
            }
        }

    }



}
