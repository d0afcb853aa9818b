/*
 * Shows a popup after an authentication failure, with a retry button and an update button that
 * opens a store page. The retry button stays locked for about nine seconds under a countdown.
 * Closing by any route, including the escape handler pushed in the constructor, runs the cancel
 * callback. The exception is a retry, where RestartTap clears the callback first. Remove pops the
 * escape handler and unlocks the popup atlas only once, guarded by the removed flag.
 */
using System;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;
using Application = LanteTra.Application;

namespace DB.GUI.Popup
{
    public class GPS_Auth_Failed : NotificatorBase
    {
        private Atlas atlas;
        private Label windowText;

        private NotificationButtonGreen repeatButton;
        private NotificationButtonBlue updateButton;

        private System.Action repeatAction;
        /// <summary>
        /// Set from the constructor's cancel callback; Close invokes it unless RestartTap has
        /// cleared it.
        /// </summary>
        private System.Action onClose;

        private bool waiting;
        private float time;

        public GPS_Auth_Failed(Action repeatAction, System.Action onClancel) : base(Localization.GetString("popup.GPS_AuthFail.title"), null, false)    
        {
            onClose = onClancel;
            zIndex = 600;

            waiting = true;

            windowBack.width = new ScreenHeight(0.850f);
            windowBack.height = new ScreenHeight(0.463f);
            this.repeatAction = repeatAction;
            atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

            //INFO - create gui:
            windowText = new Label(new ScreenHeight(0.043f), Font.TextAlign.center, Font.TextVAlign.middle)
                .SetText(Localization.GetString("popup.GPS_AuthFail.text"))
                .SetColorFilling()
                .Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;")
                .AppendTo(_container) as Label;

            repeatButton = new NotificationButtonGreen(Localization.GetString("popup.GPS_AuthFail.repeat"), RestartTap)
                .Disable(true)
                .Style("bottom:0.015sh;right:0.015sh;width:0.400sh;")
                .AppendTo(_container) as NotificationButtonGreen;

            updateButton = new NotificationButtonBlue(Localization.GetString("popup.GPS_AuthFail.update"), UpdateTap)
                .Style("bottom:0.015sh;left:0.015sh;width:0.400sh;")
                .AppendTo(_container) as NotificationButtonBlue;

            //INFO - hacks:
            LanteTra.Environment.current.PushEscapeAction(() =>
            {
                // The escape handler closes the popup, which also fires onClose, and returns
                // false.
                Close();
                return false;
            });
        }

        private void RestartTap()
        {
            repeatAction();
            // Clearing onClose before Close keeps a retry from also reporting a cancel.
            onClose = null;
            Close();
        }

        /// <summary>
        /// Only opens the URL; the popup stays open.
        /// </summary>
        private void UpdateTap()
        { 
            Application.OpenURL("market://details?id=com.google.android.play.games");
        }

        public override void Update()
        {
            base.Update();

            if (waiting)
            {
                time += Time.deltaTime;

                // Example: at time 2.5 the label shows (int)(10 - 2.5) = 7 as "07". After time
                // passes 9, the button unlocks and shows the plain repeat text.
                if (time > 9f)
                {
                    waiting = false;
                    repeatButton.Disable(false);
                    repeatButton.SetLabelText(Localization.GetString($"popup.GPS_AuthFail.repeat"));
                }
                else
                {
                    repeatButton.SetLabelText(Localization.GetFormatetString("popup.GPS_AuthFail.wait", ((int)(10f - time)).ToString("00")));
                }
            }
        }

        public override void Close()
        {
            base.Close();

            //INFO -- обработка закрытия попапа:
            if (onClose != null) onClose();
        }

        public override void Remove()
        {
            // Makes a second Remove a no-op, so the escape stack is popped and the atlas unlocked
            // only once.
            if (removed) return;

            LanteTra.Environment.current.PopEscapeAction();
            Atlas.UnlockTemporary("popup");
            base.Remove();
        }
    }
}
