/*
 * Main garage screen. Its menus (toolkits) form a stack with the current one kept apart, and
 * allowToolkitChange lets only one push, pop or clear run at a time. Each change ends in
 * ToolkitActivation, which freezes the 3D camera behind a screenshot when the new toolkit stops
 * rendering, resumes it otherwise, and raises the toolkit-changed event. Escape pops a toolkit,
 * opens the main menu when escape is emulated, or takes two presses to save and quit. A random
 * premium-shop offer appears 2.2 s after construction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra;
using LanteTra.Common;
using LanteTra.UI;
using DB.GUI.Garage;
using DB.PremiumShop.Actions;

namespace DB.GUI.Controllers
{
    public class OwnerGarage : LanteTra.UI.GUI
    {
        public DB.GUI.TopBar.TopBar topBar;
        Toolkit correntToolkit;
        /// <summary>
        /// Holds the toolkits below the current one; the current toolkit is never on the stack. An
        /// empty stack means the bottom menu is current.
        /// </summary>
        Stack<Toolkit> toolkitStack;
        public static OwnerGarage current;

        /// <summary>
        /// Screenshot overlay that replaces the 3D view. It is non-null exactly while
        /// ToolkitActivation keeps rendering stopped.
        /// </summary>
        Element cameraFreez;
        private int lastQuitRequest;

        public OwnerGarage(LanteTra.Environment environment) : base(environment)
        {
            topBar = new DB.GUI.TopBar.TopBar(environment, false);
            topBar.SwitchToBurger();

            current = this;

            correntToolkit = new GarageMainMenu(this);
            toolkitStack = new Stack<Toolkit>(10);

            allowToolkitChange = true;

            environment.PushEscapeAction(DefaulEscapeAction);
            DB.Events.Manager.Garage_ToolkitChanged(correntToolkit);

            new Timer(2.2f, CheckShopAction, "Show Random Offer");
        }

        private bool DefaulEscapeAction()
        {
            // Order of checks: pop a toolkit if any is stacked, else show the main menu for an
            // emulated escape, else treat it as a quit request.
            if (toolkitStack.Count != 0)
            {
                PopToolkitAction();
            }
            else if (environment.escapeEmulated)
            {
                ShowMainMenu();
            }
            else
            {
                CloseApplicationRequest();
            }
            return false;
        }

        void PopToolkitAction()
        {
            Helpers.PlayClickSound(SoundActionID.escapeButton);
            PopToolkit();
        }

        void CloseApplicationRequest()
        {
            // Quits when the previous request was at most 2 units of localTime ago. With localTime
            // 100, a request at 98 quits; one at 97 only shows the toast again.
            if (lastQuitRequest >= LanteTra.Application.localTime - 2)
            {
                // This is the second request within 2 seconds, so actually quit
                Progress.GameProgress.ImmediatelySave();
                LanteTra.Application.Close();
            }
            else
            {
                // Records this press and tells the player to press back again.
                lastQuitRequest = LanteTra.Application.localTime;

                AndroidToastHelper.ShowToast(Localization.GetString("mainMenu.toast.backAgain"));
            }
        }

        private void ShowMainMenu()
        {
            // Rendering stops while the main menu covers the garage on a pushed root. The close
            // callback resumes rendering and pops the root.
            var texture = camera3d.CaptureScreenAndStopRendering();

            PushRoot();
            DB.GUI.MainMenu.MainMenu.Show(()=>
            {
                camera3d.ContinueRendering();
                PopRoot();
            });
        }

        private void CheckShopAction()
        {
            var actions = ShopAction.GetActionsByCollection(ShopActionCollection.premium_shop);

            // With no premium-shop actions, no offer is shown.
            if (actions.Count > 0)
            {
                ShopAction.CreatePreviewWindow(actions.GetRandom());
            }
        }

        /// <summary>
        /// False while a change is running. It becomes true again only in the new toolkit's
        /// activation callback.
        /// </summary>
        public bool allowToolkitChange
        {
            get;private set;
        }

        /// <summary>
        /// Ignored while another change runs. The old toolkit is stacked before it deactivates; the
        /// new one becomes current and ToolkitActivation runs only after that deactivation
        /// finishes.
        /// </summary>
        public void PushToolkit(Toolkit toolkit)
        {
            if (!allowToolkitChange) return;
            allowToolkitChange = false;
            toolkitStack.Push(correntToolkit);
            correntToolkit.Deactivation(() =>
            {
                toolkit.Activation(() =>
                {
                    allowToolkitChange = true;
                });
                correntToolkit = toolkit;
                ToolkitActivation();
            });
        }

        public void PopToolkit()
        {
            // Throws on an empty stack even while a change is running; the escape action calls
            // this only when the stack is non-empty.
            if (toolkitStack.Count == 0) throw new Exception("Toolkit stack empty");
            if (!allowToolkitChange) return;

            // The current toolkit may refuse to close. Then nothing changes and changes stay
            // allowed.
            if (correntToolkit.TryDeactivate())
            {
                allowToolkitChange = false;
                correntToolkit.Deactivation(() =>
                {
                    // The closed toolkit is removed, not kept. When the pop empties the stack, the
                    // bottom menu is back and the top bar returns to the burger.
                    correntToolkit.Remove();
                    correntToolkit = toolkitStack.Pop();
                    correntToolkit.Activation(() =>
                    {
                        allowToolkitChange = true;

                    });

                    ToolkitActivation();

                    if(toolkitStack.Count == 0)
                    {
                        topBar.SwitchToBurger();
                    }
                });
            }
        }

        /// <summary>
        /// The garage's screen goes with its menus: the open one and those under it are removed
        /// too, so none stays subscribed to the game's events (the storage's chests menu to the
        /// chest slots).
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            correntToolkit.Remove();
            while (toolkitStack.Count > 0)
                toolkitStack.Pop().Remove();
        }

        /// <summary>
        /// Unwinds to the bottom toolkit. With stack [Main, A] and B current, B is removed, A is
        /// popped and removed, and Main, popped last, becomes current. An empty stack returns at
        /// once without calling onComplited. A refusal to deactivate throws. allowToolkitChange is
        /// not checked first.
        /// </summary>
        public void ClearToolkitStack(Action onComplited = null)
        {
            if (toolkitStack.Count == 0) return;

            if (!correntToolkit.TryDeactivate()) throw new Exception("Clear toolkit stack exception. Deactivation fail "+correntToolkit);

            correntToolkit.Remove();
            while (true)
            {
                var active = toolkitStack.Pop();
                if (toolkitStack.Count == 0)
                {
                    correntToolkit = active;
                    break;
                }
                active.Remove();
            }

            // Changes stay blocked until the bottom toolkit has activated; then the optional
            // callback runs.
            allowToolkitChange = false;
            ToolkitActivation();
            topBar.SwitchToBurger();
            correntToolkit.Activation(() =>
                {
                    allowToolkitChange = true;
                    if (onComplited != null) onComplited();
                });

        }

        private void ToolkitActivation()
        {
            if (correntToolkit.StopRendering())
            {
                // Only the first toolkit that stops rendering takes a screenshot; later ones reuse
                // the same overlay.
                if(cameraFreez == null)
                {
                    var screenshot = camera3d.CaptureScreenAndStopRendering();
                    cameraFreez = new TexturedRect()
                        .SetTexture(screenshot)
                        .Style("width:100%;height:100%;pixel-correction:1;z-index:-1;")
                        .Render_Correction(RMode_Correction.saturation)
                        .SetAlphaSmoothStep(-1,-1)
                        .AppendToRoot();
                }
            }
            else if (cameraFreez!=null)
            {
                cameraFreez.Remove();
                cameraFreez = null;
                camera3d.ContinueRendering();
            }
            DB.Events.Manager.Garage_ToolkitChanged(correntToolkit);
        }

        public override void Update()
        {
            base.Update();
            // Only the current toolkit is updated each frame; stacked ones get no updates.
            if (correntToolkit != null) correntToolkit.Update();
        }

        
    }
}
