/*
 * Shows a localized banner in the garage; tapping it while the garage allows it pushes a
 * full-screen toolkit listing five promoted apps. Each app window shows its picture, a gold reward
 * and either a store button or a claim button. Which button shows depends on whether the Android
 * package manager can give a launch intent for the app. Opening the store turns on periodic
 * re-checks in Update until the app is found; claiming adds the gold, records and saves the
 * collected state, greys the window and plays a coin flight animation. The toolkit locks the shop
 * atlas while it exists, hides the garage top bar while active and unlocks the atlas on removal.
 */
using System;
using DB.GUI.Controllers;
using DB.GUI.Garage;
using DB.GUI.SoundSys;
using DB.Progress;
using DB.Progress.CrossPromo;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;

namespace DB.GUI.CrossPromo
{
    public class CrossPromoBanner : TexturedRect
    {
        OwnerGarage garageGui;
        readonly GarageMainMenu bottomMenu;

        public CrossPromoBanner(OwnerGarage garageGui, GarageMainMenu bottomMenu)
        {
            this.garageGui = garageGui;
            this.bottomMenu = bottomMenu;

            Style("center:0px;top:0.10sh;height:0.1315sh;width:0.3947sh;");

            onTap += TapOnBanner;

            // The texture is picked by the current localization prefix; when no banner exists for
            // that prefix, the English one is loaded instead.
            var texture = Resources.Load<Texture2D>("texture/banners/cross/banner_" + Localization.prefix);
            if (texture == null) texture = Resources.Load<Texture2D>("texture/banners/cross/banner_en");

            SetTexture(texture);
        }

        void TapOnBanner(Element pSender, LanteTra.UI.Event pEvent)
        {
            // If user in garage and garage not in active animation -> open cross promo garage part
            if (bottomMenu.garageGui.allowToolkitChange)
                garageGui.PushToolkit(new CrosspromoOfferToolkit(garageGui));
        }
    }

    public class CrosspromoOfferToolkit : Toolkit
    {
        Atlas sharedAtlas;
        OwnerGarage garageGui;
        Element background;
        public CrosspromoOfferToolkit(OwnerGarage garageGui)
        {
            // The shop atlas is locked before any window is built because each CrossPromoWindow
            // fetches it in its constructor; Remove releases the lock.
            Atlas.LockTemporary("texture/gui/atlas/shop/", "shop");

            this.garageGui = garageGui;

            // Order matters: CreateBackground fills sharedAtlas and the background element, which
            // CreateCloseButton reads and appends to.
            CreateBackground();
            CreateCloseButton();
            CreateBanners();
        }

        void CreateBackground()
        {
            sharedAtlas = Atlas.Get("shared");

            var shader = sharedAtlas["screen.shader"];

            // Tiles the shared shader sprite over the whole container in tiles 0.1 by 0.07 screen
            // heights, fading in over 0.3.
            background = new TileTextureRect()
                .SetTexture(shader.texture, shader.uv, new Vector2(0.1f, 0.07f) * LanteTra.UI.GUI.screenHeight, Vector2.zero)
                .Style("width:100%;height:100%;z-index:10;")
                .AppendTo(container)
                .FadeIn(0.3f, null);
        }

        void CreateCloseButton()
        {
            // Tapping pops this toolkit from the garage's toolkit stack.
            var closeButton = new TexturedRect()
                .SetSprite(sharedAtlas["notification.close"],
                    SpriteSetMode.textureAndSize, 0, 0)
                .Style("right:0.01sh;top:0.01sh;z-index:30;")
                .OnTap((s, e) => { garageGui.PopToolkit(); })
                .AppendTo(background) as TexturedRect;
        }

        void CreateBanners()
        {
            new Label(new ScreenHeight(0.05f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, null)
                .SetText(Localization.GetString("crosspromo.toolkitTitle"))
                .Style("width:1.33sh;top:0.03sh;center:0px;z-index:20;color:#ddd;")
                .AppendTo(container);

            // The holder is 1.31sh by 0.835sh: three 0.43sh-wide columns take 1.29sh, and two
            // 0.4118sh windows stacked in a column take 0.8236sh, so the pinned corners leave
            // small gaps.
            var bannerHolder = new LanteTra.UI.Rect()
                .Style("width:1.31sh;height:0.835sh;top:0.12sh;z-index:20;center:0px;")
                .AppendTo(container);

            new CrossPromoWindow("com.octavian.CatRatGo", 30)
                .Style("top:0px;left:0px;")
                .AppendTo(bannerHolder);

            new CrossPromoWindow("com.icestorm.gm", 30)
                .Style("bottom:0px;left:0px;")
                .AppendTo(bannerHolder);

            new CrossPromoWindow("com.icestorm.circle", 30)
                .Style("top:0px;center:0px;")
                .AppendTo(bannerHolder);

            new CrossPromoWindow("com.icestorm.mentors", 60)
                .Style("bottom:0px;center:0px;")
                .AppendTo(bannerHolder);

            // The right column has a single window; InitStyle makes this appID 0.836sh tall so it
            // fills the column height.
            new CrossPromoWindow("com.icestorm.miningGunz", 30)
                .Style("top:0px;right:0px;")
                .AppendTo(bannerHolder);
        }

        public override bool StopRendering()
        {
            return true;
        }

        /// <summary>
        /// Completion is reported at once with no transition, and the top bar is hidden while the
        /// offer screen covers the garage.
        /// </summary>
        public override void Activation(Action onComplited)
        {
            base.Activation(onComplited);

            onComplited();

            garageGui.topBar.HideBar();
        }

        public override void Deactivation(Action onComplited)
        {
            base.Deactivation(onComplited);

            onComplited();

            garageGui.topBar.ShowBar();
        }

        /// <summary>
        /// Releases the lock taken in the constructor.
        /// </summary>
        public override void Remove()
        {
            base.Remove();

            Atlas.UnlockTemporary("shop");
        }
    }
}

// Cross windows

namespace DB.GUI.CrossPromo
{
    public class CrossPromoWindow : TexturedRect
    {
        Atlas shopAtlas;
        Atlas sharedAtlas;
        public readonly string appID;
        public readonly int reward;

