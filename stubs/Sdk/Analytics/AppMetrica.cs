// Stand-in for Yandex AppMetrica's Unity plugin (AppMetrica, IYandexAppMetrica): records what the game reports, sends nothing.
using System.Collections;
using System.Collections.Generic;

public interface IYandexAppMetrica
{
    void ReportEvent(string message);
    void ReportEvent(string message, Hashtable parameters);
    void ReportEvent(string message, IDictionary<string, object> parameters);
    void ReportError(string condition, string stackTrace);
    void ReportRevenue(YandexAppMetricaRevenue revenue);
    void ReportUserProfile(YandexAppMetricaUserProfile profile);
}

public class AppMetrica : IYandexAppMetrica
{
    private static AppMetrica instance;

    public static IYandexAppMetrica Instance
    {
        get
        {
            if (instance == null)
                instance = new AppMetrica();
            return instance;
        }
    }

    /// <summary>Everything reported, in order: "event", "error", "revenue" or "profile" with its data. Nothing leaves the machine.</summary>
    internal static readonly List<KeyValuePair<string, object>> recorded = new List<KeyValuePair<string, object>>();
    /// <summary>The user profile as the reported updates left it (attribute key to value).</summary>
    internal static readonly Dictionary<string, object> profileAttributes = new Dictionary<string, object>();

    public void ReportEvent(string message)
    {
        recorded.Add(new KeyValuePair<string, object>("event", new KeyValuePair<string, IDictionary<string, object>>(message, null)));
    }

    public void ReportEvent(string message, Hashtable parameters)
    {
        Dictionary<string, object> copy = new Dictionary<string, object>();
        if (parameters != null)
            foreach (DictionaryEntry entry in parameters)
                copy[entry.Key.ToString()] = entry.Value;
        ReportEvent(message, copy);
    }

    public void ReportEvent(string message, IDictionary<string, object> parameters)
    {
        Dictionary<string, object> copy = parameters == null ? null : new Dictionary<string, object>(parameters);
        recorded.Add(new KeyValuePair<string, object>("event", new KeyValuePair<string, IDictionary<string, object>>(message, copy)));
    }

    public void ReportError(string condition, string stackTrace)
    {
        recorded.Add(new KeyValuePair<string, object>("error", new KeyValuePair<string, string>(condition, stackTrace)));
    }

    public void ReportRevenue(YandexAppMetricaRevenue revenue)
    {
        recorded.Add(new KeyValuePair<string, object>("revenue", revenue));
    }

    public void ReportUserProfile(YandexAppMetricaUserProfile profile)
    {
        recorded.Add(new KeyValuePair<string, object>("profile", profile));
        foreach (YandexAppMetricaUserProfileUpdate update in profile.updates)
            profileAttributes[update.key] = update.value;
    }
}

public class YandexAppMetricaRevenue
{
    public YandexAppMetricaRevenue(double price, string currency)
    {
        Price = price;
        Currency = currency;
        Quantity = 1;
    }

    public double Price { get; private set; }
    public string Currency { get; private set; }
    public int? Quantity { get; set; }
    public string ProductID { get; set; }
    public string Payload { get; set; }
}

public class YandexAppMetricaUserProfile
{
    internal readonly List<YandexAppMetricaUserProfileUpdate> updates = new List<YandexAppMetricaUserProfileUpdate>();

    public YandexAppMetricaUserProfile Apply(YandexAppMetricaUserProfileUpdate userProfileUpdate)
    {
        updates.Add(userProfileUpdate);
        return this;
    }
}

public class YandexAppMetricaUserProfileUpdate
{
    internal YandexAppMetricaUserProfileUpdate(string key, object value)
    {
        this.key = key;
        this.value = value;
    }

    internal readonly string key;
    internal readonly object value;
}

public static class YandexAppMetricaAttribute
{
    public static YandexAppMetricaNumberAttribute CustomNumber(string key)
    {
        return new YandexAppMetricaNumberAttribute(key);
    }

    public static YandexAppMetricaStringAttribute CustomString(string key)
    {
        return new YandexAppMetricaStringAttribute(key);
    }
}

public class YandexAppMetricaNumberAttribute
{
    private readonly string key;

    internal YandexAppMetricaNumberAttribute(string key)
    {
        this.key = key;
    }

    public YandexAppMetricaUserProfileUpdate WithValue(double value)
    {
        return new YandexAppMetricaUserProfileUpdate(key, value);
    }
}

public class YandexAppMetricaStringAttribute
{
    private readonly string key;

    internal YandexAppMetricaStringAttribute(string key)
    {
        this.key = key;
    }

    public YandexAppMetricaUserProfileUpdate WithValue(string value)
    {
        return new YandexAppMetricaUserProfileUpdate(key, value);
    }
}
