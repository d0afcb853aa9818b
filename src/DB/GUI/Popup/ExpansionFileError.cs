/*
 * Shows a popup when the expansion file is reported corrupted. On button press it makes sure the
 * external storage read permission is held before handing control back through onOBBReady.
 * GrandAccess goes straight on if the permission is already held, or requests it. A grant leads to
 * DownloadOBB, while either denial callback only logs a metric and leaves the popup open. Every
 * path through DownloadOBB closes the popup and then invokes onOBBReady.
 */
using System;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Popup
{
    public class ExpansionFileError : NotificatorBase
    {
        private Label windowText;
        /// <summary>
        /// Called after the popup closes on any DownloadOBB path; it is not called when the
        /// permission is denied.
        /// </summary>
        private readonly Action onOBBReady;

        public ExpansionFileError(Action onOBBReady) : base (Localization.GetString("popup.obb_error.title"), null, false)
        {
            this.onOBBReady = onOBBReady;
            zIndex = 550;
            windowBack.width = new ScreenHeight(0.850f);
            windowBack.height = new ScreenHeight(0.5f);

            //INFO - create gui:
            windowText = new Label(new ScreenHeight(0.043f), Font.TextAlign.center, Font.TextVAlign.middle)
                .SetText(Localization.GetString("popup.obb_error.text"))
                .Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;")
                .AppendTo(_container) as Label;

            new NotificationButtonGreen(Localization.GetString("popup.obb_error.button"), () =>
                {
                    GrandAccess();
                })
                .Style("bottom:0.05sh;center:0.0px;width:0.550sh;")
                .AppendTo(_container);

            //INFO - metrics:
            Metrics.LogEvent("issue", new MetricEventParam("OBB", "corrupted"));
        }

        private void GrandAccess()
        {
            Metrics.LogEvent("issue", new MetricEventParam("OBB", "getAccess"));

            if (UniAndroidPermission.IsPermitted(AndroidPermission.READ_EXTERNAL_STORAGE))
            {
                Metrics.LogEvent("issue", new MetricEventParam("OBB", "already_permitted"));
                DownloadOBB();
            }
            else
            {
                // Of the three callbacks, only the first continues to DownloadOBB; the other two
                // only log.
                UniAndroidPermission.RequestPermission(AndroidPermission.READ_EXTERNAL_STORAGE,
                    () =>
                    {
                        Metrics.LogEvent("issue", new MetricEventParam("OBB", "grantPermission"));
                        DownloadOBB();
                    },
                    () =>
                    {
                        Metrics.LogEvent("issue", new MetricEventParam("OBB", "denayPermission"));
                    },
                    () =>
                    {
                        Metrics.LogEvent("issue", new MetricEventParam("OBB", "denayPermissionPermament"));
                    });
            }
        }

        private void DownloadOBB()
        {
            string expPath = GooglePlayDownloader.GetExpansionFilePath();
            // With no expansion path, the flow proceeds without fetching.
            if (expPath == null)
            {
                Close();
                onOBBReady.Invoke();
                return;
            }
            // Resources.Load returns null when the asset is absent; a non-null ExpansionFileCheck
            // is taken as enough to proceed without fetching.
            UnityEngine.Object obj = Resources.Load("ExpansionFileCheck");
            if (obj != null)
            {
                Close();
                onOBBReady.Invoke();
                return;
            }
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
            // After FetchOBB returns, the popup closes and onOBBReady runs right away.
            GooglePlayDownloader.FetchOBB();

            Metrics.LogEvent("issue", new MetricEventParam("OBB", "fetched"));

            Close();
            onOBBReady.Invoke();
        }
    }
}    
