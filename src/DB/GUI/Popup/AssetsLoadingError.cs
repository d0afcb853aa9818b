/*
 * Shows an error popup after an asset download fails, logs the failure as a metric, and offers a
 * retry button. The button stays disabled for about four seconds while Update counts down on its
 * label. Pressing the enabled button runs repeatAction and then closes the popup. The constructor
 * locks the popup atlas and pushes an escape handler, and Remove releases both.
 */
using System;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Popup
{
    public class AssetsLoadingError : NotificatorBase
    {
        private Atlas atlas;
        private Label windowText;
        private NotificationButtonGreen showButton;

        private bool waiting;
        private float time;

        public AssetsLoadingError(string url, string reason, Action repeatAction) : base(Localization.GetString("popup.asset_download.title"), null, false)
        {
            zIndex = 550;
            windowBack.width = new ScreenHeight(0.765f);
            windowBack.height = new ScreenHeight(0.463f);
            atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

            //INFO - format msg text:
            bool dwFileNotFound = false;
            // A null or empty reason is replaced before the Contains checks, which would throw on
            // null.
            if (string.IsNullOrEmpty(reason)) reason = "?? Unknown ??";
            // A 404 or "Not Found" marks the file as missing and is logged as CRITICAL with the
            // URL only; any other reason is logged as an issue with both URL and reason.
            if (reason.Contains("404:") || reason.Contains("Not Found"))
                dwFileNotFound = true;

            //INFO - create gui:
            windowText = new Label(new ScreenHeight(0.043f), Font.TextAlign.center, Font.TextVAlign.middle)
                .SetText(Localization.GetString($"popup.asset_download.error"))
                .Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;")
                .AppendTo(_container) as Label;

            // The button starts disabled, and Update enables it once the wait ends.
            showButton = new NotificationButtonGreen(Localization.GetString("popup.asset_download.repeat"), () =>
                {
                    repeatAction.Invoke();
                    Close();
                })
                .Disable(true)
                .Style("top:0.34sh;center:0.0px;width:0.450sh;")
                .AppendTo(_container) as NotificationButtonGreen;

            //INFO - metrics:
            if (dwFileNotFound)
            {
                Metrics.LogEvent("CRITICAL", new MetricEventParam("download.not_found", url));
            }
            else
            {
                Metrics.LogEvent("issue", new MetricEventParam("download.problem", new MetricEventParam(url, reason)));
            }

            //INFO - hacks:
            LanteTra.Environment.current.PushEscapeAction(() => false);

            waiting = true;
        }

        public override void Update()
        {
            base.Update();

            if (waiting)
            {
                time += Time.deltaTime;

                // Example: at time 1.3 the label shows (int)(5 - 1.3) = 3 as "03". Once time
                // passes 4, the countdown stops and the button is enabled.
                if (time > 4f)
                {
                    waiting = false;
                    showButton.Disable(false);
                    showButton.SetLabelText(Localization.GetString($"popup.asset_download.repeat"));
                }
                else
                {
                    showButton.SetLabelText(Localization.GetFormatetString("popup.asset_download.wait", ((int)(5f - time)).ToString("00")));
                }
            }
        }

        public override void Remove()
        {
            // Undoes the constructor's escape push and atlas lock.
            LanteTra.Environment.current.PopEscapeAction();
            Atlas.UnlockTemporary("popup");
            base.Remove();
        }
    }
}    
