using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security;
using UnityEngine.Purchasing;
using UnityEngine.Events;

public class ShopSpecialOfferGroup
{
	public string TransactionIdSuffix;
	public int ThresholdValue;
	public List<ShopOffer> AvailableSpecialOffers = new List<ShopOffer>();
}

/// <summary>
/// Only the offer is serializable, so groups are not shown in the Inspector.
/// </summary>
[Serializable]
public class ShopOffer
{
	public string TransactionIdSuffix;
	public string Name;
	/// <summary>
	/// Hidden in the Inspector, so the value is expected to be set from code.
	/// </summary>
	[HideInInspector]
	public int DiscountPercentage;
	public List<ShopItem> ShopItems = new List<ShopItem>();
}
