// Stand-in for the Swrve Unity SDK (analytics and remote configuration). Nothing goes over the
// network: events, purchases and user attributes are recorded in memory (SentEvents, QueuedEvents,
// UserAttributes) and logged; SendQueuedEvents flushes the queue. User resources (remote config)
// come from swrve_resources.json beside the program; every other lookup gets the caller's default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class SwrveSDK
{
    public class SwrveEvent
    {
        public string Type;
        public string Name;
        public Dictionary<string, string> Payload;
        public override string ToString() => Type + " " + Name + (Payload == null ? "" : " " + string.Join(", ", Payload));
    }

    public const string ResourcesFileName = "swrve_resources.json";

    // Every event handed to the SDK, in order; the ones not yet flushed are also in QueuedEvents.
    public readonly List<SwrveEvent> SentEvents = new List<SwrveEvent>();
    public readonly List<SwrveEvent> QueuedEvents = new List<SwrveEvent>();
    public readonly Dictionary<string, string> UserAttributes = new Dictionary<string, string>();

    public string UserId { get; private set; }
    public bool Initialised { get { return true; } }
    public SwrveResourceManager ResourceManager { get; private set; }
    public ISwrveCustomButtonListener GlobalCustomButtonListener;
    public ISwrveMessageListener GlobalMessageListener;

    public SwrveSDK()
    {
        UserId = PlayerPrefs.GetString("Swrve.UserId", string.Empty);
        if (UserId.Length == 0)
        {
            UserId = Guid.NewGuid().ToString();
            PlayerPrefs.SetString("Swrve.UserId", UserId);
        }
        ResourceManager = new SwrveResourceManager();
        ResourceManager.UserResources = SwrveResourceManager.Load(Path.Combine(AppContext.BaseDirectory, ResourcesFileName));
    }

    private void Record(string type, string name, Dictionary<string, string> payload)
    {
        SwrveEvent e = new SwrveEvent { Type = type, Name = name, Payload = payload == null ? null : new Dictionary<string, string>(payload) };
        SentEvents.Add(e);
        QueuedEvents.Add(e);
        Debug.Log("Swrve: " + e);
    }

    public void NamedEvent(string name, Dictionary<string, string> payload = null)
    {
        Record("event", name, payload);
    }

    public void UserUpdate(Dictionary<string, string> attributes)
    {
        foreach (KeyValuePair<string, string> pair in attributes) UserAttributes[pair.Key] = pair.Value;
        Record("user", null, attributes);
    }

    public void CurrencyGiven(string givenCurrency, double givenAmount)
    {
        Record("currency_given", givenCurrency, new Dictionary<string, string> { { "given_amount", givenAmount.ToString(CultureInfo.InvariantCulture) } });
    }

    public void Purchase(string item, string currency, int cost, int quantity)
    {
        Record("purchase", item, new Dictionary<string, string> { { "currency", currency }, { "cost", cost.ToString() }, { "quantity", quantity.ToString() } });
    }

    public void IapGooglePlay(string productId, double productPrice, string currency, string purchaseData, string dataSignature, IapRewards rewards)
    {
        Record("iap", productId, new Dictionary<string, string> { { "cost", productPrice.ToString(CultureInfo.InvariantCulture) }, { "local_currency", currency } });
    }

    public void SendQueuedEvents()
    {
        if (QueuedEvents.Count == 0) return;
        Debug.Log("Swrve: flushed " + QueuedEvents.Count + " queued event(s)");
        QueuedEvents.Clear();
    }
}

public class SwrveResourceManager
{
    // resource id -> attribute name -> value (Swrve serves every attribute as a string)
    public Dictionary<string, Dictionary<string, string>> UserResources;

    public T GetResourceAttribute<T>(string resourceId, string attributeName, T defaultValue)
    {
        if (UserResources != null && UserResources.TryGetValue(resourceId, out var resource)
            && resource.TryGetValue(attributeName, out string value) && value != null)
        {
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                Debug.LogWarning("Swrve: " + resourceId + "." + attributeName + " = '" + value + "' is not a " + typeof(T).Name);
            }
        }
        return defaultValue;
    }

    internal static Dictionary<string, Dictionary<string, string>> Load(string path)
    {
        if (!File.Exists(path))
        {
            Debug.LogWarning("Swrve: no user resources at " + path + "; every lookup uses its default");
            return new Dictionary<string, Dictionary<string, string>>();
        }
        return JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path));
    }
}

// The rewards attached to an in-app purchase report (Swrve's type; the game only passes it on).
public class IapRewards
{
}

// In-app message listeners the game registers; the stand-in shows no in-app messages, so it never calls them.
public interface ISwrveMessageListener
{
}

public interface ISwrveCustomButtonListener
{
}

public class SwrveMessageFormat
{
}
