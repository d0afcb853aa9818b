/*
 * A right-hand panel for one immovable holds a bordered frame, a title, a picture and a content
 * area. The content area shows either a purchase offer or the current and next level with an
 * upgrade button. The constructor builds the fixed parts and picks SetBuy or SetLevel from the
 * immovable's currentLevel. It also subscribes to the onUppgrade event, so each time that event
 * fires the content is rebuilt through SetLevel. Subclasses fill in the title and picture
 * afterwards through SetHeader and SetPicture, and Remove has to run to drop the event
 * subscription.
 */
using DB.GUI.Controllers;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font.Font;

namespace DB.GUI.Immovables
{
    public abstract class RightMenu : Rect
    {
        /// <summary>
        /// A dark overlay that carries the title, the picture and the content area; subclasses can
        /// reach it directly.
        /// </summary>
        protected TexturedRect holder;
        Label headerLabel;

        TexturedRect headPicture;

        DB.Immovables.Immovable immovable;

        FlatButton actionButton;

        /// <summary>
        /// SetBuy and SetLevel clear and rebuild this area from scratch, so it holds one of the two
        /// layouts at a time.
        /// </summary>
        Element contentRect;

        public RightMenu(DB.Immovables.Immovable immovable)
        {
            // The panel is sized in screen-height units and pinned to the right edge, leaving
            // 0.08sh free above it.
            Style("width:0.38sh;height:0.915sh;top:0.08sh;right:0px;color:#fff2;");
            this.immovable = immovable;
            var intAtlas = Atlas.Get("shared");
            new TexturedRect().SetSprite(intAtlas["rightBar.border.header"], SpriteSetMode.textureAndSize).Style("top:0px;left:0px;").AppendTo(this);
            // Three border strips follow, for the header, picture and content bands. Each
            // stretches a loop sprite to the given height and hangs top and bottom cap sprites
            // just outside it through bottom:100% and top:100%.
            Element line = new TexturedRect().SetSprite(intAtlas["rightBar.border.loop"], SpriteSetMode.textureAndSize).Style("top:0.0486sh;left:0px;height:0.0289sh;").AppendTo(this);
            new TexturedRect().SetSprite(intAtlas["rightBar.border.top"], SpriteSetMode.textureAndSize).Style("bottom:100%;").SetOuter(true).AppendTo(line);
            new TexturedRect().SetSprite(intAtlas["rightBar.border.bottom"], SpriteSetMode.textureAndSize).Style("top:100%;").SetOuter(true).AppendTo(line);
            line = new TexturedRect().SetSprite(intAtlas["rightBar.border.loop"], SpriteSetMode.textureAndSize).Style("top:0.0894sh;left:0px;height:0.578sh;").AppendTo(this);
            new TexturedRect().SetSprite(intAtlas["rightBar.border.top"], SpriteSetMode.textureAndSize).Style("bottom:100%;").SetOuter(true).AppendTo(line);
            new TexturedRect().SetSprite(intAtlas["rightBar.border.bottom"], SpriteSetMode.textureAndSize).Style("top:100%;").SetOuter(true).AppendTo(line);
            line = new TexturedRect().SetSprite(intAtlas["rightBar.border.loop"], SpriteSetMode.textureAndSize).Style("top:0.68sh;left:0px;height:0.23sh;").AppendTo(this);
            new TexturedRect().SetSprite(intAtlas["rightBar.border.top"], SpriteSetMode.textureAndSize).Style("bottom:100%;").SetOuter(true).AppendTo(line);
            new TexturedRect().SetSprite(intAtlas["rightBar.border.bottom"], SpriteSetMode.textureAndSize).Style("top:100%;").SetOuter(true).AppendTo(line);

            // z-index 1 puts holder and everything added to it above the border sprites, which are
            // appended directly to this.
            holder = new TexturedRect().Style("width:100%;height:100%;pixel-correction:0.0084,0,0.001,0.0105#sh;z-index:1;color:#0009;").AppendTo(this) as TexturedRect;
            headerLabel = new Label(new Unit(0.045f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.1f, 0.5f).Style("width:100%;height:0.05sh;top:0.005sh;").AppendTo(holder) as Label;
            headPicture = new TexturedRect().Style("right:0px;top:0.082sh;width:0.3684sh;height:0.2894sh;").AppendTo(holder) as TexturedRect;
            // The content area starts at 0.38sh, below the picture, which ends at 0.082 + 0.2894 ≈
            // 0.37sh.
            contentRect = new Rect().Style("width:100%;height:0.53sh;top:0.38sh;color:#fff3;").AppendTo(holder);
            // A level of 0 or less gets the purchase view; any positive level gets the level view.
            if (immovable.currentLevel > 0)
                SetLevel();
            else
                SetBuy();
            // While subscribed, the immovable keeps a reference to this menu until Remove
            // unsubscribes it.
            immovable.onUppgrade += OnUpgrade;
        }

        /// <summary>
        /// The argument is ignored and the level view is always rebuilt, which also switches a
        /// panel showing the purchase view over to the level view.
        /// </summary>
        void OnUpgrade(DB.Immovables.Immovable immovable)
        {
            SetLevel();
        }

        protected void SetHeader(string headerText)
        {
            headerLabel.SetText(headerText, false);
        }

        protected  void SetPicture(AtlasSprite sprite)
        {
            headPicture.SetSprite(sprite, SpriteSetMode.textureAndSize);
        }

        protected void SetBuy()
        {
            // Clearing first keeps repeated calls from stacking one layout on top of another.
            contentRect.Empty();
            var intAtlas = Atlas.Get("shared");
            var immovableFont = Font.Get();
            // Shows the level-0 description; its embed process draws the icon tags inside the
            // text.
            Label descLabel = new Label(immovableFont, new Unit(0.033f, SUnit.screenHeight), TextAlign.left, TextVAlign.middle).SetEmbedProcess(Helpers.DescIconDrow).SetText(immovable.GetLevelDescription(0)).SetLineHeight(0.9f).SDF_SetThreshold(0.1f, 0.5f).SetColorFilling(new Color(0.85f, 0.85f, 0.85f)).Style("width:0.3486sh;height:0.356sh;top:0.0sh;left:0.01sh;").AppendTo(contentRect) as Label;
            // CheckBuyAbility decides between an offer with a price and a button, and an
            // unavailable notice with no button.
            if (immovable.CheckBuyAbility())
            {
                // The splitter at 0.33sh carries the buy-cost heading as a child label sized to
                // the splitter itself.
                new TexturedRect().SetSprite(intAtlas["rightBar.splitter"], SpriteSetMode.textureAndSize).Style("top:0.33sh;center:0px;").SetOuter(true).AppendTo(contentRect).Append(new Label(immovableFont, new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetLineHeight(0.9f).SDF_SetThreshold(0.09f,0.5f).SetText(Localization.GetString("immovable.menu.buyCost")).Style("width:100%;height:100%;top:0.00sh;left:0px;"));
                // The price text is fixed here rather than read from the immovable. The <*
                // e=silver;> and <* e=gold;> tags are drawn as icons by Helpers.DescIconDrow.
                descLabel = new Label(immovableFont, new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetEmbedProcess(Helpers.DescIconDrow).SetText("<* e=silver;> 250 000 / <* e=gold;> 3 250").SetLineHeight(0.9f).SDF_SetThreshold(0.1f, 0.5f).SetColorFilling(new Color(0.72f, 0.72f, 0.72f)).Style("width:0.3486sh;height:0.05sh;top:0.375sh;center:-0.01sh;").AppendTo(contentRect) as Label;

                // The button only asks the immovable to upgrade. The view changes solely through
                // the onUppgrade callback, so nothing is rebuilt unless TryUpgrade leads to that
                // event.
                actionButton = new FlatButton("Купить", () => { immovable.TryUpgrade(); }).Style("bottom:0.03sh;center:0px;width:0.32sh;").AppendTo(contentRect) as FlatButton;
            }
            else
            {
                // Uses the same splitter position as the offer, with the unavailable heading and a
                // fixed explanatory line below it.
                new TexturedRect().SetSprite(intAtlas["rightBar.splitter"], SpriteSetMode.textureAndSize).Style("top:0.33sh;center:0px;").SetOuter(true).AppendTo(contentRect).Append(new Label(immovableFont, new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetLineHeight(0.9f).SDF_SetThreshold(0.09f, 0.5f).SetText(Localization.GetString("immovable.menu.unavailable")).Style("width:100%;height:100%;top:0.00sh;left:0px;"));
                new Label(immovableFont, new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText("Будет доступно после победы над Эрлом").SetLineHeight(0.9f).SDF_SetThreshold(0.1f, 0.5f).SetColorFilling(new Color(0.72f, 0.72f, 0.72f)).Style("width:0.3486sh;height:0.05sh;top:0.4sh;center:-0.01sh;").AppendTo(contentRect);

            }
        }

        protected void SetLevel()
        {
            contentRect.Empty();
            new Label(new Unit(0.037f, SUnit.screenHeight), TextAlign.right, TextVAlign.top).SetText(Localization.GetString("immovable.menu.level")).SetLineHeight(1f).SDF_SetThreshold(0.1f, 0.5f).Style("width:0.138sh;height:0.05sh;top:0.0px;").AppendTo(contentRect);
            // The level badge sprite is looked up by number: at currentLevel 3 the key is
            // "menu.Level.3".
            new TexturedRect().SetSprite(ImmovableGUI.atlas["menu.Level." + immovable.currentLevel], SpriteSetMode.textureAndSize).Style("top:0.019sh;left:0.16sh;").AppendTo(contentRect);

            // The current level's description, with embedded icons, sits directly under the
            // caption.
            Label descLabel = new Label(new Unit(0.033f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).SetEmbedProcess(Helpers.DescIconDrow).SetText(immovable.GetLevelDescription(immovable.currentLevel)).SetLineHeight(0.9f).SDF_SetThreshold(0.1f, 0.5f).SetColorFilling(new Color(0.85f, 0.85f, 0.85f)).Style("width:0.3486sh;height:0.05sh;top:0.05sh;left:0.01sh;").AppendTo(contentRect) as Label;
            var intAtlas = Atlas.Get("shared");

            // Below level 6 the next level and its cost are offered. At level 6 or above only the
            // current level is shown and no upgrade button is created. At level 5, for example,
            // the next block describes level 6.
            if (immovable.currentLevel < 6)
            {
                new TexturedRect().SetSprite(intAtlas["rightBar.splitter"], SpriteSetMode.textureAndSize).Style("top:0.17sh;center:0px;").SetOuter(true).AppendTo(contentRect).Append(new Label(new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetLineHeight(0.9f).SDF_SetThreshold(0.09f, 0.5f).SetText(Localization.GetString("immovable.menu.nextLevel")).Style("width:100%;height:100%;top:0.00sh;left:0px;color:#bbb;"));
                // The next-level description is read for currentLevel + 1 and drawn in a dimmer
                // grey than the current one.
                descLabel = new Label(new Unit(0.033f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).SetText(immovable.GetLevelDescription(immovable.currentLevel + 1)).SetLineHeight(0.9f).SDF_SetThreshold(0.1f, 0.5f).SetColorFilling(new Color(0.72f, 0.72f, 0.72f)).Style("width:0.3486sh;height:0.05sh;top:0.205sh;left:0.01sh;").AppendTo(contentRect) as Label;
                descLabel.SetEmbedProcess(Helpers.DescIconDrow);

                new TexturedRect().SetSprite(intAtlas["rightBar.splitter"], SpriteSetMode.textureAndSize).Style("top:0.33sh;center:0px;").SetOuter(true).AppendTo(contentRect).Append(new Label(new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetLineHeight(0.9f).SDF_SetThreshold(0.09f, 0.5f).SetText(Localization.GetString("immovable.menu.upgradeCost")).Style("width:100%;height:100%;top:0.00sh;left:0px;"));
                // The upgrade price is a fixed string that uses the same icon tags as the purchase
                // price.
                descLabel = new Label(new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetEmbedProcess(Helpers.DescIconDrow).SetText("<* e=silver;> 120 000 / <* e=gold;> 1 500").SetLineHeight(0.9f).SDF_SetThreshold(0.1f, 0.5f).SetColorFilling(new Color(0.72f, 0.72f, 0.72f)).Style("width:100%;height:0.05sh;top:0.375sh;center:-0.01sh;").AppendTo(contentRect) as Label;
                actionButton = new FlatButton("Повысить уровень", () => { immovable.TryUpgrade(); }).Style("bottom:0.03sh;center:0px;width:0.32sh;").AppendTo(contentRect) as FlatButton;


            }
        }


        /// <summary>
        /// Unsubscribing after base.Remove stops later upgrades from rebuilding a panel that is no
        /// longer shown. It also drops the immovable's reference to this menu.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            immovable.onUppgrade -= OnUpgrade;
        }


    }
}
