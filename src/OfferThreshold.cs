/// <summary>
/// A pair used for the special offer tiers: the average purchase (in cents) from which a tier
/// applies, and the offers of that tier.
/// </summary>
public class OfferThreshold<K, V> {
	public K averagePurchase;
	public V possibleOffers;

	public OfferThreshold(K averagePurchase, V possibleOffers) {
		this.averagePurchase = averagePurchase;
		this.possibleOffers = possibleOffers;
	}
}
