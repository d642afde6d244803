using UnityEngine;

/// <summary>
/// Creator class to create everything.
/// </summary>
public class CGuiCreator
{
    /// <summary>
    /// Creates the text component.
    /// </summary>
    /// <param name="parent">Parent.</param>
    public static void CreateTextComponent(GameObject parent)
    {
        // Adds the component only when it is missing, so calling this twice never stacks a second
        // CGuiTextComponent.
        var text = parent.GetComponent<CGuiTextComponent>(); 
        if (text == null)
            parent.AddComponent <CGuiTextComponent>();
    }

    /// <summary>
    /// Creates a new gui screen object.
    /// </summary>
    /// <returns>The gui screen.</returns>
    /// <param name="parent">Parent. Usually leave this empty if you want your screen.</param>
    public static GameObject CreateGuiScreen(GameObject parent)
    {
        // With a null parent the screen is created at the scene root.
        var go = new GameObject("GuiScreen");
        if ( (parent != null) && (go != null) )
            go.transform.parent = parent.transform;

        go.AddComponent<Camera>();
        var guiCam = go.GetComponent<Camera>();
        guiCam.isOrthoGraphic = true;
        // Orthographic size is half the visible height, so 384 shows 768 world units vertically:
        // one unit per pixel at the 768 target height set below.
        guiCam.orthographicSize = CGlobalsBase.GUIOrthoSize;
        // Cameras with a lower depth render first, so this GUI camera draws over them.
        guiCam.depth = 20;

        var goElement = new GameObject("GuiNull");
        goElement.transform.parent = go.transform;
        // A z of 10 keeps the root element in front of the camera's near plane.
        goElement.transform.localPosition = new Vector3(0, 0, 10);
        var ele = goElement.AddComponent<CGuiElement>();
        // A zero size gives this root anchor no extent of its own.
        ele.Size = new Vector3(0, 0, 0);

        go.AddComponent<CGuiScreen>();

        var ppHelper = go.AddComponent<tk2dPixelPerfectHelper>();
        // These values must agree with the orthographic size above; otherwise the helper scales
        // sprites away from one pixel per unit.
        ppHelper.collectionOrthoSize = 1.0f;
        ppHelper.collectionTargetHeight = CGlobalsBase.TargetScreenY;
        ppHelper.targetResolutionHeight = CGlobalsBase.TargetScreenY;

        return go;
    }

    /// <summary>
    /// Changing a transform's parent keeps its world position, so this zeroes the local position to
    /// put the new child on its parent's origin.
    /// </summary>
    public static void ZeroRelativePosition(GameObject go)
    {
        if (go.transform)
            go.transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Creates a new gui element.
    /// </summary>
    /// <param name="parent">Parent.</param>
    public static void CreateGuiElement(GameObject parent)
    {
        var go = new GameObject("GuiElement");
        if ( (parent != null) && (go != null) )
            go.transform.parent = parent.transform;
        // Zeroing must follow parenting; done earlier, the child would keep the world position it
        // had before parenting.
        ZeroRelativePosition(go);
        go.AddComponent<CGuiElement>();
    }

    /// <summary>
    /// Creates a new gui image.
    /// </summary>
    /// <returns>The gui image.</returns>
    /// <param name="parent">Parent.</param>
    public static GameObject CreateGuiImage(GameObject parent)
    {
        var go = new GameObject("GuiImage");
        if ( (parent != null) && (go != null) )
            go.transform.parent = parent.transform;
        ZeroRelativePosition(go);
        go.AddComponent<CGuiImage>();
        return go;
    }

    /// <summary>
    /// Creates a new gui button.
    /// </summary>
    /// <param name="parent">Parent.</param>
    public static void CreateGuiButton(GameObject parent)
    {
        // Returns nothing, so callers have to locate the new button under the parent.
        var go = new GameObject("GuiButton");
        if ( (parent != null) && (go != null) )
            go.transform.parent = parent.transform;
        ZeroRelativePosition(go);
        go.AddComponent<CGuiButton>();
    }

    /// <summary>
    /// Create a product button.
    /// </summary>
    /// <param name="parent">Parent.</param>
    public static void CreateGuiProductButton(GameObject parent)
    {
        var go = new GameObject("GuiProductButton");
        if ( (parent != null) && (go != null) )
            go.transform.parent = parent.transform;
        ZeroRelativePosition(go);
        go.AddComponent<CGuiProductButton>();
    }

    /// <summary>
    /// Create new back button.
    /// </summary>
    /// <param name="parent">Parent.</param>
    public static void CreateGuiBackButton(GameObject parent)
    {
        var go = new GameObject("GuiBackButton");
        if ( (parent != null) && (go != null) )
            go.transform.parent = parent.transform;
        ZeroRelativePosition(go);
        go.AddComponent<CGuiBackButton>();
    }

    /// <summary>
    /// Creates a new gui text box.
    /// </summary>
    /// <returns>The gui text box.</returns>
    /// <param name="parent">Parent.</param>
    public static GameObject CreateGuiTextBox(GameObject parent)
    {
        var go = new GameObject("GuiTextBox");
        if ( (parent != null) && (go != null) )
            go.transform.parent = parent.transform;
        ZeroRelativePosition(go);
        go.AddComponent<CGuiTextBox>();

        return go;
    }

    /// <summary>
    /// Creates gui button group element.
    /// </summary>
    /// <returns>The gui button group.</returns>
    /// <param name="parent">Parent.</param>
    public static GameObject CreateGuiButtonGroup(GameObject parent)
    {
        GameObject go = new GameObject("GuiButtonGroup");
        if ( (parent != null) && (go != null) )
            go.transform.parent = parent.transform;
        ZeroRelativePosition(go);
        go.AddComponent<CGuiButtonGroup>();
        return go;
    }


    /// <summary>
    /// Creates the gui image.
    /// </summary>
    /// <returns>The gui image.</returns>
    /// <param name="parent">Parent.</param>
    public static GameObject CreateGuiImageSliced(GameObject parent)
    {
        var go = new GameObject("GuiImageSliced");
        if ( (parent != null) && (go != null) )
            go.transform.parent = parent.transform;
        ZeroRelativePosition(go);
        go.AddComponent<CGuiImageSliced>();
        return go;
    }
}
