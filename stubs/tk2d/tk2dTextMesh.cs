// Stands in for the 2D Toolkit (tk2d) plug-in, in the project's customised version: the text mesh.
// A renderer plug-in, so the stand-in holds the text and its settings and builds no mesh. Having no
// glyphs, it measures text as a grid of cells: each character half a line height wide.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField]
    private string _text = "";
    [SerializeField]
    private Color _color = Color.white;
    [SerializeField]
    private Vector3 _scale = Vector3.one;
    [SerializeField]
    private tk2dFontData _font;
    [SerializeField]
    private TextAnchor _anchor = TextAnchor.LowerLeft;
    [SerializeField]
    private int _maxChars = -1;

    /// <summary>
    /// Set when maxChars is a deliberate limit (customised tk2d).
    /// </summary>
    public bool charsLimited = false;

    private Vector3 _anchorOffset = Vector3.zero;
    private Vector2 _textArea = Vector2.zero;

    public string text
    {
        get { return _text; }
        set { _text = value; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public tk2dFontData font
    {
        get { return _font; }
        set { _font = value; }
    }

    public TextAnchor anchor
    {
        get { return _anchor; }
        set { _anchor = value; }
    }

    /// <summary>
    /// Most characters shown; negative for no limit.
    /// </summary>
    public int maxChars
    {
        get { return _maxChars; }
        set { _maxChars = value; }
    }

    public Vector3 AnchorOffset
    {
        get { return _anchorOffset; }
        set { _anchorOffset = value; }
    }

    /// <summary>
    /// The area the text is laid out in (customised tk2d).
    /// </summary>
    public Vector2 TextArea
    {
        get { return _textArea; }
        set { _textArea = value; }
    }

    /// <summary>
    /// A tk2d text mesh always has a mesh filter and a mesh renderer beside it.
    /// </summary>
    void Awake()
    {
        if (GetComponent<MeshFilter>() == null)
            gameObject.AddComponent<MeshFilter>();
        if (GetComponent<MeshRenderer>() == null)
            gameObject.AddComponent<MeshRenderer>();
    }

    /// <summary>
    /// Builds the mesh in tk2d; nothing to build here.
    /// </summary>
    public void Init(bool forceBuild)
    {
    }

    /// <summary>
    /// Commits text and settings to the mesh in tk2d; nothing to build here.
    /// </summary>
    public void Commit()
    {
    }

    /// <summary>
    /// Width and height of the string as this mesh would lay it out, in local units (times scale).
    /// With ignoreMaxChars false only the first maxChars characters count, as only those are shown.
    /// </summary>
    public Vector2 GetMeshDimensionsForString(string str, bool ignoreMaxChars)
    {
        if (str == null)
            return Vector2.zero;
        if (!ignoreMaxChars && _maxChars >= 0 && str.Length > _maxChars)
            str = str.Substring(0, _maxChars);

        string[] lines = str.Split('\n');
        int longest = 0;
        foreach (string line in lines)
            if (line.Length > longest)
                longest = line.Length;

        float lineHeight = (_font != null) ? _font.lineHeight : 1.0f;
        return new Vector2(longest * lineHeight * 0.5f * _scale.x, lines.Length * lineHeight * _scale.y);
    }
}
