/*
 * Builds the tyre pressure settings tab. A balance slider edits activeSettings.pressure.pressure
 * in -1..1, and two rings show signed whole-number changes to the speed and grip scores. While the
 * tab is open, the garage camera controller is swapped for a wheel preview, and Remove restores
 * the earlier one, so LockCamera and UnlockCamera must run in pairs. Slider moves redraw the
 * rings, store the value and send it to the selected car. The action bar applies, reverts or
 * starts a test drive.
 */
using System;
using LanteTra;
using LanteTra.UI;
using DB.Cars;
using UnityEngine;
using DB.Environments;
using DB.GUI.Cameras;

namespace DB.GUI.Garage.Settings.Pressure
{
    public class PressureTB : SettingsTB
    {
        WheelsPrewiew wheelPreviewCC;
        CameraController oldController;
        CarScores carScare;

        BallanceSlider slider;
        RoundProgress speedProgress, gripProgress;

        public PressureTB()
        {
            Init();
            CreateShadeContent();
            CreateTitleLabel(Localization.GetString("settings.gui.pressureTitle"));
            CreateSlider();
            CreateProgress();
            CreateActionBar();

            UpdateRings(activeSettings.pressure.pressure);

            LockCamera();
        }

        void LockCamera()
        {
            // Keeps the current controller so that UnlockCamera can put it back when the tab is
            // removed.
            oldController = DB.Environments.Garage.current.cameraController;
            wheelPreviewCC = new WheelsPrewiew(Car.selected, 2);
            DB.Environments.Garage.current.cameraController = wheelPreviewCC;
        }

        void UnlockCamera()
        {
            DB.Environments.Garage.current.cameraController = oldController;
        }

        public override bool StopRendering()
        {
            return false;
        }

        void Init()
        {
            carScare = Car.selected.GetCarScores(0);
        }

        void UpdateRings(float config)
        {
            // Turns -1..1 into 0..1 for speed, and grip gets the complement, so more pressure
            // raises speed and lowers grip.
            float ring = config * 0.5f + 0.5f;

            speedProgress.SetProgress(ring);
            gripProgress.SetProgress(1f - ring);
        }

        void ConfigChanged(float config)
        {
            UpdateRings(config);

            activeSettings.pressure.pressure = config;

            Car.selected.Settings_ChangeTirePressure(activeSettings.pressure);
        }

        void ConfigUpdated()
        {
            float config = activeSettings.pressure.pressure;

            speedProgress.SetProgress(config);

            UpdateRings(config);
        }

        void CreateSlider()
        {
            slider = new BallanceSlider().AppendTo(container) as BallanceSlider;
            slider.SetValue(activeSettings.pressure.pressure);
            slider.onChanged += ConfigChanged;
        }

        void UpdateSettings()
        {
            TirePressureSettings set = activeSettings.pressure;

            slider.SetValue(set.pressure);
            UpdateRings(set.pressure);
        }

        void CreateProgress()
        {
            gripProgress = new RoundProgress(ProgressColor.blue, Localization.GetString("autosalon.spec.grip"))
                .Style("center:-0.1868sh;top:0.1605sh;")
                .AppendTo(container) as RoundProgress;

            speedProgress = new RoundProgress(ProgressColor.green, Localization.GetString("autosalon.spec.speed"))
                .Style("center:0.1868sh;top:0.1605sh;")
                .AppendTo(container) as RoundProgress;

            // The largest grip change is 10% of the grip score, rounded. For example, a grip of 73
            // gives 7.3 + 0.5, which truncates to 7.
            int gripBonus = (int)(carScare.grip * 0.1f + 0.5f);
            gripProgress.labelProcessing += (label, progress) =>
            {
                int t;
                // Progress of exactly 0.5 falls to the else branch and shows "0". A nonzero value
                // is truncated, so 0.8 gives 0.6 × 7 = 4.2, shown as "+4", and a signed label is
                // moved slightly left.
                if (progress > 0.5)
                {
                    t = (int)((progress - 0.5f) * 2f * gripBonus);
                    if (t != 0) label.SetText("+" + t).left = new ScreenHeight(-0.006f);
                    else label.SetText("0").left = new ScreenHeight(0f);
                }
                else
                {
                    t = (int)((0.5f - progress) * 2f * gripBonus);
                    if (t != 0) label.SetText("-" + t).left = new ScreenHeight(-0.006f);
                    else label.SetText("0").left = new ScreenHeight(0f);
                }
            };

            int speed = carScare.speed;
            // sm is 0 at a speed of 250 or below and 1 at 450 or above. The largest speed change
            // lerps from 3% to 10% of the speed score. For example, a speed of 350 gives 0.065 ×
            // 350 + 0.5, which truncates to 23.
            float sm = (speed - 250f) / 200f;
            if (sm < 0) sm = 0;
            if (sm > 1) sm = 1;
            int speedBonus = (int)(speed * Mathf.Lerp(0.03f, 0.1f, sm) + 0.5f);
            // Shows the same sign, truncation and zero handling as the grip label, scaled by
            // speedBonus.
            speedProgress.labelProcessing += (label, progress) =>
            {
                if (progress > 0.5)
                {
                    int t = (int)((progress - 0.5f) * 2f * speedBonus);
                    if (t != 0) label.SetText("+" + t).left = new ScreenHeight(-0.006f);
                    else label.SetText("0").left = new ScreenHeight(0f);
                }
                else
                {
                    int t = (int)((0.5f - progress) * 2f * speedBonus);
                    if (t != 0) label.SetText("-" + t).left = new ScreenHeight(-0.006f);
                    else label.SetText("0").left = new ScreenHeight(0f);
                }
            };
        }

        void CreateActionBar()
        {
            new ActionBar()
                .SetActionHandler(ActionsHandler)
                .AppendTo(container);
        }

        void ActionsHandler(ActionIconType icon)
        {
            switch (icon)
            {
                case ActionIconType.apply:
                    Car.selected.Settings_Applay();
                    LanteTra.Environment.current.Escape(true);
                    break;
                case ActionIconType.revert:
                    Car.selected.Settings_Revert();
                    UpdateSettings();
                    break;
                case ActionIconType.testdrive:
                    StartTestDrive();
                    break;
            }
        }

        public override void Remove()
        {
            base.Remove();
            // The camera is restored after the base removal, so the garage returns to the
            // controller saved in LockCamera.
            UnlockCamera();
        }
    }
}
