// Stand-in for the store's billing service: it connects and lists the products asked for, but takes no payment, so it always answers a purchase unpaid.
using System.Collections.Generic;

public static class Store
{
	private static bool connected = false;
	private const string NotConnected = "Not connected to the store.";
	private static readonly HashSet<string> bought = new HashSet<string>();

	/// <summary>Null once connected, else the reason.</summary>
	public static string Connect()
	{
		connected = true;
		return null;
	}

	/// <summary>Adds to _bought the products among _productIds that were bought; null, or the error.</summary>
	public static string GetInventory(List<string> _productIds, List<string> _bought)
	{
		if (!connected)
			return NotConnected;
		foreach (string id in _productIds)
			if (bought.Contains(id))
				_bought.Add(id);
		return null;
	}

	/// <summary>The reason the purchase was not made: this store is never paid.</summary>
	public static string Purchase(string _productId)
	{
		if (!connected)
			return NotConnected;
		return "Payment not received for " + _productId + ": the purchase is cancelled.";
	}

	/// <summary>Adds to _restored every bought product; null, or the error.</summary>
	public static string Restore(List<string> _restored)
	{
		if (!connected)
			return NotConnected;
		_restored.AddRange(bought);
		return null;
	}

	/// <summary>For tests only: the store then counts the product as bought.</summary>
	public static void MarkBoughtForTest(string _productId)
	{
		bought.Add(_productId);
	}

	/// <summary>For tests: disconnected, nothing bought.</summary>
	public static void Reset()
	{
		connected = false;
		bought.Clear();
	}
}
