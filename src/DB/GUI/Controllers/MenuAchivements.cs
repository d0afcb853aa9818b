/*
 * Builds an achievements page as a garage toolkit: a title, then one centred line per value of the
 * achievement enum made from localized name and description keys. The container starts hidden.
 * Activation and Deactivation run the base step and then call the completion callback at once, in
 * the same call, so there is nothing to wait for.
 */
using System;
using DB.GUI.Garage;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Controllers
{
    /// <summary>
    /// The character's achievements page of the garage: every achievement of the game by its
    /// localized name and description. Back (the garage's escape) closes it.
    /// </summary>
    public class MenuAchivements : Toolkit
    {
        readonly LanteTra.Environment environment;

        public MenuAchivements(LanteTra.Environment environment) : base()
        {
            this.environment = environment;
            container.Hide();

            new Label(new ScreenHeight(0.07f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                .SetText(Localization.GetString("menu.char.achivements.title"))
                .Style("width:100%;height:0.07sh;top:0.12sh;")
                .AppendTo(container);

            // Value i goes to top 0.22 + 0.07 · i, so the tenth one (i = 9) sits at 0.85 screen
            // heights.
            Array ids = Enum.GetValues(typeof(DB.Progress.Achivements.AchivementId));
            for (int i = 0; i < ids.Length; i++)
            {
                // Keys use the numeric value rather than the enum name, e.g. achivement.name.3 for
                // a value of 3.
                int id = (int)ids.GetValue(i);
                new Label(new ScreenHeight(0.045f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                    .SetText(Localization.GetString("achivement.name." + id) + " - " + Localization.GetString("achivement.desc." + id))
                    .Style("width:100%;height:0.05sh;top:" + (0.22f + i * 0.07f).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;")
                    .AppendTo(container);
            }
        }

        public override bool StopRendering()
        {
            return false;
        }

        public override void Activation(Action onComplited)
        {
            base.Activation(onComplited);
            // The callback runs right after the base step, within this same call.
            if (onComplited != null)
                onComplited();
        }

        public override void Deactivation(Action onComplited)
        {
            base.Deactivation(onComplited);
            if (onComplited != null)
                onComplited();
        }
    }
}
