using System;
using UnityEngine;

namespace VGRATSDK
{
    /// <summary>
    /// Contains Engine utility methods for UI screen positions.
    /// </summary>
    internal static class UIUtils
    {
        /// <summary>
        /// Returns a rect in pixels with y measured down from the top edge, and reports the pixel
        /// size of the space it was measured in so callers can normalise.
        /// </summary>
        internal static Rect GetScreenSpaceRect(RectTransform Transform,out float ScreenWidth, out float ScreenHeight)
        {
            // Assumes the transform sits under a Canvas; with none, canvas is null and the next
            // line throws.
            var canvas = Transform.GetComponentInParent<Canvas>();
            // Camera and world-space canvases must be projected through the canvas camera; overlay
            // canvases already hold screen positions.
            if ((canvas.renderMode == RenderMode.WorldSpace) || (canvas.renderMode == RenderMode.ScreenSpaceCamera))
            {
                var worldCamera = canvas.worldCamera;
                ScreenWidth = worldCamera.pixelWidth;
                ScreenHeight = worldCamera.pixelHeight;
                var corners = new Vector3[4];
                var points = new Vector3[2];
                Transform.GetWorldCorners(corners);
                // World corners run bottom-left, top-left, top-right, bottom-right, so corners 1
                // and 3 are the top-left and bottom-right points.
                points[0] = RectTransformUtility.WorldToScreenPoint(worldCamera, corners[1]);
                points[1] = RectTransformUtility.WorldToScreenPoint(worldCamera, corners[3]);

                // Unity screen y grows upward; flipping against the camera height makes y grow
                // downward. On a 1080-pixel-high camera, y 1000 becomes 80.
                points[0].y = worldCamera.pixelHeight - points[0].y;
                points[1].y = worldCamera.pixelHeight - points[1].y;
                // After the flip the top-left point has the smaller y, so the size comes out
                // positive.
                return new Rect(points[0], points[1]-points[0]);
            }

                // Overlay path: the rect size is scaled by lossyScale to get pixels, since
                // rect.size is in local units.
                Vector2 size = Vector2.Scale(Transform.rect.size, Transform.lossyScale);

                // The pivot is offset to get the left edge and, after flipping y, the top edge.
                // Pivot 0.5 on a 200-pixel-wide rect centred at x 500 gives x 400.
                Rect rect = new Rect
                {
                    x = Transform.position.x - Transform.pivot.x * size.x,
                    y = Screen.height-Transform.position.y - (1.0f - Transform.pivot.y) * size.y
                };

                // Overlay positions are in full-screen pixels, so the screen size is the
                // normalising base here.
                ScreenWidth = Screen.width;
                ScreenHeight = Screen.height;
                return new Rect(rect.position,size);
        }
    }

    /// <summary>
    /// Represents an exception that occured during the caller request of screen info related data
    /// </summary>
    public class ScreenInfoException : Exception
    {
        internal ScreenInfoException(string What, Exception InnerException)
            : base(What, InnerException)
        {
        }
    }

    /// <summary>
    /// Represents a button to test.
    /// </summary>
    [Serializable]
    public struct Button
    {
        /// <summary>
        /// Gets the name of the button (if the button does not have one, the ID of the button)
        /// </summary>
        public string Name;

        /// <summary>
        /// The ID
        /// </summary>
        public string Id;
        /// <summary>
        /// Gets the normalized screen position of the center -- 0,0 is upper left corner; 1,1 is lower right
        /// </summary>
        public Vector2 Center;

        /// <summary>
        /// Gets a button from the given RectTransform.
        /// </summary>
        /// <param name="Transform">The UI to check</param>
        /// <param name="Name">Optional name.  If null, defaults to Transform.gameObject.name</param>
        /// <param name="ID">Optional ID</param>
        /// <returns>A populated Button struct</returns>
        public static Button FromTransform(RectTransform Transform, string Name=null, string ID = "")
        {
            // ScreenWidth and ScreenHeight come from the same space as ScreenRect, so Center
            // divides like by like.
            float ScreenWidth, ScreenHeight;
            Rect ScreenRect = UIUtils.GetScreenSpaceRect(Transform,out ScreenWidth, out ScreenHeight);
            // Center is the rect centre over the reported size, giving 0..1 from the upper left. A
            // centre of 540,960 on a 1080 by 1920 space gives 0.5,0.5. A zero-sized camera would
            // make it infinite or NaN.
            return new Button
            {
                Name = (Name == null) ? Transform.name : Name,
                Id = ID,
                Center = new Vector2((ScreenRect.center.x/ScreenWidth), (ScreenRect.center.y/ScreenHeight)),  
                PositionRect = ScreenRect                
            };
        }

        /// <summary>
        /// Gets the RECT the button occupies on the screen in Unity Rect format.
        /// </summary>
        public Rect PositionRect;

    }

