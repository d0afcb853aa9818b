/*
 * Builds one shop card for a single resource. The card shows how many units the player owns, the
 * current market price on a buy button and, when a sale multiplies the amount, a bonus badge.
 * Buying spends gold through ResourceMarket, then Update plays a 0.3-second flying-icon animation
 * and refreshes the owned count when it ends. The animation curves are static and shared by every
 * slot, while priceFrom, priceTo, incrementPrice and incrementProgress carry each slot's animation
 * state from BuyAction or UpdatePrice into Update.
 */
using DB;
using DB.PremiumShop;
using DB.PremiumShop.Actions;
using DB.PremiumShop.Actions.Sales;
using DB.PremiumShop.Actions.Sales.Resources;
using DB.PremiumShop.Resource;
using DB.Progress;
using UnityEngine;
using LanteTra;
// using LanteTra.Mesh; (no such namespace in this version)
using LanteTra.UI;
// using LanteTra.UI.Events; (no such namespace in this version)
using LanteTra.Animation.Components;
using LanteTra.Tools.Unity;
using LanteTra.Tools.Data;
using DB.GUI.Popup;
using Font = LanteTra.UI.Font;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.PremiumShop
{
    public class ResourceSlot : TexturedRect
    {
        /// <summary>
        /// Resource this card sells, fixed at construction; it also picks the icon texture and the
        /// owned count shown.
        /// </summary>
        public readonly ResourceID resource;
        /// <summary>
        /// Market position of the resource, set by GetShopIndex and passed to every price, tier and
        /// buy call.
        /// </summary>
        public int resourceStoreIndex { get; private set; }

        /// <summary>
        /// A 1px anchor whose only child carries the icon texture; Update moves, scales and fades
        /// it during the purchase animation.
        /// </summary>
        Element animatedIcon;
        Label storageCount;
        ResourceBuyButton buyButton;

        static AnimationCurve iconAnimation_Middle;
        static AnimationCurve iconAnimation_Center;
        static AnimationCurve iconAnimation_Scale;
        static AnimationCurve iconAnimation_Fade;

        /// <summary>
        /// Multiplier for the amount bought: the largest value any current sale reports for this
        /// resource, and never below 1.
        /// </summary>
        int countCoeffecient = 1;
        Atlas atlas;

        TexturedRect icon;

        /// <summary>
        /// Price currently shown on the button; priceFrom holds the one before the last change.
        /// </summary>
        int priceTo;
        int priceFrom;
        /// <summary>
        /// Set by BuyAction or UpdatePrice to start the animation in Update, where
        /// incrementProgress counts the seconds elapsed.
        /// </summary>
        bool incrementPrice;
        float incrementProgress;

        public ResourceSlot(
                ResourceID resource
            )
        {
            this.resource = resource;

            // The order matters. GetShopIndex must run before CreateBaseUI, which reads the price
            // by resourceStoreIndex, and CreateBaseUI must run before CreateBuyButton, which uses
            // the priceTo it stores.
            Init();
            CheckCountOffers();
            GetShopIndex();
            CreateBaseUI();
            CreateIcon();
            CreateBuyButton();
        }

        void Init()
        {
            // Because the curves are static, only the first slot created parses them and later
            // slots reuse the same instances.
            if (iconAnimation_Middle == null)
            {
                iconAnimation_Middle  = Common.CurveDeserealize("0:-0.01:0:0;1:-0.1197026:0:0");
                iconAnimation_Center = Common.CurveDeserealize("0:0:0.01539025:0.01539025;1:0.04:0.08743505:0.08743505"); 
                iconAnimation_Scale   = Common.CurveDeserealize("0:0.95:0:0;1:0.2:0:0");
                iconAnimation_Fade   = Common.CurveDeserealize("0.4:1:0:0;1:0:-4.14908:-4.14908"); 
            }

            atlas = Atlas.Get("shop");
            Style("width:0.2855sh;height:0.3507sh;color:#0b0b0c;");
        }

        void CreateBaseUI()
        {

            var borderSprite = atlas["lot.border"];
            new Border(new Unit(4))
                .SetSprite(borderSprite, new Unit(4))
                .Style("width:100%;height:100%;pixel-correction:-2;z-index:50;")
                .SetOuter(true)
                .IgnoreEvents()
                .AppendTo(this)
                ;

            // Initial price; CreateBuyButton reuses it so the button opens with the current market
            // value.
            priceTo = ResourceMarket.GetPrice(resourceStoreIndex);

            storageCount = new Label(
                            new Unit(0.05f, SUnit.screenHeight),
                            Font.TextAlign.center,
                            Font.TextVAlign.top
                            )
                .SDF_Effect_Stroke(Color.black, 0.4f, 0.8f)
                .SDF_SetThreshold(0.1f, 0.5f)
                .SetColorFilling()
                .Style("width:100%;height:0.09sh;z-index:25;top:0.0sh;")
                .AppendTo(this) as Label;

            // Shown straight away; after each purchase Update rewrites this text once the
            // animation finishes.
            storageCount.SetText(Localization.GetFormatetString("shop.resources.owningCount", Helpers.numberFormat, Resource.GetResource(resource).count));
        }

        void CheckCountOffers()
        {
            countCoeffecient = 1;
            var sales = ResourcePartition.current.resourcesSale;
            
            // Keeps the maximum rather than a product, so sales returning 1, 3 and 2 give a
            // coefficient of 3.
            for (int i = 0; i < sales.Count; ++i)
            {
                var countK = sales[i].CheckCarResourceCount(this.resource);
                if (countK > countCoeffecient)
                    countCoeffecient = countK;
            }

            // The badge appears only when some sale raises the amount above the base of 1.
            if (countCoeffecient > 1)
                CreateCoefHolder();
        }

        void CreateCoefHolder()
        {
            var kHolder = new TexturedRect()
                .SetSprite(atlas["resource.sale.koef_2"], SpriteSetMode.textureAndSize)
                .Style("bottom:0.14sh;right:0.02sh;z-index:50;")
                .AppendTo(this);
        }

        void GetShopIndex()
        {
            // Maps each listed resource to market slot 0 through 7; any other value leaves
            // resourceStoreIndex as it was, 0 for a new slot.
            switch (this.resource)
            {
                case ResourceID.metall:     this.resourceStoreIndex = 0;    break;
                case ResourceID.aluminium:  this.resourceStoreIndex = 1;    break;
                case ResourceID.plastic:    this.resourceStoreIndex = 2;    break;
                case ResourceID.lubricate:  this.resourceStoreIndex = 3;    break;
                case ResourceID.chip:       this.resourceStoreIndex = 4;    break;
                case ResourceID.rubber:     this.resourceStoreIndex = 5;    break;
                case ResourceID.carbone:    this.resourceStoreIndex = 6;    break;
                case ResourceID.titanium:   this.resourceStoreIndex = 7;    break;

                default:
                    break;
            }
        }

        void CreateIcon()
        {
            var back = new TexturedRect()
                                .SetSprite(atlas["lot.back"], SpriteSetMode.textureAndSize)
                                .Style("width:100%;height:100%;pixel-correction:0,0,0.075,0#sh;")
                                .AppendTo(this) as TexturedRect
                                ;

            // Static icon, hidden until the bundle callback gives it a texture.
            icon = new TexturedRect()
                .Style("center:0px;middle:0.02sh;width:0.19sh;height:0.19sh;")
                .AppendTo(back)
                .Hide()
                as TexturedRect
                    ;

            animatedIcon = new Rect()
                .Style("width:1px;height:1px;z-index:10;center:0sh;middle:-0.01sh;")
                .AppendTo(back)
                .Hide()
                ;

            // SetOuter lets this 0.19sh child draw beyond its 1px parent, so the parent acts as a
            // movable pivot.
            new TexturedRect()
                .Style("center:0sh;middle:-0.01sh;width:0.19sh;height:0.19sh;z-index:80;")
                .SetOuter(true)
                .AppendTo(animatedIcon)
                ;

            // The bundle can arrive after the slot is removed, hence the removed check. The static
            // icon and the animated copy both get the texture named by the resource's numeric enum
            // value.
            BundleManager.GetBundle("icon_big", delegate(BundleDescriptor bundle) {
                // skip if removed
                if (removed)
                    return;

                var texture = bundle.GetObject<Texture>("res_"+(int)resource);
                icon.SetTexture(texture);
                (animatedIcon.firstChild as TexturedRect).SetTexture(texture);
                icon.Show();
            });
        }

        void CreateBuyButton()
        {
            buyButton = new ResourceBuyButton(priceTo, BuyAction)
                .AppendTo(this) as ResourceBuyButton
                    ;
            buyButton.SetPrice(priceTo);
        }

        void BuyAction()
        {
            // The price is read fresh rather than taken from priceTo, so the charge matches the
            // market at tap time.
            var totalCost = ResourceMarket.GetPrice(resourceStoreIndex);

            if (totalCost > DB.Progress.PlayerState.gold)
            {
                // Opens the shortfall popup and stops before anything is charged or logged; for
                // example, a price of 300 with 120 gold asks for 180 more.
                new NeedMoreGold(totalCost - DB.Progress.PlayerState.gold, true);
                return;
            }

            Metrics.LogEvent(
                "premShop",
                new MetricEventParam("resources", new MetricEventParam(resource.ToString(), 
                ResourceMarket.GetPriceTier(resourceStoreIndex) ))
                );

            DB.Progress.PlayerState.AddGold(-totalCost);

            Helpers.PlayClickSound(SoundActionID.money_spend);
            // The price is captured before and after Buy so the button shows the new price, and
            // the amount bought is scaled by countCoeffecient.
            priceFrom = ResourceMarket.GetPrice(resourceStoreIndex); 
            ResourceMarket.Buy(resourceStoreIndex, countCoeffecient);
            priceTo = ResourceMarket.GetPrice(resourceStoreIndex); 
            incrementPrice = true;
            incrementProgress = 0;
            // Reveals the flying icon; Update hides it again once incrementProgress reaches 0.3
            // seconds.
            animatedIcon.Show();

            buyButton.SetPrice(priceTo);
        }

        /// <summary>
        /// Resyncs with the market and restarts the animation only when the price changed; unlike
        /// BuyAction, it does not itself show animatedIcon.
        /// </summary>
        public void UpdatePrice()
        {
            priceFrom = priceTo;
            priceTo = ResourceMarket.GetPrice(resourceStoreIndex);

            if (priceFrom != priceTo)
            {
                incrementPrice = true;
                incrementProgress = 0;
                buyButton.SetPrice(priceTo);
            }
        }

        public override void Update()
        {
            base.Update();

            if (incrementPrice)
            {
                incrementProgress += Time.deltaTime;

                // Normalised progress: after 0.15 s, ves is 0.5, and from 0.3 s on the animation
                // ends.
                var ves = incrementProgress / 0.3f;

                if (ves >= 1)
                {
                    incrementPrice = false;
                    animatedIcon.Hide();
                    storageCount.SetText(Localization.GetFormatetString("shop.resources.owningCount", Helpers.numberFormat, Resource.GetResource(resource).count), false);
                }
                else
                {
                    // Each curve is sampled at the same progress to give the vertical and
                    // horizontal offsets in screen heights, a uniform scale and the child's alpha.
                    animatedIcon.middle = new ScreenHeight(iconAnimation_Middle.Evaluate(ves));
                    animatedIcon.center = new ScreenHeight(iconAnimation_Center.Evaluate(ves));
                    var s = iconAnimation_Scale.Evaluate(ves);
                    animatedIcon.scale = new Vector2(s, s);
                    animatedIcon.firstChild.color = new Color(1f, 1f, 1f, iconAnimation_Fade.Evaluate(ves));
                }
            }
        }
    }
}
