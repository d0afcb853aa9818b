/*
 * Builds the premium shop's section selector tiles and its chest section. Each PartitionSelector
 * tile shows a sprite and a localized title for one shop partition. Tapping an unselected tile
 * asks the owning Shop to switch partitions, and Select and Deselect animate the tile's colour and
 * left offset. ChestPartition locks the "chests" atlas in its constructor and unlocks it in
 * Remove, so the two calls come as a pair. Choosing a chest fills five content counters from that
 * chest's minimum contents, and Open charges gold for the chosen chest and opens it.
 */
using UnityEngine;
using LanteTra.UI;
using DB.PremiumShop.View;
using System.Collections.Generic;
using LanteTra.UI.Animations;
using LanteTra;
using DB.GUI.Popup;
using DB;
using DB.PremiumShop.Actions;
using DB.PremiumShop.Actions.Sales.Chests;
using DB.Progress;
using Color = UnityEngine.Color;
using Font = LanteTra.UI.Font;

namespace DB.GUI.PremiumShop
{
    /// <summary>
    /// A bordered tile for one shop partition; the constructor sets the tile's starting look
    /// directly, while Select and Deselect animate later changes.
    /// </summary>
    public class PartitionSelector : Border
    {

        public readonly ShopPartition partition;
        TexturedRect picture;
        Element titleHolder;

        bool selected;
        Shop ownerShop;

        private static Color selectedColor = new Color(0.6f, 0.69f, 0.73f);
        private static Color deselectedColor = new Color(0.16f, 0.2f, 0.21f);

        /// <summary>
        /// The base border width is 0.0039 of screen height, and the style sets the tile's size,
        /// stacking order and 0.008sh left offset.
        /// </summary>
        public PartitionSelector(ShopPartition partition, Shop owner, bool selected) : base(new ScreenHeight(0.0039f))
        {
            Atlas atlas = Atlas.Get("shop");
            ownerShop = owner;
            this.Style("width:0.3671sh;height:0.1718sh;z-index:20;color:#283236;left:0.008sh;");

            // The picture fills the tile at a lower z-index, and the dark title strip sits above
            // it near the bottom edge.
            picture = new TexturedRect().Style("width:100%;height:100%;pixel-correction:0.0026#sh;z-index:-10;").AppendTo(this) as TexturedRect;
            titleHolder = new TexturedRect().Style("color:#000000c0;width:100%;height:0.0565sh;z-index:-7;bottom:0.0026sh;").AppendTo(this);
            var label = new Label(new ScreenHeight(0.04f), Font.TextAlign.center, Font.TextVAlign.top).Style("width:100%;height:100%;").AppendTo(titleHolder) as Label;
            // Partition values not listed here get no sprite and no title text.
            switch (partition)
            {
                case ShopPartition.chests:
                    picture.SetSprite(atlas["partition.chest"], SpriteSetMode.textureOnly);
                    label.SetText(Localization.GetString("shop.partition.chest"));
                    break;
                case ShopPartition.gold:
                    picture.SetSprite(atlas["partition.gold"], SpriteSetMode.textureOnly);
                    label.SetText(Localization.GetString("shop.partition.gold"));
                    break;
                case ShopPartition.resources:
                    picture.SetSprite(atlas["partition.resources"], SpriteSetMode.textureOnly);
                    label.SetText(Localization.GetString("shop.partition.resources"));
                    break;
                case ShopPartition.silver:
                    picture.SetSprite(atlas["partition.silver"], SpriteSetMode.textureOnly);
                    label.SetText(Localization.GetString("shop.partition.silver"));
                    break;
                case ShopPartition.specialOffet:
                    picture.SetSprite(atlas["partition.offers"], SpriteSetMode.textureOnly);
                    label.SetText(Localization.GetString("shop.partition.offers"));
                    break;
            }

            this.selected = selected;

            // A tile built selected sits flush at left 0; otherwise it keeps the styled offset and
            // its picture is dimmed, which matches the end state of the Deselect animation.
            if (this.selected)
            {
                color = selectedColor;
                left = new ScreenHeight(0);
            }
            else
            {
                picture.color = new Color(0.5f, 0.5f, 0.5f);
                color = deselectedColor;
            }

            this.partition = partition;

            this.onTap += OnTap;
        }