    /// <summary>
    /// Represents an input box to test.
    /// </summary>
    [Serializable]
    public struct TextBox
    {
        /// <summary>
        /// Gets the name of the InputBox (if the inputbox does not have one, the ID of the InputBox)
        /// </summary>
        public string Name;

        /// <summary>
        /// The ID
        /// </summary>
        public string Id;

        /// <summary>
        /// Gets a InputBox from the given RectTransform.
        /// </summary>
        /// <param name="Transform">The UI to check</param>
        /// <param name="Name">Optional name.  If null, defaults to Transform.gameObject.name</param>
        /// <param name="ID">Optional ID</param>
        /// <returns>A populated InputBox struct</returns>
        public static TextBox FromTransform(RectTransform Transform, string Name = null, string ID = "")
        {
            // Only the rect is kept; the sizes are needed to satisfy the out parameters, and no
            // normalised centre is stored for text boxes.
            float ScreenWidth, ScreenHeight;
            Rect ScreenRect = UIUtils.GetScreenSpaceRect(Transform, out ScreenWidth, out ScreenHeight);
            // A null Name falls back to the transform's name, but an empty string is kept as
            // given.
            return new TextBox
            {
                Name = (Name == null) ? Transform.name : Name,
                Id = ID,
                PositionRect = ScreenRect
            };
        }

        /// <summary>
        /// Gets the RECT the text box occupies on the screen in Unity Rect format.
        /// </summary>
        public Rect PositionRect;

    }

    /// <summary>
    /// Represents a short list of GenericUI elements to check
    /// </summary>
    /// <typeparam name="T">Type of generic UI element</typeparam>
    public abstract class GenericUIList<T>
    {
        protected GenericUIList()
        {
        }
        /// <summary>
        /// Adds a generic UI element to check
        /// </summary>
        /// <param name="Item">instance</param>
        /// <returns>itself to chain</returns>
        public GenericUIList<T> AddItem(T Item)
        {
            // The item is not stored; this only returns itself so calls chain.
            return this;
        }

    }

    /// <summary>
    /// Provides API services related to the current on screen information.
    /// </summary>
    /// <remarks>
    /// Apps (typically testing or instrumentalized) may choose to provide an API that does some
    /// application functionality but also provides information about which screen is currently
    /// presented, and which buttons are present on it.  This allows the caller to be more generic
    /// and perform actions (like pressing a button) based on criteria other than hand-coded
    /// screen lists or brittle method calls into your app.
    /// </remarks>
    public abstract class ScreenInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        protected ScreenInfo()
        {
        }

        /// <summary>
        /// Add information about a screen
        /// </summary>
        /// <param name="Name">The Name of the Screen.  This must exactly match the name retrieved
        /// from the operating system.</param>
        /// <param name="IsCompleted">Whether the screen has completed any required prerequisites or load.</param>
        public void AddScreen(string Name, bool IsCompleted)
        {
        }

        /// <summary>
        /// Specify a list of button info structs
        /// </summary>
        /// <param name="Name">The name the command uses to refer to this list; how the GenericUIList
        /// was returned in the message sent to the caller</param>
        /// <param name="Count">Maximum number of buttons the list can hold</param>
        /// <returns>The newly created button list.</returns>
        public GenericUIList<Button> AddButtonList(string Name, int Count)
        {
            // Always returns null, so chaining AddItem on the result throws a
            // NullReferenceException.
            return null;
        }

        /// <summary>
        /// Add a button name and position.
        /// </summary>
        /// <param name="Btn">Button struct</param>
        ///
        public void AddButton(Button Btn)
        {
        }

        /// <summary>
        /// Specify a list of text box info structs
        /// </summary>
        /// <param name="Name">The name the command uses to refer to this list; how the GenericUIList
        /// was returned in the message sent to the caller</param>
        /// <param name="Count">Maximum number of text boxes the list can hold</param>
        /// <returns>The newly created text box list.</returns>
        public GenericUIList<TextBox> AddTextBoxList(string Name, int Count)
        {
            // Always returns null, the same as AddButtonList; callers must not chain on it.
            return null;
        }

        /// <summary>
        /// Add a text box name and position.
        /// </summary>
        /// <param name="TxtBox">TextBox struct</param>
        ///
        public void AddTextBox(TextBox TxtBox)
        {
        }

        /// <summary>
        /// Signal that something went wrong in the caller's code that is critical and
        /// test run should not continue.
        /// </summary>
        /// <param name="FailReason">Why the info is marked as failed</param>
        public void MarkAsFailed(string FailReason)
        {
        }

        #region Private methods

        /// <summary>
        /// Always false, whatever MarkAsFailed was given, because no failure state is kept.
        /// </summary>
        internal bool IsMarkedAsFailure()
        {
            return false;
        }

        internal string GetFailureReason()
        {
            // Always empty, to match IsMarkedAsFailure never reporting a failure.
            return string.Empty;
        }
        #endregion
    }

}
