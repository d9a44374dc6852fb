/*
 * Moves or resizes the RectTransform on its own GameObject once, at Start, so that it clears the
 * screen insets reported by ScreenHelper. Start turns the cached safe area into four inset sizes
 * in pixels. It passes the vertical pair and the horizontal pair to separate methods, and it calls
 * each one only when that axis's AdjustmentType is not None and the safe area is inset on that
 * axis. Each method first decides which screen edge the element sits nearer to. It then changes
 * anchoredPosition and sizeDelta together to move the element, grow it or shrink it.
 */
using UnityEngine;

namespace SafeAreaHelper
{
    [RequireComponent(typeof(RectTransform))]
    public class SafeAreaAdjustor : MonoBehaviour
    {
        /// <summary>
        /// When true, the top and bottom insets are both replaced by the larger of the two before
        /// adjusting; ForceXSymetricalAdjustment does the same for left and right.
        /// </summary>
        [SerializeField]
        private bool ForceYSymetricalAdjustment = false;

        [SerializeField]
        private AdjustmentType VerticalAdjustment = AdjustmentType.None;
        
        [SerializeField]
        private bool ForceXSymetricalAdjustment = false;
        
        [SerializeField]
        private AdjustmentType HorizontalAdjustment= AdjustmentType.None;

        /// <summary>
        /// Set in Start only after the adjustment check passes; both Perform methods depend on it
        /// already being set.
        /// </summary>
        private RectTransform MyTransform = null;

        public enum AdjustmentType
        {
            None,
            Strech,
            ShrinkOneSide,
            ShrinkBothSides,
            Move
        }

        // Start is called before the first frame update
        private void Start()
        {
            // Leaves the transform untouched when all four insets are zero.
            if(!ScreenHelper.IsAnyAdjustmentNeeded)
            {
                return;
            }

            MyTransform = GetComponent<RectTransform>();

            Rect safeArea = ScreenHelper.SafeArea;

			if(VerticalAdjustment != AdjustmentType.None)
			{
				// An axis whose safe area spans the whole screen is skipped.
				if(safeArea.yMin > 0.0f || safeArea.yMax < Screen.height)
				{
					// yMin is the top inset and Screen.height minus yMax is the bottom inset: with
					// height 2436 and insets 132 and 102, yMax is 2334, so the arguments are 132
					// and 102.
					PerformVerticalAdjustment(safeArea.yMin, Screen.height - safeArea.yMax);
				}
			}

			if(HorizontalAdjustment != AdjustmentType.None)
			{
				if(safeArea.xMin > 0.0f || safeArea.xMax < Screen.width)
				{
					PerformHorizontalAdjustment(safeArea.xMin, Screen.width - safeArea.xMax);
				}
			}
        }

        private void PerformVerticalAdjustment(float Top, float Bottom)
        {
            if(ForceYSymetricalAdjustment)
            {
                // With Top 132 and Bottom 102, both become 132.
                Top = Bottom = Mathf.Max(Top, Bottom);
            }

            // These two estimates are used only in the comparisons below that choose a branch.
            float top = MyTransform.anchorMin.y * Screen.height + MyTransform.anchoredPosition.y;
            float bottom = MyTransform.anchorMax.y * Screen.height + MyTransform.sizeDelta.y;
            float pivotY = MyTransform.pivot.y;

            if(VerticalAdjustment == AdjustmentType.Move)
            {
                // Anchors at 0 give a small top and a large Screen.height minus bottom, so
                // bottom-anchored elements move up by the bottom inset; anchors at 1 take the else
                // branch and move down by the top inset.
                if(top <  Screen.height - bottom)
                {
                    MyTransform.anchoredPosition += new Vector2(0.0f, Bottom);
                }
                else
                {
                    MyTransform.anchoredPosition += new Vector2(0.0f, -Top);
                }
            }
            else if(VerticalAdjustment == AdjustmentType.Strech)
            {
                Vector2 newSize = MyTransform.sizeDelta;

                if(top <  Screen.height - bottom)
                {
                    // With pivot 0.5 and Top 100, the height gains 100 and the pivot drops 50, so
                    // the lower edge drops 100 and the upper edge stays put.
                    newSize.y += Top;
                    MyTransform.anchoredPosition += new Vector2(0.0f, -Top * pivotY);
                }
                else
                {
                    // The height gains Bottom and the position rises by Bottom times the pivot,
                    // which lifts the upper edge by Bottom and keeps the lower edge, whatever the
                    // pivot.
                    newSize.y += Bottom;
                    MyTransform.anchoredPosition += new Vector2(0.0f, Bottom * pivotY);
                }

                MyTransform.sizeDelta = newSize;
            }
            else if(VerticalAdjustment == AdjustmentType.ShrinkOneSide)
            {
                Vector2 newSize = MyTransform.sizeDelta;

                if(top <  Screen.height - bottom)
                {
                    // Offsetting by Bottom times one minus the pivot lifts the lower edge by
                    // Bottom and leaves the upper edge in place, whatever the pivot.
                    newSize.y -= Bottom;
                    MyTransform.anchoredPosition += new Vector2(0.0f, Bottom * (1.0f - pivotY));
                }
                else
                {
                    // The upper edge comes down by Top and the lower edge stays, whatever the
                    // pivot.
                    newSize.y -= Top;
                    MyTransform.anchoredPosition += new Vector2(0.0f, -Top * pivotY);
                }

                MyTransform.sizeDelta = newSize;
            }
            else if(VerticalAdjustment == AdjustmentType.ShrinkBothSides)
            {
                Vector2 newSize = MyTransform.sizeDelta;

                // With pivot 0.5, Top 132 and Bottom 102, the height loses 234 and the pivot moves
                // down 15, so the lower edge rises 102 and the upper edge drops 132.
                newSize.y -= Top + Bottom;

                MyTransform.sizeDelta = newSize;
                MyTransform.anchoredPosition += new Vector2(0.0f, (Bottom - Top) * pivotY);
            }
        }

