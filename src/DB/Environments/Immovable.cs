using LanteTra;

namespace DB.Environments
{
    /// <summary>
    /// The immovables screen (gas station, car wash, auto service, tire shop, part shop): the
    /// ImmovableGUI with a slot per immovable; selecting one opens its menu. Back returns to the
    /// garage.
    /// </summary>
    public class Immovable : LanteTra.Environment
    {
        /// <summary>
        /// The immovables screen being shown, null when there is none.
        /// </summary>
        public static Immovable current;

        readonly DB.GUI.Controllers.ImmovableGUI immovableGUI;

        public Immovable()
        {
            current = this;
            gui = immovableGUI = new DB.GUI.Controllers.ImmovableGUI(this);
            PushEscapeAction(() =>
            {
                LanteTra.Environment.PopEnvironment();
                return true;
            });
        }

        public DB.Immovables.Immovable selected
        {
            get;
            private set;
        }

        public void SelectImmovable(DB.Immovables.Immovable immovable)
        {
            selected = immovable;
            immovableGUI.SetImmovable(immovable);
        }

        public override void Activation()
        {
            current = this;
            base.Activation();
        }

        public override void Remove()
        {
            base.Remove();
            if (current == this)
                current = null;
        }
    }
}
