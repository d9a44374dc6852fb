/*
 * Gender values listed with Unknown first, so a default Gender is Unknown.
 */
namespace GoogleMobileAds.Api
{
	public enum Gender
	{
		Unknown,
		Male,
		Female
	}
}
