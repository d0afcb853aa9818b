/*
 * Builds the stat bar at the top of the tuning screen: five ParamSlots filled from the selected
 * car's current scores, plus a title label. The constructor subscribes SetUpgrade to
 * MenuTuningTree.current.onElementSelect. Selecting an upgrade therefore renames the title and
 * previews the scores for that upgrade id, or clears the preview if the car already has the
 * upgrade. UpdateScores reloads the baselines after an install and drops any preview.
 */
using UnityEngine;

using LanteTra;
using LanteTra.UI;

using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Tuning
{
	using DB.Cars;
	using Progress;

	public class TopMenu : TexturedRect
	{
		CarScores currentCarScores;
		ParamSlot[] slots;
		Label titleLabel;
		public TopMenu(MenuTuningTree parent) : base()
		{
			Style("width:100%;height:0.2101sh;color:#000d;z-index:15;");
			AppendTo(parent.container);
			
			var layout = new Rect();
			
			layout.Style("width:1.25sh;height:0.0960sh;center:0px;top:0.10sh;").AppendTo(this);
            	Atlas atlas = MenuTuningTree.textureAtlas;

			// The slot order is fixed as power, acceleration, speed, grip and gearbox.
			// UpdateScores and PreviewUpdateScore index the same positions.
			slots = new ParamSlot[5];

			for(int i = 0; i < slots.Length; i++)
			{
				ParamSlot slot= new ParamSlot();
				// Slots sit 0.25sh apart. For example, slot 4 starts at 1.0sh and ends at
				// 1.2342sh, inside the 1.25sh layout.
				slot.AppendTo(layout).left = new Unit(i * 0.25f, SUnit.screenHeight);
				
				slots[i] = slot;
			}

			currentCarScores = Car.selected.GetCarScores();

			
			slots[0].SetIcon("params.power").SetCurrentValue(currentCarScores.power).SetParamName(Localization.GetString("car.spec.power"));
			slots[1].SetIcon("params.acceleration").SetCurrentValue(currentCarScores.acceleration).SetParamName(Localization.GetString("car.spec.accel"));
			slots[2].SetIcon("params.velocity").SetCurrentValue(currentCarScores.speed).SetParamName(Localization.GetString("car.spec.speed"));
			slots[3].SetIcon("params.grip").SetCurrentValue(currentCarScores.grip).SetParamName(Localization.GetString("car.spec.grip"));
			// Inverted, so a lower gearbox time is coloured as a gain.
			slots[4].SetIcon("params.gbx").SetCurrentValue(currentCarScores.transmissionTime).SetParamName(Localization.GetString("car.spec.gbx")).SetInvertPositive();


			titleLabel = new Label(new Unit(0.055f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top).SetText(string.Empty)
                        .Style("top:0.01sh;center:0px;width:0.7sh;").AppendTo(this) as Label;

			MenuTuningTree.current.onElementSelect +=SetUpgrade;
        }

        public void UpdateScores()
        {
            currentCarScores = Car.selected.GetCarScores();
            slots[0].SetCurrentValue(currentCarScores.power);
            slots[1].SetCurrentValue(currentCarScores.acceleration);
            slots[2].SetCurrentValue(currentCarScores.speed);
            slots[3].SetCurrentValue(currentCarScores.grip);
            slots[4].SetCurrentValue(currentCarScores.transmissionTime);

            slots[0].ResetPreview();
            slots[1].ResetPreview();
            slots[2].ResetPreview();
            slots[3].ResetPreview();
            slots[4].ResetPreview();
        }

        public void SetUpgrade(UpgradeDesc upgrade)
        {
            titleLabel.SetText(Localization.GetString("upgrade.name."+upgrade.name).ToUpper());
			
			if(Car.selected.GetUpgradeState(upgrade.id))
			{
				// -1 is the value PreviewUpdateScore treats as "clear the preview".
				PreviewUpdateScore(-1);
			}
			else
			{
				PreviewUpdateScore(upgrade.id);
			}
        }

        public void PreviewUpdateScore(int upgradeID)
        {
          
            if(upgradeID == -1)
            {
                slots[0].ResetPreview();
                slots[1].ResetPreview();
                slots[2].ResetPreview();
                slots[3].ResetPreview();
                slots[4].ResetPreview();
                return;
            }

            // Each slot compares its field of these scores against its stored baseline.
            CarScores prevScores = Car.selected.GetCarScores(upgradeID);


            slots[0].SetPreviewValue(prevScores.power);
            slots[1].SetPreviewValue(prevScores.acceleration);
            slots[2].SetPreviewValue(prevScores.speed);
            slots[3].SetPreviewValue(prevScores.grip);
            slots[4].SetPreviewValue(prevScores.transmissionTime);

        }       
	}
}
