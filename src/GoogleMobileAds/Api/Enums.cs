namespace GoogleMobileAds.Api
{
	/// <summary>
	/// Position for positionable banner ads. See `BannerView.SetPosition()`
	/// for details.
	/// </summary>
	public enum AdPosition {
		Top,
		Bottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		Center
	};

	/// <summary>
	/// Native ad types. Describe what underlying implementation should be used for native ads.
	/// </summary>
	public enum NativeAdType {
		/// <summary>
		/// Custom template ad. Presents assets with custom layout defined in AdMob console.
		/// You can retrieve default templates from AdMob console, and customize them in Xcode,
		/// or use AdLoader.Builder to bind your custom UI.
		/// 
		/// The 'Template ID' can be determined in AdMob console.
		/// See `AdLoader.Builder`'s `(string templateId)` constructors.
		///
		/// See `CustomNativeTemplateAd` for details.
		/// See `AdLoader.Builder.ForCustomNativeAd()` for details.
		/// </summary>
		CustomTemplate
	};
}
