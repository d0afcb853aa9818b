/*
 * Lays out a bottom-centred bar with apply, revert and test-drive icons. All three report through
 * IconAction, which passes the icon type on to onAction when a handler is set.
 */
using UnityEngine;
using LanteTra.UI;
using System;
using LanteTra;

namespace DB.GUI.Garage.Settings.Nitro
{
    public class ActionBar : LanteTra.UI.Rect
    {
        Element basketMark;
        Label markLabel;

        public ActionBar()
        {
            Style("width:1.20sh;height:0.125sh;center:0px;bottom:0.06sh;");

            new ActionIcon(ActionIconType.apply)
                .SetAction(IconAction)
                .Style("center:-0.12sh;")
                .AppendTo(this);

            new ActionIcon(ActionIconType.revert)
                .SetAction(IconAction)
                .Style("center:0.12sh;")
                .AppendTo(this);

            new ActionIcon(ActionIconType.testdrive)
                .SetAction(IconAction)
                .Style("right:0.0px;")
                .AppendTo(this);
        }

        public event Action<ActionIconType> onAction;

        /// <summary>
        /// This assigns rather than adds, so it replaces any handlers subscribed earlier with +=.
        /// It returns the bar so calls can be chained.
        /// </summary>
        public ActionBar SetActionHandler(Action<ActionIconType> handler)
        {
            onAction = handler;
            return this;
        }

        void IconAction(ActionIconType icon)
        {
            if (onAction != null) onAction(icon);
        }
    }
}
