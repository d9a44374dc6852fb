/// <summary>
/// Pairs a shop offer with a string id and holds data only.
/// </summary>
public class PotentialPurchaseOffer {
    public ShopOffer Offer;
    public string Id;
}
