/*
 * Builds a slash-separated hierarchy path for a GameObject by collecting names from the object up
 * through its parents, then reversing them: Hand under Arm under Root gives "Root/Arm/Hand".
 */
using System.Collections.Generic;
using UnityEngine;

public static class KGFGlobals
{
    public static string GetObjectPath(GameObject theObject)
    {
        List<string> aNameList = new List<string>();
        Transform aCurrentTransform = theObject.transform;
        do
        {
            aNameList.Add(aCurrentTransform.name);
            aCurrentTransform = aCurrentTransform.parent;
        } while (aCurrentTransform != null);

        aNameList.Reverse();
        return string.Join("/", aNameList.ToArray());
    }
}
