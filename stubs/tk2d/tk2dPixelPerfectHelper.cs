// Stands in for the 2D Toolkit (tk2d) plug-in: the pixel-perfect helper on a camera. It holds the
// values it is given; there is no renderer to scale.
using UnityEngine;

public class tk2dPixelPerfectHelper : MonoBehaviour
{
    public float collectionOrthoSize;
    public float collectionTargetHeight;
    public float targetResolutionHeight;
}
