/*
 * Metrics backend that sends Facebook app events: it initialises the Facebook SDK, reports app
 * activation after init and on regaining focus, logs a level-achieved event when the lifetime
 * value tier changes, and logs purchases. Level events are dropped while facebookInited is false.
 * The generic event, error, milestone and flush hooks do nothing here.
 */
using UnityEngine;
using System.Collections.Generic;

using LanteTra;
using ServerApi = LanteTra.Network.ServerApi;
using Screen = LanteTra.UI.Screen;

using Facebook.Unity;
using System.Globalization;
using System.Threading;

public class Facebook_IOS_Android : Metrics
{
    bool facebookInited;
    public Facebook_IOS_Android()
    {
		
		
        Debug.LogWarning(" ## Facebook init");
        if (!FB.IsInitialized)
        {
			// The init callback is deferred through LanteTra.Application.ExecuteAfterUpdate rather
			// than running inside the SDK callback; the hide-Unity callback is empty.
			FB.Init(delegate() {
                LanteTra.Application.ExecuteAfterUpdate(() =>
                {
                    InitCallback();
                });
            }, delegate (bool b) {}, null);
        }
        else
        {
            // On a restart of the game the SDK is initialised already, so level events go out at once.
            facebookInited = true;
        }
    }

    void InitCallback()
    {
        // Success is judged by FB.IsInitialized, not by the callback having fired; either outcome
        // is logged as a "Facebook" metric with Init set to success or Failed.
        if (FB.IsInitialized)
        {
            facebookInited = true;
            FB.ActivateApp();
            Metrics.LogEvent("Facebook", new MetricEventParam("Init", "success"));
        }
        else
        {
            facebookInited = false;
            Metrics.LogEvent("Facebook", new MetricEventParam("Init", "Failed"));
        }
    }

    protected override void BindEvents()
    {
        LanteTra.Application.applicationFocusChanged += ApplicationFOcusChanged;
        DB.Events.Manager.onMetadataChanged += MetadataChanged;
    }

    void ApplicationFOcusChanged(bool focus)
    {
        if (focus)
        {
            if (FB.IsInitialized)
            {
                // Reports an app activation to Facebook each time focus returns, but only once the
                // SDK is initialised.
                FB.ActivateApp();
            }
        }
    }

    protected override void UnbindEvents()
    {
        LanteTra.Application.applicationFocusChanged -= ApplicationFOcusChanged;
        DB.Events.Manager.onMetadataChanged -= MetadataChanged;
    }

    void MetadataChanged(DB.Events.Common_MetadataChanged evnt)
    {
        if (!facebookInited)
            return;
        switch (evnt.partition)
        {
            // Only the lifetime value tier partition is reported; the tier goes out as the integer
            // fb_level of the standard fb_mobile_level_achieved event.
            case DB.Events.MetadataValue.livetimeValueTier:

			    Dictionary<string, object> param = new Dictionary<string, object>();
			    param["fb_level"] = (int)DB.Progress.MetaData.GameMetaData.liveTimeValue.tier;
			    FB.LogAppEvent("fb_mobile_level_achieved", null, param);
                break;
        }
    }

    protected override void _LogEvent(string eventName, MetricEventParam[] data)
    {

    }

    protected override void _Flush()
    {
    }

	protected override void _LogError(string errortext, string stackTrace)
	{
	}

	protected override void _LogEvent(string eventName)
	{
	}

	protected override void _ReportMilestone(string name)
	{
	}

    protected override void _ReportRevenue(string product, float price, string currency)
    {

 		System.Globalization.CultureInfo savedCulture;
        
        savedCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        
        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        
        System.Threading.Thread.CurrentThread.CurrentCulture = savedCulture;

        Dictionary<string,object> param = new Dictionary<string, object>();
        // The product name is passed in the mygame_packagename parameter alongside price and
        // currency.
        param.Add("mygame_packagename", product);
        FB.LogPurchase(price, currency, param);
    }
}
