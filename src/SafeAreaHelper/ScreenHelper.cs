/*
 * Keeps one safe-area rectangle and an adjustment flag in static fields, built from four edge
 * insets. They are rebuilt whenever the current screen orientation differs from the one stored at
 * caching time, and both public properties refill the cache first, so either one can be read
 * first.
 */
using UnityEngine;

namespace SafeAreaHelper
{
	public static class ScreenHelper
	{
		private static ScreenOrientation CachedSafeAreaOrientation;
		private static Rect CachedSafeArea = new Rect(0, 0, 0, 0);
		private static bool IsCached = false;

		private static bool NeedsToAdjust = false;

		public static Rect SafeArea
		{
			get
			{
				if(!IsSafeAreaCached())
				{
					CacheSafeArea();
				}

				return CachedSafeArea;
			}
		}

		public static bool IsAnyAdjustmentNeeded
		{
			get
			{
				if(!IsSafeAreaCached())
				{
					CacheSafeArea();
				}

				return NeedsToAdjust;
			}
		}

		private static bool IsSafeAreaCached()
		{
			return IsCached && CachedSafeAreaOrientation == Screen.orientation;
		}

		private static void CacheSafeArea()
		{
			int left, right, top, bottom;

			SafeAreaHelper_GetSafeAreaInsets(out left, out right, out top, out bottom);

			// The origin is the left and top insets, and each size is the screen size minus both
			// insets on that axis.
			CachedSafeArea = new Rect(left, top, Screen.width - left - right, Screen.height - top - bottom);
			CachedSafeAreaOrientation = Screen.orientation;

			NeedsToAdjust = left != 0 || right != 0 || top != 0 || bottom != 0;

			IsCached = true;
		}

		private static void SafeAreaHelper_GetSafeAreaInsets(out int left, out int right, out int top, out int bottom)
		{
			left = 0;
			right = 0;
			top = 0;
			bottom = 0;
		}  
	}
}
