/*
 * A Metrics backend for Firebase Analytics. The constructor starts the asynchronous dependency
 * check and hands the result to FirebaseActivated. That method logs the result and, only when
 * dependencies are Available, enables collection and sets firebaseInitialized. Until that flag is
 * set, metadata changes are ignored. After that, lifetime value changes become a user property,
 * and tier changes also log an LTV_ event named after the tier.
 */
using UnityEngine;
using Firebase;
using Firebase.Analytics; 
using System;
using DB.Progress;
using DB.Progress.MetaData;
using DB.Events;
using DB.IAP;
using LanteTra;

public class Firebase_IOS_Android : Metrics {
    private bool firebaseInitialized = false;

    public Firebase_IOS_Android()
    {           
        Debug.LogWarning(" ## FireBase init");
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            // The continuation may run off the main thread, so the handling is queued through
            // ExecuteAfterUpdate instead of running here.
            LanteTra.Application.ExecuteAfterUpdate(()=> this.FirebaseActivated(task.Result));
        });                
    }
    

    private void FirebaseActivated(DependencyStatus dependencyStatus)
    {
          Debug.LogWarning(" ###FirebaseB Inner");
          if (dependencyStatus == DependencyStatus.Available)
          {
              Metrics.LogEvent("FireBase", new MetricEventParam("ResultDependencyStatus", "Available"));
              InitializeFirebase();
          }
          else
          {
                Metrics.LogEvent("FireBase", new MetricEventParam("ResultDependencyStatus", "Not Available"));
          }
        Debug.LogWarning(" ###FB Inner End");
    }

    private void InitializeFirebase()
    {
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        // A session counts only after 10 seconds of activity and ends after 45 minutes idle.
        FirebaseAnalytics.SetMinimumSessionDuration(new TimeSpan(0, 0, 10));
        FirebaseAnalytics.SetSessionTimeoutDuration(new TimeSpan(0, 45, 0));

        Metrics.LogEvent("FireBase", new MetricEventParam("InitializeFirebase", "Successfull"));
        firebaseInitialized = true;
    }


    protected override void BindEvents()
    {
        // Paired with UnbindEvents, which removes this same handler.
        Manager.onMetadataChanged += MetadataChanged;
    }

    private void MetadataChanged(Common_MetadataChanged evnt)
    {
        if (firebaseInitialized == false) return;

        switch (evnt.partition)
        {
            case MetadataValue.livetimeValue:
                FirebaseAnalytics.SetUserProperty("LifetimeValue", GameMetaData.liveTimeValue.value.ToString());
                break;  
            case MetadataValue.livetimeValueTier:
                // Each tier change logs an event named after the tier and also updates the user
                // property.
                FirebaseAnalytics.LogEvent("LTV_" + GameMetaData.liveTimeValue.tier.ToString());
                FirebaseAnalytics.SetUserProperty("LifetimeValueTier", GameMetaData.liveTimeValue.tier.ToString());
                break;
        }
    }

    protected override void UnbindEvents()
    {
        Manager.onMetadataChanged -= MetadataChanged;
    }
    
    protected override void _LogEvent(string eventName, MetricEventParam[] data)
    {
        if (firebaseInitialized == false) return;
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
        
    }
}
