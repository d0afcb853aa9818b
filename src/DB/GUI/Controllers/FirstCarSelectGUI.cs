/*
 * Runs the first-car choice screen, where the player swipes or pages between four cars and
 * confirms one. The constructor builds the page switcher, name label and button hidden, and reuses
 * the current Preloader if there is one. Prepare must run before ShowDialog: it creates the intro
 * dialog, and the end dialog is created only when the intro dialog's callback fires.
 * ChooseCurrentCar later starts the end dialog. When the end dialog's callback runs, it removes
 * the preloader and tells the environment its resources are loaded, and GoToGarage hands the
 * chosen car to the environment.
 */
using System;
using LanteTra.UI;
using DB.UnlockedCarsSystem;
using UnityEngine;
using Color = UnityEngine.Color;

using DB.Environments;
using Object = System.Object;
using Event = LanteTra.UI.Event;
using Font = LanteTra.UI.Font;
using Timer = LanteTra.Timer;
using Localization = LanteTra.Localization;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Controllers
{
    public class ChooseCarButton : ButtonShared
    {
        /// <summary>
        /// Uses the big round sprite and sets the label size to 4.5% of screen height.
        /// </summary>
        public ChooseCarButton(string title, Action tapAction) : 
            base(title, tapAction, TextureSprite.roundBig)
        {
            label.SetFontSize(new Unit(0.045f, SUnit.screenHeight))
                .Style("top:0.016sh;");
        }
    }

    public class FirstCarSelectGUI : LanteTra.UI.GUI
    {
        FirstCarSelect selectEnv;

        /// <summary>
        /// Index of the focused car, kept within 0 to 3 by FocusToCar to match the four names and
        /// the four pages.
        /// </summary>
        int currentCarIndex;

        PageSwitcher pageSwitcher;
        Label carNameLabel;

        string[] names;

        Preloader preloader;

        ChooseCarButton button;

        DialogWindow dialog_Intro;
        DialogWindow dialog_End;

        public FirstCarSelectGUI(FirstCarSelect environment) : base(environment)
        {
            selectEnv = environment;

            pageSwitcher = new PageSwitcher(4, PageSwitched)
                .Style("center:-0.25sh;bottom:0.075sh;")
                .AppendToRoot()
                .Hide() as PageSwitcher;

            // Indexed by currentCarIndex, one entry per page of the switcher.
            names = new []{"Cobalt", "240 SX", "M3 E30", "Celica"};

            rootNode.OnFingerDown(FingerDown);

            carNameLabel = new Label(new Unit(0.09f, SUnit.screenHeight), Font.TextAlign.left, 
                    Font.TextVAlign.top)
                .SetText(names[0])
                .SDF_Effect_Stroke(Color.black, 0.5f, 0.5f)
                .Style("top:0.1sh;left:0.05sh;width:0.8sh;")
                .AppendToRoot()
                .Hide() as Label;

            button = new ChooseCarButton(Localization.GetString("training.firstCar.choose"), ChooseCurrentCar)
                .Style("width:0.5sh;bottom:0.05sh;right:0.05sh;")
                .AppendToRoot()
                .Hide() as ChooseCarButton;

            // An existing preloader is moved under this root instead of creating a new one, so the
            // same loading screen carries over.
            if (Preloader.current == null)
            {
                preloader = new Preloader(PreloaderType.game);
            }
            else
            {
                preloader = Preloader.current;
                preloader.AppendTo(rootNode);
            }

            preloader.SetStatusText(Localization.GetString("preloader.loading"));
        }

        public void Prepare()
        {    
            dialog_Intro = new DialogWindow("training/chooseCar.init", () =>
            {
                dialog_End = new DialogWindow("training/chooseCar.end", () =>
                {
                    preloader.Remove();
                    
                    selectEnv.ResourcesLoaded();
                }); 
            }); 
        }

        public void ShowDialog()
        {
            // Starting the intro is deferred by a Timer delay of 1; ShowChooseInterface runs when
            // the dialog reports back.
            new Timer(1, () =>
            {
                dialog_Intro.BindEvents(ShowChooseInterface).Start();
            }, "FirstCarSelectGUI.Prepare");
        }

        void ShowChooseInterface(int code)
        {
            // Setting inited enables swipe handling in FingerDown.
            inited = true;

            // The button stays hidden until FocusToCar shows it.
            button.Hide();
            pageSwitcher.Show();
            carNameLabel.Show();

            selectEnv.ShowHelp();
        }

        void ChooseCurrentCar()
        {
            button.Hide();
            pageSwitcher.Hide();
            carNameLabel.Hide();

            // dialog_End exists only once the intro dialog's callback has run.
            new Timer(1, () =>
            {
                dialog_End.BindEvents(GoToGarage).Start();
            }, "FirstCarSelectGUI.ChooseCurrentCar"); 
        }

        void GoToGarage(int code)
        {
            selectEnv.SelectCar();
        }

        bool inited;
        /// <summary>
        /// Each finger-down attaches a handler to that touch's updates. The horizontal drag is
        /// divided by screen height, and past 0.08 either way it moves one car. For example, on a
        /// 1080 px high screen, a 100 px drag to the right gives 0.093, so the previous car is
        /// focused. touchHendled limits each touch to one switch.
        /// </summary>
        void FingerDown(Element pSender, Event pEvent)
        {
            var touch = pEvent.touchState;
            bool touchHendled = false;

            if(!inited)
                return;

            touch.onUpdate += t =>
            {
                if(touchHendled)
                    return;

                var diff = t.position - t.startPosition;
                diff.x /= LanteTra.UI.GUI.screenHeight;
                if (diff.x > 0.08f)
                {
                    touchHendled = true;
                    FocusToCar(currentCarIndex - 1);
                    // If SwitchPage reports back through PageSwitched, FocusToCar sees the same
                    // index and returns early.
                    pageSwitcher.SwitchPage(currentCarIndex);
                }else if (diff.x < -0.08f)
                {
                    touchHendled = true;
                    FocusToCar(currentCarIndex + 1);
                    pageSwitcher.SwitchPage(currentCarIndex);
                }
            };
        }

        void PageSwitched(int pageSwitched)
        {
            Debug.Log("switched! ");
            FocusToCar(pageSwitched);
        }

        void FocusToCar(int carIndex)
        {
            if (carIndex < 0)
                carIndex = 0;

            if (carIndex > 3)
                carIndex = 3;

            // Shown even when the index is unchanged, so paging to the current car still reveals
            // the button.
            button.Show();

            if(currentCarIndex == carIndex) 
                return;

            selectEnv.FocusToCar(currentCarIndex = carIndex);

            // Fades the label to transparent over 0.2, swaps the text at that point, then fades it
            // back in over 0.2.
            carNameLabel.Animate(0.2f, () => carNameLabel.SetText(names[currentCarIndex]), new Animations.Color(1,1,1,0))
                .Animate(0.2f, new Animations.Color(1, 1, 1, 1));
        }

        public override void Remove()
        {
            base.Remove();
        }
    }
}
