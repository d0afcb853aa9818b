/*
 * Builds the nitrous settings tab. A balance slider edits activeSettings.nitro.expenditure in
 * -1..1, and two rings show nitro power against nitro duration. Slider moves redraw the rings,
 * store the value and send the nitro settings to the selected car. The action bar applies and
 * leaves, reverts and reloads the controls, or starts a test drive. Init has to run before
 * CreateProgress, which reads the car's nitro time and torque, and the rings must exist before
 * UpdateRings is called.
 */
using System;
using LanteTra;
using LanteTra.UI;
using DB.Cars;
using UnityEngine;
using DB.Environments;
using DB.GUI.Cameras;

namespace DB.GUI.Garage.Settings.Nitro
{
    public class NitroTB : SettingsTB
    {
        WheelsPrewiew wheelPreviewCC;
        CameraController oldController;
        CarScores carScare;
        DriveNitrous nitroInfo;

        BallanceSlider slider;
        RoundProgress powerProgress, timeProgress;

        public NitroTB()
        {
            Init();
            CreateShadeContent();
            CreateTitleLabel(Localization.GetString("settings.gui.nirtoTitle"));
            CreateSlider();
            CreateProgress();
            CreateActionBar();

            UpdateRings(activeSettings.nitro.expenditure);
        }

        void Init()
        {
            carScare = Car.selected.GetCarScores(0);
            nitroInfo = Car.selected.driveNitrous;
        }

        void UpdateRings(float config)
        {
            // Maps -1..1 to 0..1, so -1 gives 0, 0 gives 0.5 and 1 gives 1. Power takes that value
            // and time takes its complement, so raising one ring lowers the other.
            float ring = config * 0.5f + 0.5f;

            powerProgress.SetProgress(ring);
            timeProgress.SetProgress(1f - ring);
        }

        void ConfigChanged(float config)
        {
            UpdateRings(config);

            activeSettings.nitro.expenditure = config;

            Car.selected.Settings_ChangeNitroSettings(activeSettings.nitro);
        }

        void ConfigUpdated()
        {
            float config = activeSettings.nitro.expenditure;

            powerProgress.SetProgress(config);

            UpdateRings(config);
        }

        void CreateSlider()
        {
            slider = new BallanceSlider().AppendTo(container) as BallanceSlider;
            slider.SetValue(activeSettings.nitro.expenditure);
            slider.onChanged += ConfigChanged;
        }

        void UpdateSettings()
        {
            NitroSettings set = activeSettings.nitro;

            slider.SetValue(set.expenditure);
            UpdateRings(set.expenditure);
        }

        void CreateProgress()
        {
            timeProgress = new RoundProgress(ProgressColor.blue, Localization.GetString("settings.gui.nirtoTime"))
                .Style("center:-0.1868sh;top:0.1605sh;")
                .AppendTo(container) as RoundProgress;

            powerProgress = new RoundProgress(ProgressColor.green, Localization.GetString("car.spec.power"))
                .Style("center:0.1868sh;top:0.1605sh;")
                .AppendTo(container) as RoundProgress;

            // The base time and torque are read once here. The labels scale these fixed values and
            // do not re-read the car.
            float baseTime = nitroInfo.time;
            timeProgress.labelProcessing += (label, progress) =>
            {
                // Turns ring progress back into -1..1. Above zero the multiplier goes up to 2, and
                // below zero it goes down to 0.5. For example, progress 0.25 becomes -0.5, giving
                // 0.75, so a 4 s base shows 3 s.
                progress = progress * 2f - 1f;
                float timeMul = progress > 0 ? 1f + progress : 1f + progress * 0.5f;
                label.SetText(Localization.GetFormatetString("settings.gui.nirtoTimeString", baseTime * timeMul));
            };

            float basePower = nitroInfo.torque;
            // Uses the same asymmetric curve for torque, shown to one decimal place.
            powerProgress.labelProcessing += (label, progress) =>
            {
                progress = progress * 2f - 1f;
                float timeMul = progress > 0 ? 1f + progress : 1f + progress * 0.5f;
                label.SetText((basePower * timeMul).ToString("0.0"));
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
                    // Commits the pending settings on the car and leaves the current environment.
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
        }
    }
}
