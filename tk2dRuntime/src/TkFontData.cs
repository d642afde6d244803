using UnityEngine;

#pragma warning disable 1591

/// <summary>
/// Serializable lets Unity store these fields wherever the class appears in serialized data.
/// </summary>
[System.Serializable]
public class tk2dFontChar {
	public Vector3 p0, p1;
	public Vector3 uv0, uv1;
	public Vector2[] gradientUv;
	public float advance;
	public bool flipped = false; // check this for flipping uv coordinates, only necessary for backwards compatibility
}

[System.Serializable]
public class tk2dFontKerning {
	public int c0, c1;
	public float amount;
}

#pragma warning restore 1591
