// Stand-in for Yandex AppMetrica's Unity plugin (AppMetrica, IYandexAppMetrica): records what the game reports, sends nothing.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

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
        Record("event", new KeyValuePair<string, IDictionary<string, object>>(message, null), message);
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
        Record("event", new KeyValuePair<string, IDictionary<string, object>>(message, copy), message + " " + Describe(copy));
    }

    public void ReportError(string condition, string stackTrace)
    {
        Record("error", new KeyValuePair<string, string>(condition, stackTrace), condition);
    }

    public void ReportRevenue(YandexAppMetricaRevenue revenue)
    {
        Record("revenue", revenue, revenue.ProductID + " " + revenue.Price.ToString(CultureInfo.InvariantCulture) + " " + revenue.Currency);
    }

    public void ReportUserProfile(YandexAppMetricaUserProfile profile)
    {
        var line = new StringBuilder();
        foreach (YandexAppMetricaUserProfileUpdate update in profile.updates)
        {
            profileAttributes[update.key] = update.value;
            line.Append(line.Length == 0 ? "" : " ").Append(update.key).Append('=').Append(Describe(update.value));
        }
        Record("profile", profile, line.ToString());
    }

    /// <summary>
    /// Keeps the report in memory and appends it as a line ("kind text") to
    /// persistentDataPath/AppMetrica/reported.log, this machine's record of what would have been sent.
    /// </summary>
    private static void Record(string kind, object data, string text)
    {
        recorded.Add(new KeyValuePair<string, object>(kind, data));
        string folder = Path.Combine(UnityEngine.Application.persistentDataPath, "AppMetrica");
        Directory.CreateDirectory(folder);
        File.AppendAllText(Path.Combine(folder, "reported.log"), kind + " " + text.Replace('\n', ' ') + "\n");
    }

    /// <summary>A value as one line: nested tables as {key:value,...}.</summary>
    private static string Describe(object value)
    {
        if (value == null)
            return "null";
        if (value is IDictionary table)
        {
            var text = new StringBuilder("{");
            foreach (DictionaryEntry entry in table)
                text.Append(text.Length == 1 ? "" : ",").Append(entry.Key).Append(':').Append(Describe(entry.Value));
            return text.Append('}').ToString();
        }
        return System.Convert.ToString(value, CultureInfo.InvariantCulture);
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

/// <summary>
/// Only custom number and custom string attributes exist here; the plugin also builds name, gender,
/// birth date, notification, counter and boolean attributes.
/// </summary>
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
