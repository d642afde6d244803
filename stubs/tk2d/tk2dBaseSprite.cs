// Stands in for the 2D Toolkit (tk2d) plug-in, in the project's customised version: the base of
// its sprites. A renderer plug-in, so the stand-in only holds the sprite's values; it builds no
// mesh and draws nothing.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    public tk2dSpriteCollectionData collection;
    public int spriteId = 0;

    [SerializeField]
    private Color _color = Color.white;
    [SerializeField]
    private Vector3 _scale = Vector3.one;
    [SerializeField]
    private Vector3 _anchorOffset = Vector3.zero;

    private Mesh _mesh;

    public Color color
    {
        get { return _color; }
        set { _color = value; UpdateColors(); }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; UpdateVertices(); }
    }

    /// <summary>
    /// Offset of the sprite's vertices from its transform (customised tk2d).
    /// </summary>
    public Vector3 AnchorOffset
    {
        get { return _anchorOffset; }
        set { _anchorOffset = value; }
    }

    public Mesh Mesh
    {
        get { return _mesh; }
        set { _mesh = value; }
    }

    /// <summary>
    /// A tk2d sprite always has a mesh filter and a mesh renderer beside it.
    /// </summary>
    protected virtual void Awake()
    {
        if (GetComponent<MeshFilter>() == null)
            gameObject.AddComponent<MeshFilter>();
        if (GetComponent<MeshRenderer>() == null)
            gameObject.AddComponent<MeshRenderer>();
    }

    /// <summary>
    /// Rebuilds the mesh vertices in tk2d; no mesh is built here.
    /// </summary>
    public virtual void UpdateVertices()
    {
    }

    /// <summary>
    /// Rewrites the mesh colours in tk2d; no mesh is built here.
    /// </summary>
    public virtual void UpdateColors()
    {
    }
}