        Element rewardHolder;
        Element rewardIcon;
        NotificationButtonGreen installButton;
        NotificationButtonBlue getBonusButton;

        bool needCheckUpdate = false;  // Is it necessary to regularly check the state of the program for updating 
        /// <summary>
        /// Next localTime at which Update may run CheckState; 0 lets the first poll happen
        /// immediately.
        /// </summary>
        int lastUpdateTime = 0;

        public CrossPromoWindow(string appID, int reward)
        {
            shopAtlas = Atlas.Get("shop");
            sharedAtlas = Atlas.Get("shared");

            this.appID = appID;
            this.reward = reward;

            InitStyle();
            CreateContent();

            // Collected windows are greyed and never check installation; the others check once
            // after a random 0.25 to 1.5 delay, so the windows do not all query the package
            // manager at the same moment.
            if (CrosspromoData.IsCollected(appID))
            {
                SetAsCollected();
            }
            else
            {
                new Timer(UnityEngine.Random.Range(0.25f, 1.5f), CheckState, "CrossPromoWindow.packageInitentCheck");
            }
        }

        void CreateContent()
        {
            // The border sits above everything at z-index 50 and ignores events, so taps still
            // reach the buttons below it.
            new Border(new Unit(4f))
                .SetSprite(shopAtlas["offers.item.border"], new Unit(4))
                .Style("width:100%;height:100%;z-index:50;")
                .IgnoreEvents()
                .AppendTo(this);

            // The picture is loaded by appID; without a matching resource the window gets no
            // texture.
            var icon = Resources.Load<Texture2D>("texture/banners/cross/" + appID);
            if (icon != null)
                SetTexture(icon);

            CreateRewardHlder();
            CreateInstallButton();
            CreateCheckButton();
        }

        void CreateRewardHlder()
        {
            // Dark translucent strip 0.16sh high along the bottom that holds the reward line and
            // both buttons; hiding it hides them all.
            rewardHolder = new TexturedRect()
                .Style("width:100%;height:0.160sh;color:#0008;z-index:10;bottom:0.00sh;")
                .AppendTo(this);

            rewardIcon = new TexturedRect()
                .SetSprite(sharedAtlas["icon.gold.45.shadow"], SpriteSetMode.textureAndSize, 0, 0)
                .Style("top:0.007sh;left:0.27sh;z-index:10;")
                .AppendTo(rewardHolder);
            var rewardCost = new Label(new ScreenHeight(0.06f), LanteTra.UI.Font.TextAlign.left, LanteTra.UI.Font.TextVAlign.top, null)
                .SetText("x" + reward)
                .SDF_Effect_Stroke(UnityEngine.Color.black, 0.5f, 0.5f)
                .Style("width:0.34sh;left:0.35sh;top:0.0sh;z-index:10;color:#f8cb43;")
                .AppendTo(rewardHolder) as Label;

            var rewardName = new Label(new ScreenHeight(0.045f), LanteTra.UI.Font.TextAlign.right, LanteTra.UI.Font.TextVAlign.top, null)
                .SetText(Localization.GetString("quest.gui.reward"))
                .SDF_Effect_Stroke(UnityEngine.Color.black, 0.5f, 0.5f)
                .Style("width:0.24sh;left:0.0sh;top:0.012sh;z-index:10;color:#eee;")
                .AppendTo(rewardHolder);

        }

        void CreateInstallButton()
        {
            installButton = new NotificationButtonGreen(Localization.GetString("crosspromo.goToStore"), () => { OpenStore(); })
                .Style("bottom:0.00sh;width:0.43sh;z-index:10;center:0px;z-index:20;")
                .AppendTo(rewardHolder) as NotificationButtonGreen;
        }

