using UnityEngine;

// This script enables to control effect
[AddComponentMenu("DRALAVIAEffects/EffectControl")]
public class CEffectControl : MonoBehaviour {

	// list effect that you want to start
	public GameObject[] EffectObjects;
	
	// Specified if you're using a child object or not
	public bool ChildObject;
	
	/// Prepares and hides the effects
	protected virtual void Start()
	{
		// init effect
		for( int n = 0; n< EffectObjects.Length; n++ )
		{
			// Children are briefly activated to collect their particle systems, then hidden again.
			ParticleSystem[] particles = GetParticleSystem( EffectObjects[n] );
			if( particles != null )
			{
				for ( int i = 0; i < particles.Length; i++ )
				{
					particles[i].playOnAwake = true;
				}
			}
			
			// hidden effect
			if (ChildObject) EffectObjects[n].SetActiveRecursively(false);
			else EffectObjects[n].active = false;
		}
	}

	/// Starts a copy of the effect at the given index
	/// <param name="_idx">Index of the effect to start</param>	
	public virtual void StartEffect( int _idx )
	{
		// check effect
		if (EffectObjects != null && EffectObjects.Length > 0)
		{
			// Out-of-range indices are clamped, so -3 starts effect 0 and 99 with five effects
			// starts effect 4.
			if (_idx >= EffectObjects.Length) _idx = EffectObjects.Length - 1;
			if (_idx < 0) _idx = 0;
			
			// duplicate effect object
			GameObject go = DuplicateEffect( EffectObjects[ _idx ] );
			
			// show duplicated object
			SetGameObjectActive( go, true );
		}
	}
	
	/// Duplicates an effect object that destroys itself when its lifetime ends
	/// <param name="_object">GameObject want to duplicate</param>	
	/// <returns>GameObject duplicated from input</returns>	
	protected virtual GameObject DuplicateEffect( GameObject _object )
	{
		GameObject go = null;
		if (EffectObjects != null)
		{
			// duplicate effect
			go = (GameObject)Instantiate( _object, _object.transform.position, _object.transform.rotation );
			// The copy is kept hidden until it is parented and timed; the caller turns it on.
			SetGameObjectActive( go, false );
			
			// attach to parent
			go.transform.parent = _object.transform.parent;
			
			// get total lifetime
			float lifeTime = GetTotalLifeTime( _object );
			// Effects with no particle systems get no auto-destruct and persist.
			if( lifeTime > 0 )
			{
				// auto destruct when life time end
				CAutoDestruct ad = go.AddComponent<CAutoDestruct>();
				ad.LifeTime = lifeTime;
			}
		}
		return go;
	}
	
	/// Turns a game object on or off
	/// <param name="_object">GameObject that want to make turn on/off</param>	
	/// <param name="_value">Turn on/off game object</param>	
	protected virtual void SetGameObjectActive( GameObject _object, bool _value )
	{
		if (ChildObject) _object.SetActiveRecursively( _value );
		else _object.active = _value;
	}
	
	/// Get particle component
	/// <param name="_object">GameObject that want to get particle</param>	
	/// <returns>ParticleSystem Found</returns>	
	protected virtual ParticleSystem[] GetParticleSystem( GameObject _object )
	{
		ParticleSystem[] particles = null;
        // Null yields a null array, which callers check for.
        if( _object )
		{
			if( ChildObject == false )
            {
                particles = _object.GetComponents<ParticleSystem>();
            }
			else
			{
                // Activation is needed here because inactive children are not returned by
                // GetComponentsInChildren.
                _object.SetActiveRecursively( true );

				// find in component
                ParticleSystem gameObjectParticles = _object.GetComponent<ParticleSystem>();
                ParticleSystem[] childrenParticles = _object.GetComponentsInChildren< ParticleSystem >();

                int numChildren = 0;
                // The object's own system is counted separately in case it is not among the
                // children results.
                if( gameObjectParticles ) numChildren++;
                if( childrenParticles != null ) numChildren += childrenParticles.Length;

                particles       = new ParticleSystem[ numChildren ];
                int idxChild    = 0;

                if( gameObjectParticles )
                {
                    particles[ 0 ] = gameObjectParticles;
                    idxChild++;
                }

                for (int i = 0; i < childrenParticles.Length; i++)
                {
                    particles[ idxChild ] = childrenParticles[ i ];
                    idxChild++;
                }

                // Leaves the whole hierarchy inactive whatever its state before.
                _object.SetActiveRecursively( false );
			}
		}
		return particles;
	}
	
	/// Get life time of effect
	/// <param name="_object">GameObject that want to get life</param>	
	/// <returns>life time of effect</returns>
	protected virtual float GetTotalLifeTime( GameObject _object )
	{
		// Properties
		float ParticleLifeTime = 0.0f;

		float Durations;

		// Get durations
		ParticleSystem[] particles = GetParticleSystem( _object );
		if( particles != null )
		{
			for ( int i = 0; i < particles.Length; i++ )
			{
				// Longest emission plus particle lifetime, e.g. duration 2 and startLifetime 1.5
				// gives 3.5 seconds.
				Durations = particles[i].duration + particles[i].startLifetime;
				if( Durations > ParticleLifeTime ) ParticleLifeTime = Durations;
            }
		}
		return ParticleLifeTime;
	}
}
