using UnityEngine;

class CM3RightClickOpenOptionMenu : MonoBehaviour {


    void OnMouseOver()
    {
        // The menu opens on every frame the right button is held over this collider, not only once
        // per click.
        if(Input.GetMouseButton(1))
            CM3OptionManager.Instance.OpenOptionDialog();
    }

}