        void CreateCheckButton()
        {
            // Placed exactly over the install button and hidden at first; CheckState keeps only
            // one of the two visible.
            getBonusButton = new NotificationButtonBlue(Localization.GetString("crosspromo.getBonus"), () => { GetBonus(); })
                .Style("bottom:0.00sh;width:0.43sh;z-index:10;center:0px;z-index:20;")
                .AppendTo(rewardHolder)
                .Hide() as NotificationButtonBlue;
        }

        void InitStyle()
        {
            width = new ScreenHeight(0.43f);
            height = new ScreenHeight(0.4118f);

            // Additional resize for GunMining banner
            if (appID == "com.icestorm.miningGunz")
            {
                height = new ScreenHeight(0.836f);
            }
        }

        void SetAsCollected()
        {
            rewardHolder.Hide();

            // A saturation correction set to 0 plus a 0.3 grey tint makes the collected window
            // look greyed out.
            Render_Correction(RMode_Correction.saturation);

            saturation = 0;
            color = new UnityEngine.Color(0.3f, 0.3f, 0.3f);
        }

        void OpenStore()
        {
            // Turns on polling in Update, so the claim button appears once the app has been
            // installed from the store.
            needCheckUpdate = true;
            UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=" + appID + "&referrer=utm_source%3Dcrosspromo%26utm_medium%3Ddragbattle");
        }

        /// <summary>
        /// Gold is added and the app marked collected before GameProgress.Save, so both are in the
        /// saved state; greying the window then hides the reward strip with its buttons, so the
        /// bonus cannot be claimed twice from them.
        /// </summary>
        void GetBonus()
        {
            // Add gold
            PlayerState.AddGold(reward);

            // Save collected state
            CrosspromoData.SetAsCollected(appID);

            // Save app state
            GameProgress.Save();

            SetAsCollected();

            // Gold flight animation
            float flightIconSize = LanteTra.UI.GUI.screenHeight / 20;
            // Four coins start their flights at delays of 0, 0.15, 0.3 and 0.45 after the claim.
            for (int i = 0; i < 4; i++)
            {
                var flightIcon = new TexturedRect()
                    .SetSprite(sharedAtlas["icon.gold.45.shadow"], SpriteSetMode.textureAndSize, 0, 0)
                    .Style("z-index:50;color:#fff0;")
                    .AppendToRoot();

                // Random.Range with int arguments excludes its upper bound, so each coordinate is
                // offset by either minus one icon size or zero.
                flightIcon.left = new Unit(rewardIcon.v2Position.x + UnityEngine.Random.Range(-1, 1) * flightIconSize);
                flightIcon.top = new Unit(rewardIcon.v2Position.y + UnityEngine.Random.Range(-1, 1) * flightIconSize);

                flightIcon
                    .Animate(i * 0.15f, new KeyFrame[] { new Delay() });
                // Each coin fades in from transparent white over 0.15. It then flies for about
                // 0.35 to 0.45 to 0.1 screen heights above the top, ending at the right edge or up
                // to 0.1 screen heights past it. It removes itself when the flight ends.
                flightIcon
                    .Animate(0.15f, new KeyFrame[] { new LanteTra.UI.Animations.Color(UnityEngine.Color.white) })
                    .Animate(0.4f + UnityEngine.Random.Range(-0.05f, 0.05f), CurvesPrefab.smoothStart, () => flightIcon.Remove(),
                        new Top(LanteTra.UI.GUI.screenHeight * -0.1f),
                        new Left(LanteTra.UI.GUI.screenWidth - LanteTra.UI.GUI.screenHeight * UnityEngine.Random.Range(-0.1f, 0f))
                    );
            }
        }

        /// <summary>
        /// Counts as installed when the package manager returns a launch intent for appID; any
        /// exception is reported as a warning and counted as not installed.
        /// </summary>
        bool CheckInstalledAndroid()
        {
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject launchIntent = null;
            try
            {
                launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", appID);
            }
            catch (Exception e)
            {
                LanteTra.Develop.DevTools.Report("Exception "+e.Message, "", LanteTra.Develop.ReportLevel.warning);
                Debug.Log("exception" + e.Message);
            }
            return (launchIntent != null);
        }

        public override void Update()
        {
            base.Update();

            // Polls only after the store was opened, at most once every 3, 4 or 5 units of
            // localTime, since the integer Random.Range(3, 6) excludes 6.
            if(needCheckUpdate && lastUpdateTime < LanteTra.Application.localTime)
            {
                lastUpdateTime = LanteTra.Application.localTime + UnityEngine.Random.Range(3, 6); // Resend no more offen than 3 sec
                CheckState();
            }
        }

        void CheckState()
        {
            bool isInstalled = false;

            if (isInstalled == false) isInstalled = CheckInstalledAndroid();

            // Once the app is installed, the claim button replaces the install button and polling
            // stops; otherwise the install button stays visible and polling, if on, continues.
            if (isInstalled)
            {
                installButton.Hide();
                getBonusButton.Show();

                needCheckUpdate = false;
            }
            else
            {
                installButton.Show();
                getBonusButton.Hide();
            }
        }
    }
}
