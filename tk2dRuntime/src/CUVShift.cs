/*
 * While Animated, scrolls the material's main texture against Speed. The offset is applied every
 * frame, and it goes back to zero once either axis passes -100.
 */
using UnityEngine;

public class CUVShift : MonoBehaviour
{
  public bool Animated = false;
  public Vector2 Speed;
  public Vector2 TexOffset = Vector2.zero;
  
	void Update ()
  {
    if (Animated)
    {
      TexOffset -= Speed * Time.deltaTime;  
      
      if (TexOffset.x < -100 || TexOffset.y < -100)
      {
        TexOffset = Vector2.zero;
      }  
    }   
    
    renderer.material.SetTextureOffset ("_MainTex", TexOffset);    
  }
  
  public void Reset ()
  {
    Animated = false;
    Speed = Vector2.zero;
    TexOffset = Vector2.zero;
  }
}
