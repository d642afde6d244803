/*
 * Adds a public integer productId to the standard button behaviour.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CGuiProductButton : CGuiButton
{
  public int productId;
}
