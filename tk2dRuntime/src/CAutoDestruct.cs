using UnityEngine;

/// <summary>
/// Destroys its GameObject once LifeTime has run out and no tk2d sprite animation or legacy
/// Animation on it or its children is still playing.
/// </summary>
public class CAutoDestruct : MonoBehaviour {

    public float LifeTime;
    public tk2dAnimatedSprite[] spriteAnimations= null;
    public Animation[] Animations=null;

    void Awake()
    {
        //Get liftime of particle prefab if 0
        if (LifeTime == 0)
        {
            // A LifeTime of exactly 0 is replaced by the total particle lifetime found on this
            // object.
            LifeTime = CUnityUtils.ParticleGetTotalLifeTime(gameObject);
        }
        if (spriteAnimations == null) spriteAnimations = GetComponentsInChildren<tk2dAnimatedSprite>();
        if (Animations == null) Animations = GetComponentsInChildren<Animation>();
    }
	// Update is called once per frame
	void Update () 
    {
        // Counting stops below zero, so a negative LifeTime means destroy as soon as nothing is
        // playing.
        if(LifeTime>=0)LifeTime -= Time.deltaTime; 
        //Check if Lifetime is elapsed and nothing is playing anymomore, if yes then destroy the game object
        if (LifeTime < 0 && !IsPlaying())
        {
            Destroy(gameObject);
        }
	}

    bool IsPlaying()
    {
        bool isplaying = false;
        if (spriteAnimations!=null)
        {
            foreach (tk2dAnimatedSprite spranim in spriteAnimations)
            { 
             if(spranim.Playing)isplaying=true;
            }
        }
        if (Animations!=null)
        {
            //legacy animation system
            foreach (Animation anim in Animations)
            { 
             if(anim.isPlaying)isplaying=true;
            }

        }


        return isplaying;
    }
}
