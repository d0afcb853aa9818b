/*
 * Metrics backend that forwards events, errors, revenue and milestones to AppMetrica and keeps
 * user-profile attributes in step with game events. BindEvents and UnbindEvents attach and detach
 * the same three handlers. Those handlers turn level changes, lifetime value changes and region
 * openings into profile updates and events. Events with parameters are flattened into a
 * name-to-value dictionary before reporting.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class YandexMetricaAnroidIOS : Metrics
{
    public YandexMetricaAnroidIOS()
    {
    }

    protected override void BindEvents()
    {
        DB.Events.Manager.onRegionOpened += Manager_onRegionOpened;
        DB.Events.Manager.onMetadataChanged += MetadataChanged;
        DB.Progress.PlayerState.onStateChange += PlayerStateChanged;
    }

    protected override void UnbindEvents()
    {
        DB.Events.Manager.onRegionOpened -= Manager_onRegionOpened;
        DB.Events.Manager.onMetadataChanged -= MetadataChanged;
        DB.Progress.PlayerState.onStateChange -= PlayerStateChanged;
    }

    void PlayerStateChanged(DB.Progress.PlayerState.State state, int value)
    {
        switch (state)
        {
            // Only level changes are reported. The attribute takes the current PlayerState.level
            // rather than the value passed in, and other states are ignored.
            case DB.Progress.PlayerState.State.level:
                var profile = new YandexAppMetricaUserProfile();
                profile.Apply(YandexAppMetricaAttribute.CustomNumber("Level").WithValue(DB.Progress.PlayerState.level));
                AppMetrica.Instance.ReportUserProfile(profile);
                break;
        }
    }

    void MetadataChanged(DB.Events.Common_MetadataChanged evnt)
    {
        switch (evnt.partition)
        {
            case DB.Events.MetadataValue.livetimeValue:
                var profilelive = new YandexAppMetricaUserProfile();
                profilelive.Apply(YandexAppMetricaAttribute.CustomNumber("LifetimeValue").WithValue(DB.Progress.MetaData.GameMetaData.liveTimeValue.value));
                AppMetrica.Instance.ReportUserProfile(profilelive);
                break;
            case DB.Events.MetadataValue.livetimeValueTier:
                var profilelvalue = new YandexAppMetricaUserProfile();
                profilelvalue.Apply(YandexAppMetricaAttribute.CustomString("LTV_Tier").WithValue(DB.Progress.MetaData.GameMetaData.liveTimeValue.tier.ToString()));
                AppMetrica.Instance.ReportUserProfile(profilelvalue);
                // Besides the profile string, an event named with the tier's numeric value is
                // logged, for example "LTV_Tier_2" for tier value 2.
                _LogEvent("LTV_Tier_" + ((int)DB.Progress.MetaData.GameMetaData.liveTimeValue.tier));
                break;
        }
    }

    void Manager_onRegionOpened(DB.Events.Region_Opened evnt)
    {
        UnityEngine.Debug.Log("Region Event! " + evnt.regionId);
        int insilver = DB.Progress.PlayerState.silver;
        switch (evnt.regionId)
        {
            case 1:
                // Rounds silver to the nearest 10000: 23400 becomes 28400 / 10000 = 2, then 20000,
                // and 25000 becomes 30000. Other region ids log the exact silver.
                insilver = ((insilver + 5000) / 10000) * 10000;
                break;
            case 2:
                insilver = ((insilver + 5000) / 10000) * 10000;
                break;
            case 3:
                insilver = ((insilver + 5000) / 10000) * 10000;
                return;
        }
        var stats = new System.Collections.Hashtable(5);
        stats["silver"] = insilver;
        stats["level"] = DB.Progress.PlayerState.level;
        // Logged under "region.<id>" with a table of silver and level; the region id is then
        // stored as the profile's RegionsOppened number.
        _LogEvent("region.open",
            new MetricEventParam("region" + '.' + evnt.regionId,
            new MetricEventParam("pers", stats)));
        //Profile
        var profile = new YandexAppMetricaUserProfile();
        profile.Apply(YandexAppMetricaAttribute.CustomNumber("RegionsOppened").WithValue(evnt.regionId));
        AppMetrica.Instance.ReportUserProfile(profile);
    }


    protected override void _LogEvent(string eventName)
    {
        AppMetrica.Instance.ReportEvent(eventName);
    }

    protected override void _LogEvent(string eventName, MetricEventParam[] data)
    {
        // Dictionary.Add throws on a repeated parameter name, so each parameter in one call needs
        // a distinct name.
        Dictionary<string, Object> _data = new Dictionary<string, object>(data.Length);
        for (int i = 0; i < data.Length; i++)
        {
            MetricEventParam prm = data[i];
            _data.Add(prm.name, prm.value);
        }
        AppMetrica.Instance.ReportEvent(eventName, _data);
    }

    protected override void _LogError(string errortext, string stackTrace)
    {
        AppMetrica.Instance.ReportError(errortext, stackTrace);
    }

    protected override void _ReportRevenue(string product, float price, string currency)
    {
        var revenue = new YandexAppMetricaRevenue(price, currency);
        revenue.ProductID = product;
        AppMetrica.Instance.ReportRevenue(revenue);
    }

    protected override void _ReportMilestone(string name)
    {
        // A milestone is both logged as an event and kept as the profile's LastMilestone string.
        _LogEvent("milestone",
            new MetricEventParam(name)
            );
        var profile = new YandexAppMetricaUserProfile();
        profile.Apply(YandexAppMetricaAttribute.CustomString("LastMilestone").WithValue(name));
        AppMetrica.Instance.ReportUserProfile(profile);
    }

    protected override void _Flush()
    {
    }
}
