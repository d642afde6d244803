using System;
using UnityEngine;

/// <summary>
/// generates new equipment gameobjects
/// </summary>
class CM3EquipmentspawnGenerator : Generator<GameObject>
{
    GameObject original;

    public CM3EquipmentspawnGenerator(GameObject original)
    {
        this.original = original;
    }

    public override GameObject GenerateObject()
    {
        // Each pooled object is a fresh copy of the static scoreboard item that it will fly back
        // to.
        return CM3EquipmentSpawn.SpawnNewEquipment(original);
    }
}
/// <summary>
/// returns the equipmentspawns the way they should be returned
/// </summary>
class CM3EquipmentspawnReturner : Returner<GameObject>
{
    public override void OnReturn(GameObject obj)
    {
        obj.SetActive(false);
    }
}

/// <summary>
/// a spawn fly through space to your scoreboard
/// </summary>
class CM3EquipmentSpawn : MonoBehaviour
{
    /// <summary>
    /// the position of the static spawn on the scoreboard the object flies to
    /// </summary>
    Vector3 positionToGo;
    /// <summary>
    /// the endscale should be the same as the endscale of the static spawn.
    /// </summary>
    float targetScale;
    /// <summary>
    /// combo number, its set when the gameobject is spawned.
    /// </summary>
    int combo;
    /// <summary>
    /// number of jewels are used to make the specific combo.
    /// </summary>
    public int numberJewelsConnected;

    /// <summary>
    /// holds the objects
    /// </summary>
    public CM3ObjectPool<GameObject> pool;

    // ****************************************

    float distance;
    bool fading;

    SpriteRenderer spriterenderer;

    /// <summary>
    /// the scale is currently reduced based on distance. so we save the scalediff to keep it
    /// </summary>
    float scaleDiff;

    /// <summary>
    /// Spawns a new equipment object, which moves towards @positionToGo with the scale @targetScale
    /// </summary>
    /// <param name="original">original</param>
    /// <returns></returns>
    public static GameObject SpawnNewEquipment(GameObject original)
    {
        // spawn new spawn, add a comp, and give the directions
        var _go = (GameObject)Instantiate(original);
        // AddComponent already returns the component, so the GetComponent call below gets the same
        // instance.
        _go.AddComponent<CM3EquipmentSpawn>();

        CM3EquipmentSpawn _spawn = _go.GetComponent<CM3EquipmentSpawn>();

        // The target is the world position of the original, so the copy flies back onto its static
        // source.
        _spawn.positionToGo = original.transform.position;
        // The combo comes from the first character of the parent name, such as "3Combo"; a parent
        // name that does not start with a digit throws a FormatException.
        _spawn.combo = Int32.Parse(original.transform.parent.name.Substring(0, 1));
        _spawn.transform.parent = GameObject.Find("EquipmentSpawn").transform;
        // lossyScale.x is used, so only uniform scaling is carried over.
        _spawn.targetScale = original.transform.lossyScale.x;

        return _go;
    }

    void Awake()
    {
        GetComponentInChildren<TextMesh>().text = "1";
        spriterenderer = GetComponentInChildren<SpriteRenderer>();
    }

    // ****************************************

    /// <summary>
    /// Should be called each time the gameobject is called again :)
    /// </summary>
    public void Reset()
    {
        // reset all vars
        distance = Vector3.Distance(transform.position, positionToGo);
        // A start scale of 1.5 with a 1.5 parent gives a lossy scale of 2.25; scaleDiff is 2.25
        // minus the target scale.
        transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        // The sizes are captured here, so Reset must run after the object is positioned at its
        // start point, and distance must not be zero or the scale below divides by zero.
        scaleDiff = transform.lossyScale.x - targetScale;

        spriterenderer.color = new Color(1, 1, 1, 0);
        fading = true;
    }

    void Update()
    {
        // while fading the alpha increases and no movement is done
        // after fading we move the gameobject
        if (fading)
        {
            Color _color = spriterenderer.color;

            // The alpha can overshoot 1 by one step before this check stops the fade.
            if(_color.a >= 1.0f)
            {
                fading = false;
                return;
            }

            _color.a += CUtils.DeltaTime * CM3Globals.equipmentFadeInSpeed;
            spriterenderer.color = _color;
            return;
        }

        // default go in
        transform.position = Vector3.MoveTowards(transform.position, positionToGo, CUtils.DeltaTime * CM3Globals.equipmentFlySpeed);

        // if we are gonna make it small... we should approximate it through distance
        float _newDistance = Vector3.Distance(transform.position, positionToGo);
        // The world scale shrinks linearly with the distance left: at half the distance it is
        // targetScale plus half of scaleDiff.
        float _newScale = targetScale + scaleDiff * (_newDistance / distance );
        transform.localScale = new Vector3(_newScale, _newScale, _newScale) / transform.parent.lossyScale.x;

        // once we reach our goal count it and go back to the pool
        if (_newDistance < 0.001f)
        {
            // The item number comes from the first character of the object's own name, which the
            // clone takes from the original's name.
            CM3GameProgressManager.Instance.IncreaseEquipment(combo, Int32.Parse(name.Substring(0, 1)), numberJewelsConnected);
            ReturnToPool();
        }
    }

    /// <summary>
    /// returns the key/value-pair to the pool :)
    /// </summary>
    void ReturnToPool()
    {
        pool.ReturnObject(gameObject);
    }
}
