/*
 * Keeps the GameObject carrying this component alive across scene loads.
 */
using UnityEngine;

[AddComponentMenu("DRALAVIACore/CDontDestroyOnLoad")]
public class CDontDestroyOnLoad : MonoBehaviour 
{
    public void Awake()
    {
        DontDestroyOnLoad(this);
    }
}
