/*
 * Object generator that creates each new object as a fresh clone of the template passed to its
 * constructor.
 */
using UnityEngine;

class GameObjectGenerator : Generator<GameObject>
{
    /// <summary>
    /// go which is instantied
    /// </summary>
    GameObject go;

    public GameObjectGenerator(GameObject toInstantiate)
    {
        go = toInstantiate;
    }

    public override GameObject GenerateObject()
    {
        return (GameObject)Object.Instantiate(go);
    }
}
