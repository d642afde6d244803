/*
 * Holds a scene's layers, effects and named reference objects for the scene manager. The named
 * objects are looked up by name on first access and cached. Start records each layer's starting
 * position, falls back to a named intro animation, holds the start effect stopped and registers
 * this component with the scene manager. PlayStartEffect later starts that effect.
 */
using UnityEngine;
using System;

/// <summary>
/// Pairs a layer object with a parallax value set in the inspector.
/// </summary>
[Serializable]
public class SceneLayerDefinition {
	
	public GameObject LayerObject;
	public float ParallaxRelation;
}

[Serializable]
public class SceneCollisionDefinition {

	public GameObject GeneralObjects;
	public GameObject DestructibleObjects;
}

/// <summary>
/// Scene control Component.
/// </summary>
[AddComponentMenu("DRALAVIACore/SceneControl")]
public class CSceneControl : MonoBehaviour {
	
	public SceneLayerDefinition[] SceneLayers;
	/// <summary>
	/// Start fills this with one world position per SceneLayers entry, at the same index. Entries
	/// with a missing layer or object stay Vector3.zero. The array stays null before Start runs or
	/// when SceneLayers is null.
	/// </summary>
	private Vector3[] m_SceneLayerOriginalPositions;
	public Vector3 MainLayerPosition = Vector3.zero;
	public Vector3[] SceneLayerOriginalPositions{ get { return m_SceneLayerOriginalPositions; } }
	
	public GameObject[] HighPrioEffects;
	public GameObject[] NormalPrioEffects;
	public GameObject[] LowPrioEffects;
	
	public Animation[] IntroAnimations;	// animations introducing the scenario when it's loading
	[HideInInspector]
	public GameObject FortressLeft;	// color randomized fortress on the player side
	[HideInInspector]
	public GameObject FortressRight;	// color randomized fortress on the enemy side
	
	public SceneCollisionDefinition[] ForegroundScenarios;
	
	public GameObject StartEffect;	// first effect on start of battle
	protected ParticleSystem StartParticleSystem;
	
	public GameObject ForegroundObject;
	
	private GameObject m_PlayerFortressPositions = null;
	public GameObject PlayerFortressPositions
	{
		get
		{
			// The object is found by name only while the cache is null, so a failed lookup is
			// retried on every access. The getters below work the same way.
			if(m_PlayerFortressPositions == null)
			{
				m_PlayerFortressPositions = GameObject.Find("PlayerPositions");
			}
			return m_PlayerFortressPositions;
		}
	}
	
	private GameObject m_EnemyFortressPositions = null;
	public GameObject EnemyFortressPositions
	{
		get
		{
			if(m_EnemyFortressPositions == null)
			{
				m_EnemyFortressPositions = GameObject.Find("EnemyPositions");
			}
			return m_EnemyFortressPositions;
		}
	}
	
	private GameObject m_LeftBottom = null;
	public GameObject LeftBottom
	{
		get
		{
			if(m_LeftBottom == null)
			{
				
				m_LeftBottom = GameObject.Find("LeftBottom");
			}
			return m_LeftBottom;
		}
	}
	
	private GameObject m_RightTop = null;
	public GameObject RightTop
	{
		get
		{
			if(m_RightTop == null)
			{
				m_RightTop = GameObject.Find("RightTop");
			}
			return m_RightTop;
		}
	}
	
	private GameObject m_InteractiveObjects = null;
	public GameObject InteractiveObjects
	{
		get
		{
			if(m_InteractiveObjects == null)
			{
				m_InteractiveObjects = GameObject.Find("LevelDecoration");
			}
			return m_InteractiveObjects;
		}
	}
	
	private GameObject m_CustomSceneLayers = null;
	public GameObject CustomSceneLayersObject
	{
		get
		{
			if(m_CustomSceneLayers == null)
			{
				m_CustomSceneLayers = GameObject.Find("LevelSettings");
			}
			return m_CustomSceneLayers;
		}
	}
	
	// new compound based parallax scrolling
	protected virtual void Start()
	{
		if(SceneLayers != null)
		{
			m_SceneLayerOriginalPositions = new Vector3[SceneLayers.Length];
			for(int i = 0; i < SceneLayers.Length; ++i)
			{
				if(SceneLayers[i] != null && SceneLayers[i].LayerObject != null)
				{
					m_SceneLayerOriginalPositions[i] = SceneLayers[i].LayerObject.transform.position;
				}
			}
		}
		
		// Swapping null for an empty array lets the name lookup below also cover a missing array.
		if(IntroAnimations == null)
		{
			IntroAnimations = new Animation[0];
		}
		
		// set intro animation by name if the array is empty
		if(IntroAnimations != null && IntroAnimations.Length == 0)
		{
			// IntroAnimation is tried before LoadingIntro. The array is filled only when the
			// object found carries an Animation.
			var introObject = GameObject.Find("IntroAnimation");
			if(introObject == null) introObject = GameObject.Find("LoadingIntro");
			if(introObject != null)
			{
				var anim = introObject.GetComponent<Animation>();
				if(anim != null){
					IntroAnimations = new Animation[1];
					IntroAnimations[0] = anim;
				}
			}
		}
		
		// init effect
		if(StartEffect != null)
		{
			// The effect is stopped here so that it plays only when PlayStartEffect is called.
			StartParticleSystem = StartEffect.GetComponentInChildren<ParticleSystem>();
			StartParticleSystem.Stop();
		}
		
		// This component becomes the scene manager's SceneControl only when a manager instance
		// exists.
		if(CSceneManager.Instance != null)
			CSceneManager.Instance.SceneControl = this;
	}
	
	/// <summary>
	/// Does nothing when no start effect was set or Start has not yet run.
	/// </summary>
	public void PlayStartEffect(){
		if(StartParticleSystem != null)
			StartParticleSystem.Play();
	}
}