        /// <summary>
        /// Taps on the tile that is already selected do nothing, so only a real change of partition
        /// plays the click sound.
        /// </summary>
        void OnTap(Element pSender, LanteTra.UI.Event pEvent)
        {
            if (!selected)
            {
                ownerShop.SetPartition(partition);	
				Helpers.PlayClickSound(SoundActionID.tap_common);
            }
        }

        public void Select()
        {
            // Repeated calls are no-ops, so an animation that is already running is not restarted.
            if (selected) { return; }
            selected = true;
            // StopAnimation runs before each new Animate so that quick toggling doesn't leave two
            // colour transitions running at once.
            picture.StopAnimation(false).Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(1f, 1f, 1f)));
            this.StopAnimation(false).Animate(0.2f, new LanteTra.UI.Animations.Color(selectedColor), new Left(0));
        }

        public void Deselect()
        {
            if (!selected) { return; }
            selected = false;

            picture.StopAnimation(false).Animate(0.2f, new LanteTra.UI.Animations.Color(new Color(0.5f, 0.5f, 0.5f)));
            this.StopAnimation(false).Animate(0.2f, new LanteTra.UI.Animations.Color(deselectedColor), new Left(0.008f));
        }
    }

    /// <summary>
    /// The chest section of the shop, holding two chest choices, counters for the selected chest's
    /// contents and a button that buys and opens it.
    /// </summary>
    public class ChestPartition : Partition
    {
        /// <summary>
        /// Reassigned on each construction from the temporarily locked atlas, which Remove releases
        /// again.
        /// </summary>
        public static Atlas chestAtlas;

        ContentHolder[] contentHolder;
        private List<IChestsSale> chestSales;

        static ChestPartition current;

        public class OpenButton : ButtonShared
        {
            public OpenButton(System.Action tapAction) : 
				base(Localization.GetString("shop.chests.button"), tapAction, ButtonShared.TextureSprite.roundBig_Orange)
            {
                label.SetFontSize(new Unit(0.058f, SUnit.screenHeight)).Style("top:0.0185sh;");
                this.Style("width:0.50sh;height:0.11sh;");
            }
        }

        public ChestPartition(Shop owner) : base(owner, ShopPartition.chests)
        {
            current = this;
            chestSales = ShopAction.GetActionsByType<IChestsSale>();
            chestAtlas = Atlas.LockTemporary("texture/gui/atlas/chests/", "chests");
            Atlas atlas = Atlas.Get("shared");
            ChestElement defaultSelectedChestElement;
            // Places the legend chest at -0.2sh and the epic chest at +0.2sh from the centre.
            var distFromCenter = 0.2f;
            var el = new ChestElement(
                new ChestDescription(Chest.ChestType.shop_legend, chestSales), 
                SelectChest).AppendTo(this) as ChestElement;
            el.center = new Unit(-distFromCenter, SUnit.screenHeight);
            defaultSelectedChestElement = el;
            el.Select();
            el = new ChestElement(
                new ChestDescription(Chest.ChestType.shop_epic, chestSales), 
                SelectChest).AppendTo(this) as ChestElement;
            el.center = new Unit(distFromCenter, SUnit.screenHeight);

            // Horizontal centres are dfcY + dfcX*k: k = -1 gives -0.25sh, k = 0 gives 0.05sh and k
            // = 1 gives 0.35sh. The topY row holds two holders and the middleY row holds three.
            var dfcY = 0.05f;
            var dfcX = 0.3f;
            var topY = 0.5657f + 0.0921f;
            var middleY = 0.5657f;
            contentHolder = new ContentHolder[5];
            ContentHolder ch = null;

            // SelectChest fills holders by array slot, not by the number passed to the
            // constructor, so slot 1 is the holder created with 2.
            ch = new ContentHolder(0, this); ch.top = new ScreenHeight(topY); ch.center = new ScreenHeight(dfcY+(dfcX*-1)); contentHolder[0] = ch;
            ch = new ContentHolder(2, this); ch.top = new ScreenHeight(topY); ch.center = new ScreenHeight(dfcY+(dfcX*0)); contentHolder[1] = ch;
            ch = new ContentHolder(3, this); ch.top = new ScreenHeight(middleY); ch.center = new ScreenHeight(dfcY+(dfcX*-1)); contentHolder[2] = ch;
            ch = new ContentHolder(4, this); ch.top = new ScreenHeight(middleY); ch.center = new ScreenHeight(dfcY+(dfcX*0)); contentHolder[3] = ch;
            ch = new ContentHolder(5, this); ch.top = new ScreenHeight(middleY); ch.center = new ScreenHeight(dfcY+(dfcX*1)); contentHolder[4] = ch;

            var contentsLabel = new Label(new ScreenHeight(0.046f), Font.TextAlign.right, Font.TextVAlign.top).SetText(Localization.GetString("shop.chests.regionTier")).Style("width:0.55sh;top:0.01sh;").AppendTo(this);
            var chestContentLabel = new Label(new ScreenHeight(0.046f), Font.TextAlign.center, Font.TextVAlign.top).SetText(Localization.GetString("shop.chests.content")).Style("width:100%;top:0.49sh;color:#999;").AppendTo(this);
            var chestLevelIcon = new TexturedRect().Style("top:0.008sh;left:0.57sh;").AppendTo(this) as TexturedRect;
            // Tiers 1 to 3 choose a class icon; any other tier leaves the icon without a sprite.
            switch(Chest.Chest.globalChestTier)
            {
                case 1:
                    chestLevelIcon.SetSprite(atlas["car.class.big.a"], SpriteSetMode.textureAndSize);
                    break;
                case 2:
                    chestLevelIcon.SetSprite(atlas["car.class.big.b"], SpriteSetMode.textureAndSize);
                    break;
                case 3:
                    chestLevelIcon.SetSprite(atlas["car.class.big.c"], SpriteSetMode.textureAndSize);
                    break;
                default:
                    break;
            }

            new OpenButton(Open).Style("center:0px;top:0.76sh;").AppendTo(this);

            // The selected field is still null at this point, so nothing is deselected and the
            // legend chest becomes the selection that Open uses.
            SelectChest(defaultSelectedChestElement);
        }

        /// <summary>
        /// Swaps the highlight from the previous chest to elem, then shows the new chest's minimum
        /// contents.
        /// </summary>
        void SelectChest(ChestElement elem)
        {
            if (selected != null) selected.Deselect();
            selected = elem;
            selected.Select();

            Chest.Content c = selected.chestData.chest.content;

            contentHolder[0].SetCount(c.silverMin);
            // Each resource minimum is divided by ten on its own before the two results are added.
            contentHolder[1].SetCount(c.resource_add_min / 10 + c.resource_base_min / 10);
            contentHolder[2].SetCount(c.booster_normal_min / 10);
            contentHolder[3].SetCount(c.booster_special_min / 10);
            contentHolder[4].SetCount(c.booster_legenadry_min / 10);
        }

        /// <summary>
        /// Null until the constructor's SelectChest call; Open returns early while it is null.
        /// </summary>
        ChestElement selected;
        /// <summary>
        /// Steps run in order: gold check, metric, sound, opening the chest, charging the price,
        /// then renewing the chest. For example, with 30 gold and a price of 100, the NeedMoreGold
        /// popup gets 70 and nothing is charged.
        /// </summary>
        public void Open()
        {
            if (selected == null) return;
            ChestDescription chd = selected.chestData;
            if (PlayerState.gold < chd.salePrice)
            {
                new NeedMoreGold(chd.salePrice - PlayerState.gold, true);
                return;
            }

            // The metric nests "chest", then "open", then "tier." plus the global tier, and
            // records the chest model.
            Metrics.LogEvent("premShop", 
                             new MetricEventParam("chest",
                                                  new MetricEventParam("open",
                                                                       new MetricEventParam("tier." + DB.Chest.Chest.globalChestTier,
                                                                                            chd.chest.chestModel)
                                                                      )
                                                 )
                            );
            Helpers.PlayClickSound(SoundActionID.money_spend);
			chd.chest.Open(Chest.OpenChestSource.premShop);
            // The price was read from chd before RenewChest runs, so the amount charged is the one
            // that was checked.
            PlayerState.AddGold(-chd.salePrice);
            chd.RenewChest();
        }

        /// <summary>
        /// Releases the atlas that the constructor locked with LockTemporary, after the base
        /// removal runs.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            Atlas.UnlockTemporary("chests");
        }
    }
}
