/*
 * Right-clicking over this object's collider opens the option dialog.
 */
using UnityEngine;

class CM3RightClickOpenOptionMenu : MonoBehaviour {


    void OnMouseOver()
    {
        if(Input.GetMouseButtonDown(1))
            CM3OptionManager.Instance.OpenOptionDialog();
    }

}
