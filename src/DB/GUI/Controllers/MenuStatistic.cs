/*
 * Builds a garage statistics page from the race and chest statistics read once in the constructor.
 * The text is fixed at creation, so later races do not change what the page shows. Each line is a
 * localized label followed by its value, and the first line is a larger title. As on the
 * achievements page, the container starts hidden, and Activation and Deactivation finish at once
 * by calling the callback after the base step.
 */
using System;
using DB.GUI.Garage;
using DB.Progress;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Controllers
{
    /// <summary>
    /// The character's race statistics page of the garage: wins, losses, best quarter-mile time,
    /// distance driven, random races and chests opened, one line each. Back (the garage's escape)
    /// closes it.
    /// </summary>
    public class MenuStatistic : Toolkit
    {
        readonly LanteTra.Environment environment;

        public MenuStatistic(LanteTra.Environment environment) : base()
        {
            this.environment = environment;
            container.Hide();

            var races = Statistics.race;
            string[] lines =
            {
                Localization.GetString("menu.char.stat.title"),
                Localization.GetString("menu.char.stat.win") + ": " + races.common_win,
                Localization.GetString("menu.char.stat.lose") + ": " + races.common_lose,
                Localization.GetString("menu.char.stat.best") + ": " + races.common_best.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture),
                Localization.GetString("menu.char.stat.distance") + ": " + races.common_distance,
                Localization.GetString("menu.char.stat.random") + ": " + races.race_random,
                Localization.GetString("menu.char.stat.chests") + ": " + Statistics.chest.opened,
            };
            for (int i = 0; i < lines.Length; i++)
            {
                new Label(new ScreenHeight(i == 0 ? 0.07f : 0.05f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top)
                    .SetText(lines[i])
                    .Style("width:100%;height:0.07sh;top:" + (0.15f + i * 0.08f).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;")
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
