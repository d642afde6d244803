/*
 * Gathers the material of every child renderer at start and later writes an eased alpha into each
 * material's _ColorFactor colour. The base class supplies the fade position, stepping it every
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class CFadeInComponentAlpha : CFadeInComponentBase {
	
	List<Material> m_Materials = new List<Material>();
	
	public override void OnStart () {
		// get all render materials
		Renderer[] allRenderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in allRenderers)
		{
			Material material = renderer.material;
			if(material != null)
				m_Materials.Add(renderer.material);
		}
	}

	public override void FadeDirect(float _fPos) {
		// set alpha values directly on all materials
		float fSinusPos = (Mathf.PI * 0.5f) + _fPos * Mathf.PI;
		fSinusPos = Mathf.Sin(fSinusPos) * -0.5f + 0.5f;
		
		Color color = Color.white;

		for(int i = 0; i < m_Materials.Count; ++i)
		{
			color = m_Materials[i].GetColor("_ColorFactor");
			color.a = fSinusPos;
			m_Materials[i].SetColor("_ColorFactor", color);
		}
	}
}
