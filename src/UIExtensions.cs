using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// UIExtensions is a helper class to translate screen pixel coordinates into UI coordinates
/// </summary>
public static class UIExtensions {
    /// <summary>
    /// Returns the screen pixel coordinates of the 3D world position seen by your camera
    /// </summary>
    /// <param name="worldspaceCamera">This is the camera your 3D world is rendering with</param>
    /// <param name="uiCamera">This is the camera which renders your UI</param>
    /// <param name="displayingUIElement">This is the RectTransform of the UI element laid on top of the 3D world to show that you zoomed into the given coordinates</param>
    public static Vector2 WorldPositionToScreenPixels(this Transform transform, Camera worldspaceCamera, Camera uiCamera, RectTransform displayingUIElement)
    {
        return WorldPositionToScreenPixels(transform.position, worldspaceCamera, uiCamera, displayingUIElement);
    }

    public static Vector2 WorldPositionToScreenPixels(this Vector3 worldPoint, Camera worldspaceCamera, Camera uiCamera, RectTransform displayingUIElement)
    {
        //Get the 4 corners of the Rect transform
        Vector3[] corners = new Vector3[4];
        // GetWorldCorners needs an array of exactly four entries.
        displayingUIElement.GetWorldCorners(corners);

        //Figure out the minimum and maximum x and y positions
        Vector3 minPos = new Vector3(corners.Min(o => o.x), corners.Min(o => o.y));
        Vector3 maxPos = new Vector3(corners.Max(o => o.x), corners.Max(o => o.y));

        //Convert those world positions into screen space points we can render to but the UI camera
        minPos = uiCamera.WorldToScreenPoint(minPos);
        maxPos = uiCamera.WorldToScreenPoint(maxPos);

        //Get the screen position of the 3D object with the extra UI displaying
        Vector3 resultPos = worldspaceCamera.WorldToScreenPoint(worldPoint);

        //Normalize it
        var x = Utils.ScaleValue(resultPos.x, 0, worldspaceCamera.pixelWidth, 0, 1);
        var y = Utils.ScaleValue(resultPos.y, 0, worldspaceCamera.pixelHeight, 0, 1);

        //Apply it to our UI. Indexed at 0 in both dimensions
        var xScaled = Utils.ScaleValue(x, 0, 1, minPos.x, maxPos.x);
        // Flips y so the result counts from the top of the screen, which the Transform overload of
        // MoveToScreenPixelPosition flips back.
        var yScaled = Screen.height - Utils.ScaleValue(y, 0, 1, minPos.y, maxPos.y);//been using WorldToScreenPoint, this breaks the y
        //If you need the UI element to be slightly offset, add / remove from the final value here
        return new Vector2(xScaled, yScaled);
    }

    /// <summary>
    /// Scales a 2D point on the device screen to the space of a UI canvas
    /// </summary>
    /// <param name="screenPixelPoint">An x and y screen coordinate</param>
    /// <param name="uiCanvas">The canvas you're placing the point on</param>
    public static Vector2 ScreenPixelPositionToUI(this Vector2 screenPixelPoint, Canvas uiCanvas)
    {
        var rectTransform = uiCanvas.GetComponent<RectTransform>();

        //The rectangle describing this UI element
        var canvasRect = rectTransform.rect;

        //Scaled to the currently active UI scale
        var xPosition = Utils.ScaleValue(screenPixelPoint.x, 0, Screen.width, canvasRect.xMin, canvasRect.xMax);
        // Output range runs from yMax to yMin, so screen y 0 maps to the canvas top; with
        // Screen.height 1000 and a rect from -500 to 500, y 250 gives 250.
        var yPosition = Utils.ScaleValue(screenPixelPoint.y, 0, Screen.height, canvasRect.yMax, canvasRect.yMin);
        return new Vector2(xPosition, yPosition);
    }

    /// <summary>
    /// Places a RectTransform on a UI canvas so that its sitting at the specified pixel
    /// </summary>
    /// <param name="transform">The transform to move</param>
    /// <param name="uiCanvas">The canvas that is overlaying the 3D scene</param>
    /// <param name="screenPixels">The screen pixel coordinates to move the UI element to</param>
    public static void MoveToScreenPixelPosition(this RectTransform transform, Canvas uiCanvas, Vector2 screenPixels)
    {
        var canvasSpacePos = ScreenPixelPositionToUI(screenPixels, uiCanvas);

        // Assigns canvas-rect coordinates as an anchored position, so the result matches only when
        // anchors and pivot sit where the canvas rect is measured from.
        transform.anchoredPosition = canvasSpacePos;
    }

    /// <summary>
    /// Places a normal (world space) transform in our 3D scene so that its sitting at the specified pixel
    /// </summary>
    /// <param name="transform">The transform to move</param>
    /// <param name="screenPixelCoord">The screen pixel coordinates to move the UI element to</param>
    /// <param name="depthFromCameraDistance">
    /// The depth in the scene to stick this object at. 
    /// This will place the object the exact x and y of the pixel coordinate so you don't need to worry about that
    /// </param>
    public static void MoveToScreenPixelPosition(this Transform transform, Vector2 screenPixelCoord, Camera camera3D, float depthFromCameraDistance = -1f)
    {
        // Input counts y from the top, while ScreenPointToRay counts from the bottom.
        screenPixelCoord.y = Screen.height - screenPixelCoord.y;//have to do this here as our normal projection doesn't deal with the y axis properly
        var ray = camera3D.ScreenPointToRay(screenPixelCoord);

        // Any negative depth keeps the object's current distance from the camera.
        if (depthFromCameraDistance < 0f)
        {
            depthFromCameraDistance = Vector3.Distance(camera3D.transform.position, transform.position);
        }

        //set its position
        transform.position = ray.origin + ray.direction * depthFromCameraDistance;
    }
}
