// Stand-in for the Tenjin attribution SDK: one component per API key (on a GameObject named
// "Tenjin") that records app opens, events and purchase transactions instead of sending them.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public abstract class BaseTenjin : MonoBehaviour
{
    public abstract void Connect();

    public abstract void SendEvent(string eventName);

    public abstract void SendEvent(string eventName, string eventValue);

    public abstract void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature);
}

public static class Tenjin
{
    private static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

    /// <summary>The instance for this API key, made on first use or after its object was destroyed.</summary>
    public static BaseTenjin getInstance(string apiKey)
    {
        BaseTenjin instance;
        if (!instances.TryGetValue(apiKey, out instance) || instance == null)
        {
            GameObject host = new GameObject("Tenjin");
            RecordingTenjin recorder = host.AddComponent<RecordingTenjin>();
            recorder.ApiKey = apiKey;
            instance = recorder;
            instances[apiKey] = instance;
        }
        return instance;
    }

}

/// <summary>The Tenjin instance used here: records each call and prints a line.</summary>
public class RecordingTenjin : BaseTenjin
{
    /// <summary>An event sent with SendEvent; Value is null when none was given.</summary>
    public sealed class EventRecord
    {
        public readonly string Name;
        public readonly string Value;

        public EventRecord(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    /// <summary>A purchase reported with Transaction.</summary>
    public sealed class TransactionRecord
    {
        public readonly string ProductId;
        public readonly string CurrencyCode;
        public readonly int Quantity;
        public readonly double UnitPrice;
        public readonly string TransactionId;
        public readonly string Receipt;
        public readonly string Signature;

        public TransactionRecord(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
        {
            ProductId = productId;
            CurrencyCode = currencyCode;
            Quantity = quantity;
            UnitPrice = unitPrice;
            TransactionId = transactionId;
            Receipt = receipt;
            Signature = signature;
        }
    }

    /// <summary>The API key this instance was made for.</summary>
    public string ApiKey { get; internal set; }

    /// <summary>How many times Connect ran.</summary>
    public int ConnectCount { get; private set; }

    /// <summary>Events sent, in order.</summary>
    public List<EventRecord> Events { get; } = new List<EventRecord>();

    /// <summary>Transactions reported, in order.</summary>
    public List<TransactionRecord> Transactions { get; } = new List<TransactionRecord>();

    public override void Connect()
    {
        ConnectCount++;
        Debug.Log("[Tenjin] connect");
    }

    public override void SendEvent(string eventName)
    {
        Events.Add(new EventRecord(eventName, null));
        Debug.Log("[Tenjin] event " + eventName);
    }

    public override void SendEvent(string eventName, string eventValue)
    {
        Events.Add(new EventRecord(eventName, eventValue));
        Debug.Log("[Tenjin] event " + eventName + " " + eventValue);
    }

    public override void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
    {
        Transactions.Add(new TransactionRecord(productId, currencyCode, quantity, unitPrice, transactionId, receipt, signature));
        Debug.Log("[Tenjin] transaction " + productId + " " + quantity + " x "
            + unitPrice.ToString(CultureInfo.InvariantCulture) + " " + currencyCode);
    }
}
