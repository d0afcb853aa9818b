/*
 * Stacks one ratio slider per gear plus one for the final drive, spaced evenly down the bar, and
 * ties them to a shared GearboxSettings object. Each slider change writes its value into that
 * object, either by gear index or into final, and then passes the whole object to onChanged.
 * UpdateSettings swaps in a new settings object and pushes its values back into every slider.
 */
using LanteTra;
using LanteTra.UI;
using System;
using DB.Cars;

namespace DB.GUI.Garage.Settings.Gearbox
{
    public class SlidersBar : LanteTra.UI.Rect
    {
        GearboxSettingsRanges settingsRanges;
        GearboxSettings settings;
        GBXRatioSlider[] configSliders;
        GBXRatioSlider final;

        /// <summary>
        /// The slider handlers call this without a null check, so it has to be assigned before any
        /// slider is dragged.
        /// </summary>
        public Action<GearboxSettings> onChanged;

        public SlidersBar(GearboxSettingsRanges settingsRanges, GearboxSettings settings)
        {
            Style("width:0.4960sh;height:0.6513sh;");

            this.settingsRanges = settingsRanges;

            CreateSliders();

            UpdateSettings(settings);
        }

        public void UpdateSettings(GearboxSettings settings)
        {
            this.settings = settings;
            for (int i = 0; i < settingsRanges.gearsCount; i++)
                configSliders[i].SetValue(this.settings[i]);
            final.SetValue(this.settings.final);
        }

        void CreateSliders()
        {
            float sh = LanteTra.UI.GUI.screenHeight;
            // Sets the row spacing in whole pixels, rounded to the nearest value. For example, a
            // 1080 px screen gives 100.872 + 0.5, which truncates to 101.
            int spaceSize = (int)(sh * 0.0934f + 0.5f);

            configSliders = new GBXRatioSlider[settingsRanges.gearsCount];
            for (int i = 0; i < settingsRanges.gearsCount; i++)
            {
                GBXRatioSlider slider = new GBXRatioSlider(Localization.GetString("settings.gui.gear_" + (i + 1)), settingsRanges[i]);                
                slider.top = new Unit(i * spaceSize);                
                slider.AppendTo(this);
                // The loop variable is copied so that each handler keeps its own gear index
                // instead of the value the loop ends on.
                int ii = i;
                slider.onChanged += (value) =>
                {
                    // This writes into whatever object the settings field holds at the time. After
                    // UpdateSettings replaces it, later drags change the new object.
                    settings[ii] = value;
                    onChanged(settings);
                };
                configSliders[i] = slider;
            }

            final = new GBXRatioSlider(Localization.GetString("settings.gui.final"), settingsRanges.final);
            final.top = new Unit(settingsRanges.gearsCount * spaceSize);
            final.AppendTo(this);
            final.onChanged += (value) =>
            {
                settings.final = value;
                onChanged(settings);
            };
        }
    }
}
