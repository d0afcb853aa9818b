using DB.Physic.Car;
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
    /// everything.
    /// </summary>
    public class RaceProcess_Drag
    {
        readonly Drag_Base race;
        readonly Rect holder;
        readonly GearboxController_big_2 gearbox;
        readonly NitroController nitro;
        readonly LaunchControl launch;
        readonly ThrottleControl pedal;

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

            HideGeatbox();
            HideNitro();
            HideLaunch();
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
            holder.Remove();
        }
    }
}
