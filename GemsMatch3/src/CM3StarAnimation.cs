using UnityEngine;

/// <summary>
/// star animation when you spawn a ring or something
/// </summary>
class CM3StarAnimation : MonoBehaviour
{
    /// <summary>
    /// time present on the scene
    /// </summary>
    float timeActive = 0.0f;

    /// <summary>
    /// outsourcing the pooling
    /// </summary>
    public static CM3ObjectPool<GameObject> pool;
    public static void InitPool() 
    {
        // InitPool must run before any star is returned, because Update calls the static pool.
        pool = new CM3ObjectPool<GameObject>(new GameObjectGenerator(
            Resources.Load<GameObject>("Prefabs/Items/StarAnimation")));
        pool.returner = new CM3StarAnimationReturner();
    }
    /// <summary>
    /// return starts as they should
    /// </summary>
    class CM3StarAnimationReturner : Returner<GameObject>
    {
        public override void OnReturn(GameObject obj)
        {
            obj.SetActive(false);
        }   
    }
    // ****************************************

    void Update()
    {
        timeActive += CUtils.DeltaTime;
        // Scale rises from 0 to 1 in 1/(2*speed) seconds and falls back over the same time; with
        // speed 1 it peaks at 0.5 s and ends at 1 s.
        float _scale = timeActive / (1.0f / (CM3Globals.equipmentStarAnimationSpeed * 2.0f));
        
        // 0 - 1.0 - 0.0
        if (_scale > 1.0f) 
            _scale = 2.0f - _scale;

        // last frame (we maybe skip it)
        if (_scale < 0.0f)
        {
            // No return follows, so the scale below is still set to a negative value for this last
            // frame.
            pool.ReturnObject(this.gameObject);
        }

        transform.localScale = new Vector3(_scale, _scale, _scale);
    }


    /// <summary>
    /// resets the star but not the gameobject. this should be used if its pulled back out of the pool :)
    /// </summary>
    public void Reset()
    {
        timeActive = 0.0f;
        transform.localScale = Vector3.zero;
    }
}
