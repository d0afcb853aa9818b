using DB.GUI;
using LanteTra;
using LanteTra.UI;

namespace DB.Cars
{
    /// <summary>
    /// Warning shown when the player leaves the paint or wheel tool with a preview not applied.
    /// part names what is unsaved: in the paint tool 0 body, 1 wheels, 2 second wheels; in the
    /// wheel tool 0 and 1 are the two axles. "Leave" drops every preview of the selected car and
    /// leaves the tool; "Stay" closes the warning.
    /// </summary>
    public class AttentionNotification : NotificatorBase
    {
        readonly DB.GUI.Garage.Toolkit tool;
        bool escapeHandleRemoved;

        public AttentionNotification(int part, DB.GUI.Garage.Toolkit tool = null)
            : base(Localization.GetString("garage.notification.unsaved.title"), string.Empty, true)
        {
            this.tool = tool;

            new NotificationButtonBlue(Localization.GetString("garage.notification.unsaved.go_away"), GoAway)
                .Style("left:0.02sh;" +
                       "bottom:0.0197sh;")
                .AppendTo(_container);

            new NotificationButtonBlue(Localization.GetString("garage.notification.unsaved.stay"), Stay)
                .Style("right:0.02sh;" +
                       "bottom:0.0197sh;")
                .AppendTo(_container);

            SetLabelText(Localization.GetString(GetMessageKey(part)));

            LanteTra.Environment.current.PushEscapeAction(() => { Stay(); return false; });
        }

        /// <summary>
        /// A paint preview on the selected car means the paint tool asks; otherwise the wheels.
        /// </summary>
        static string GetMessageKey(int part)
        {
            var car = Car.selected;
            bool paint = car != null && (car.paint_Body_Temporary != null || car.paint_Wheel_Temporary != null || car.paint_Wheel2_Temporary != null);
            if (paint)
            {
                switch (part)
                {
                    case 1: return "painting.notification.unsaved.wheels";
                    case 2: return "painting.notification.unsaved.wheels2";
                    default: return "painting.notification.unsaved.body";
                }
            }
            return part == 1 ? "wheels.notification.unsaved.back" : "wheels.notification.unsaved.front";
        }

        void Stay()
        {
            Close();
        }

        /// <summary>
        /// Close and Remove may both run; the flag pops the escape handler only once.
        /// </summary>
        public override void Close()
        {
            if (!escapeHandleRemoved)
            {
                LanteTra.Environment.current.PopEscapeAction();
                escapeHandleRemoved = true;
            }
            base.Close();
        }

        void GoAway()
        {
            Close();

            // Every preview is dropped first, so the tool's own unsaved check passes on the way out.
            var car = Car.selected;
            if (car != null)
            {
                car.RolebackPaintBody();
                car.RolebackPaintWheel();
                car.RolebackPaintWheel2();
                if (car.wheel_model_tmp != -1)
                    car.RolebackWheel();
                if (car.wheel2_model_tmp != -1)
                    car.RolebackWheel2();
            }
            LanteTra.Environment.current.Escape(true);
        }
    }
}