        private void PerformHorizontalAdjustment(float Left, float Right)
        {
            if(ForceXSymetricalAdjustment)
            {
                Left = Right = Mathf.Max(Left, Right);
            }
        
            // The same offset is added to both left and right, so a larger offset makes the
            // left-side branch less likely to be taken.
            float localOffsetX = MyTransform.localPosition.x - MyTransform.position.x;

            float left = MyTransform.anchorMin.x * Screen.width + MyTransform.anchoredPosition.x + localOffsetX;
            float right = MyTransform.anchorMax.x * Screen.width + MyTransform.sizeDelta.x + localOffsetX;
            float pivotX = MyTransform.pivot.x;

            if(HorizontalAdjustment == AdjustmentType.Move)
            {
                if(left <  Screen.width - right)
                {
                    MyTransform.anchoredPosition += new Vector2(Left, 0.0f);
                }
                else
                {
                    MyTransform.anchoredPosition += new Vector2(-Right, 0.0f);
                }
            }
            else if(HorizontalAdjustment == AdjustmentType.Strech)
            {
                Vector2 newSize = MyTransform.sizeDelta;

                if(left <  Screen.width - right)
                {
                    // The position moves right by Left times the pivot, which keeps the left edge
                    // fixed and pushes the right edge out by Left, whatever the pivot.
                    newSize.x += Left;
                    MyTransform.anchoredPosition += new Vector2(Left * pivotX, 0.0f);
                }
                else
                {
                    // With pivot 0.5, the width gains Right and the pivot shifts left by half of
                    // it, so the left edge moves out by Right.
                    newSize.x += Right;
                    MyTransform.anchoredPosition += new Vector2(-Right * pivotX, 0.0f);
                }

                MyTransform.sizeDelta = newSize;
            }
            else if(HorizontalAdjustment == AdjustmentType.ShrinkOneSide)
            {
                Vector2 newSize = MyTransform.sizeDelta;

                if(left <  Screen.width - right)
                {
                    // With pivot 0.5 and Left 60, the width loses 60 and the pivot moves right 30,
                    // so only the left edge comes in.
                    newSize.x -= Left;
                    MyTransform.anchoredPosition += new Vector2(Left * pivotX, 0.0f);
                }
                else
                {
                    // The right edge comes in by Right and the left edge stays, whatever the
                    // pivot.
                    newSize.x -= Right;
                    MyTransform.anchoredPosition += new Vector2(-Right * pivotX, 0.0f);
                }

                MyTransform.sizeDelta = newSize;
            }
            else if(HorizontalAdjustment == AdjustmentType.ShrinkBothSides)
            {
                Vector2 newSize = MyTransform.sizeDelta;

                // With pivot 0.5, Left 60 and Right 40, the width loses 100 and the pivot moves
                // right 10, so each edge comes in by its own inset.
                newSize.x -= Left + Right;
                MyTransform.anchoredPosition += new Vector2((Left - Right) * pivotX, 0.0f);

                MyTransform.sizeDelta = newSize;
            }
            
        }
    }
}
