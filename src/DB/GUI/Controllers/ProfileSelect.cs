/*
 * Start screen where the player chooses local or Google Play sign-in. Each button locks the bottom
 * panel under a dimming overlay that carries the status label, then runs its authentication. On
 * success the profile is activated; its callback reports "status" text and finally "loaded". A
 * good load creates a game preloader and raises the begin-game event, and unless that is cancelled
 * the garage is loaded with the preloader moved onto it. Failed Google Play sign-in shows popups,
 * and its retry can repeat any number of times.
 */
using LanteTra;
using LanteTra.UI;
using DB.GUI.StartWindow;
using DB.Environments;
using DB.PremiumShop.Actions;
using UnityEngine;

namespace DB.GUI.Controllers
{
    public class ProfileSelect : LanteTra.UI.GUI
    {
        private Environments.ProfileSelect selectEnv;
        private Preloader preloader;
        private Element panelLocker;
        private Label statusLabel;
        /// <summary>
        /// Counts retries after a failed Google Play sign-in; used only in the logged metrics.
        /// </summary>
        private int androidAuthRetryCount = 0;

        public ProfileSelect(Environments.ProfileSelect environment) : base(environment)
        {
            selectEnv = environment;

            var atlas = Atlas.Get("profileSelect");

            var top = new TexturedRect()
                                .SetSprite(atlas["top.holder"], SpriteSetMode.textureOnly)
                                .Style("width:100%;height:0.1067sh;z-index:10;")
                                .AppendToRoot();

            var icon = new TexturedRect()
                                .SetSprite(atlas["top.icon"])
                                .Style("left:0.0182sh;middle:0px;")
                                .AppendTo(top);

            new Label(new ScreenHeight(0.05f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, null)
                                .SetText(Localization.GetString("profileSelect.chooseMethod"))
                                .Style("width:100%;height:0.05sh;bottom:0.18sh;")
                                .AppendToRoot();

            var bottom = new Panel(new ScreenHeight(0.0197f))
                                .SetSprite(atlas["bottom.back"], new Unit(15f))
                                .Style("width:100%;height:0.1684sh;bottom:0px;")
                                .AppendToRoot();


            new LocalSaveButton(LocalAuth)
                        .Style("top:0.0236sh;center:0.25sh;")
                        .AppendTo(bottom);

            new GooglePlaySeriveButton(AndroidAuth)
                        .Style("top:0.0236sh;center:-0.25sh;")
                        .AppendTo(bottom);

            new Label(new ScreenHeight(0.035f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, null)
                        .SetText(Localization.GetString("profileSelect.method.warning"))
                        .Style("width:100%;height:0.052sh;bottom:0.0sh;z-index:13;color:#aaa;")
                        .AppendToRoot();              
            
            // The locker matches the bottom panel's height, sits above it at z-index 25, and
            // starts hidden and transparent. The status label lives inside it, so status text
            // shows only while the panel is locked.
            panelLocker = new TexturedRect()
                                .Style("width:100%;height:0.1684sh;bottom:0px;z-index:25;color:#7770;")
                                .AppendToRoot()
                                .Hide();
            statusLabel =  new Label(new ScreenHeight(0.05f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, null)
                        .Style("width:100%;height:0.05sh;bottom:0.065sh;")
                        .AppendTo(panelLocker) as Label;
        }
        
        public void LockControll()
        {
            // The visibility checks make locking and unlocking idempotent, so a second lock does
            // not restart the fade-in.
            if (panelLocker.realVisible) return;
            panelLocker.Show().Animate(.15f, 
                new LanteTra.UI.Animations.Color(.25f, .25f, .25f, .75f));
        }

        public void UnLockControll()
        {
            if (!panelLocker.realVisible) return;
            panelLocker.FadeOut(.15f);
        }

        void LocalAuth()
        {
            // Locks first, so the covered buttons cannot start a second sign-in while this one is
            // pending.
            LockControll();
            AuthenticationManager.Local_Auth(LocalAuthResult);
        }

        void LocalAuthResult(AuthResult result)
        {
            UnityEngine.Debug.Log("local auth result!");

            // A failed local sign-in only unlocks the buttons; no message is shown.
            if (result.method == AuthMethod.fail)
            {
                UnLockControll();
                return;
            }

            ProfileMeneger.ActivateProfile(result, (message, param) =>
            {
                switch (message)
                {
                    case "status":
                        statusLabel.SetText(param.ToString());
                        break;
                    case "loaded":
                        // A failed load is reported and shown in the status label, and the garage
                        // is not loaded.
                        if (param.ToString() == "failed")
                        {
                            LanteTra.Develop.DevTools.Report("Profile loading failed");
                            Metrics.LogEvent("CRITICAL", new MetricEventParam("profile", "loadFail"));
                            statusLabel.SetText(Localization.GetString("startWindow.profileLoadFail"));
                            return;
                        }

                        // The preloader is created before the begin-game event; if the event is
                        // cancelled, it is never attached.
                        preloader = new Preloader(PreloaderType.game);

                        var beginEvent = DB.Events.Manager.BeginGame();
                        if (beginEvent.canceled) return;

                        statusLabel.SetText(Localization.GetString("startWindow.garagePrepare"));

                        // Once the garage exists, the preloader moves onto its root and is removed
                        // 1.5 s later.
                        Environments.OwnerGarage.LoadGarage((garage) =>
                        {
                            garage.gui.rootNode.Append(preloader);
                            new Timer(1.5f, preloader.Remove, "OwnerGarage.LoadGarage");
                        });

                        break;
                }
            });

        }

        void AndroidAuth()
        {
            LockControll();
            AuthenticationManager.GooglePlay_Auth(GooglePlayAuthResult);
            statusLabel.SetText(Localization.GetString("startWindow.auth"));
        }

        void GooglePlayAuthResult(AuthResult result)
        {
            if (result.method == AuthMethod.fail)
            {
                // Without Play Games support on the platform, one popup is shown and closing it
                // unlocks. A plain failure offers retry and cancel.
                if (!GooglePlayGames.OurUtils.PlatformUtils.Supported)
                {
                    Metrics.LogEvent("issue", new MetricEventParam("GPS unavailable"));
                    new GUI.Popup.GPS_Unavailable(() =>
                    {
                        UnLockControll();
                    });
                }
                else
                {
                    Metrics.LogEvent("authentification", new MetricEventParam("google", "fail"));

                    new GUI.Popup.GPS_Auth_Failed(()=>
                    {
                        // Retry calls AndroidAuth again; its lock call returns early because the
                        // panel is still locked, and the status text is set again.
                        androidAuthRetryCount++;
                        Metrics.LogEvent("authentification", new MetricEventParam("google", new MetricEventParam("retry", androidAuthRetryCount)));
                        AndroidAuth();
                    }, () =>
                    {
                        UnLockControll();
                    });
                }
                return;
            }

            ProfileMeneger.ActivateProfile(result, (message, param) =>
            {
                switch (message)
                {
                    case "status":
                        statusLabel.SetText(param.ToString());
                        break;
                    case "loaded":
                        if (param.ToString() == "failed")
                        {
                            LanteTra.Develop.DevTools.Report("Profile loading failed");
                            Metrics.LogEvent("CRITICAL", new MetricEventParam("profile", "loadFail"));
                            statusLabel.SetText(Localization.GetString("startWindow.profileLoadFail"));
                            return;
                        }

                        preloader = new Preloader(PreloaderType.game);
                        // Unlike the local path, the preloader gets its own status text here.
                        preloader.SetStatusText(Localization.GetString("startWindow.garagePrepare"));

                        var beginEvent = DB.Events.Manager.BeginGame();
                        if (beginEvent.canceled) return;

                        statusLabel.SetText(Localization.GetString("startWindow.garagePrepare"));
                        Environments.OwnerGarage.LoadGarage((garage) =>
                        {
                            garage.gui.rootNode.Append(preloader);
                            new Timer(1.5f, preloader.Remove, "OwnerGarage.LoadGarage");
                        });
                        break;
                }
            });

        }

        public override void Remove()
        {
            // A preloader left from a successful load is cut before the screen's elements are
            // removed.
            if (preloader != null) preloader.Cut();
            base.Remove();
        }
    }
}
