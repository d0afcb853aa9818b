using DB.Physic.Car;
using DB.Race;
using DB.Race.Drag;
using LanteTra.UI;

using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Race
{
    /// <summary>
    /// The drag race's controls on the race screen for the player's car: the gear lever (a tap
    /// shifts up), the nitro button and, in expert and rolling starts, the hold-to-launch button.
    /// The start shows the launch button (expert, rollon) or, in the classic start, the gas pedal
    /// that revs the engine in neutral before green (the launch is rated by the revs at green, and
    /// the car rocks with the throttle); the race shows the lever and nitro; a false start hides
    /// everything. Above them the start lights follow the race's semaphore (three ambers, green, red
    /// for a false start), and in the race the gap to the opponent is shown (ProgressDefference).
    /// </summary>
    public class RaceProcess_Drag
    {
        readonly Drag_Base race;
        readonly Rect holder;
        readonly GearboxController_big_2 gearbox;
        readonly NitroController nitro;
        readonly LaunchControl launch;
        readonly ThrottleControl pedal;
        readonly ProgressDefference gap;
        readonly Rect semaphore;
        readonly TexturedRect[] lamps;
        static readonly SemophoreState[] lampStates = { SemophoreState.ready_1, SemophoreState.ready_2, SemophoreState.ready_3, SemophoreState.go, SemophoreState.folstart };

        public RaceProcess_Drag(Drag_Base race)
        {
            this.race = race;
            CarPhysic player = race.playerControllMember.physic;

            holder = new Rect()
                .Style("width:100%;height:100%;z-index:20;")
                .SetName("RaceProcess_Drag")
                .SetObstruct(false)
                .AppendTo(race.environment.gui.rootNode) as Rect;

            gearbox = new GearboxController_big_2(player, holder);
            nitro = new NitroController(player, holder);
            if (race.mode != DragRaceMode.classic)
                launch = new LaunchControl(player, race, holder);
            else
                pedal = new ThrottleControl(PedalChanged, holder);

            gap = new ProgressDefference(race, holder);

            semaphore = new Rect()
                .Style("width:0.3sh;height:0.07sh;center:0px;top:0.14sh;")
                .SetName("Semaphore")
                .AppendTo(holder) as Rect;
            string[] colors = { "#fb0", "#fb0", "#fb0", "#2f2", "#f22" };
            lamps = new TexturedRect[lampStates.Length];
            for (int i = 0; i < lamps.Length; i++)
            {
                lamps[i] = new TexturedRect()
                    .Style("width:0.05sh;height:0.05sh;top:0.01sh;left:" + (0.01f + i * 0.058f).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;color:" + colors[i] + ";")
                    .SetName(lampStates[i].ToString())
                    .AppendTo(semaphore) as TexturedRect;
            }
            race.onSephoreChanged += ShowSemaphore;
            ShowSemaphore(race.semophoreState);

            HideGeatbox();
            HideNitro();
            HideLaunch();
        }

        /// <summary>
        /// The lamps lit for the lights' state: the ambers one by one up to green (the ambers go
        /// out on green), the red one on a false start; none while the cars stage.
        /// </summary>
        void ShowSemaphore(SemophoreState state)
        {
            if (removed)
                return;
            for (int i = 0; i < lamps.Length; i++)
            {
                SemophoreState lamp = lampStates[i];
                bool lit = lamp == SemophoreState.go || lamp == SemophoreState.folstart
                    ? state == lamp
                    : state >= lamp && state <= SemophoreState.ready_3;
                if (lit)
                    lamps[i].Show();
                else
                    lamps[i].Hide();
            }
        }

        /// <summary>
        /// The pedal drives the player's throttle only in the classic start; from green on the race
        /// script holds the throttle itself.
        /// </summary>
        void PedalChanged(float throttle)
        {
            if (race.state == DB.Race.RaceState.classicStartProcess)
                race.playerControllMember.physic.control.throttle = throttle;
        }

        public bool removed
        {
            get;
            private set;
        }

        public void SwitchToStarting()
        {
            if (removed)
                return;
            HideGeatbox();
            HideNitro();
            ShowLaunch();
        }

        public void SwitchToRace()
        {
            if (removed)
                return;
            HideLaunch();
            ShowGearbox();
            ShowNitro();
        }

        public void SwitchToFalseStart()
        {
            if (removed)
                return;
            HideLaunch();
            HideGeatbox();
            HideNitro();
        }

        /// <summary>
        /// Back to a fresh start: full nitro, launch button released, all controls hidden.
        /// </summary>
        public void ResetControllers()
        {
            if (removed)
                return;
            nitro.Reset();
            gap.Reset();
            if (launch != null)
                launch.Reset();
            SwitchToFalseStart();
        }

        public void ShowGearbox()
        {
            gearbox.Show();
        }

        public void HideGeatbox()
        {
            gearbox.Hide();
        }

        public void ShowNitro()
        {
            nitro.Show();
        }

        public void HideNitro()
        {
            nitro.Hide();
        }

        public void ShowLaunch()
        {
            if (launch != null)
                launch.Show();
            if (pedal != null)
                pedal.Show();
        }

        public void HideLaunch()
        {
            if (launch != null)
                launch.Hide();
            if (pedal != null)
                pedal.Release().Hide();
        }

        public void Remove()
        {
            if (removed)
                return;
            removed = true;
            race.onSephoreChanged -= ShowSemaphore;
            holder.Remove();
        }
    }
}
