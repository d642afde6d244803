/*
 * Keeps one lazily created registry of manager objects in the order they were added, and drives
 * their lifecycle. The first read of Instance builds the registry and, while playing, a helper
 * GameObject whose component forwards the engine's Update, LateUpdate and quit callbacks back
 * here. AddManager builds a manager, names it, attaches an editor type found by reflection,
 * appends it and then calls its OnAddManager. Lookups scan the list for the first match by type
 * and optional name. Each frame every manager is updated in list order over a snapshot, and
 * shutdown removes managers from last to first.
 */
using UnityEngine;
using System.Collections.Generic;

public class CDralaviaMasterManager
{
#region Properties
    /// <summary>
    /// Stays null until the first read of Instance and is never reset by the code shown.
    /// </summary>
    protected static CDralaviaMasterManager instance = null;

    public static CDralaviaMasterManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CDralaviaMasterManager();
                // Runs after the field is assigned, so later reads of Instance from the updater's
                // callbacks get this same object instead of building another.
                CreateUpdater();
            }
            return instance;
        }
    }

    /// <summary>
    /// List order is insertion order: update calls follow it, and DestroyAllManagers walks it in
    /// reverse.
    /// </summary>
    private LinkedList<CDralaviaManagerBase> m_Managers = new LinkedList<CDralaviaManagerBase>();
    public LinkedList<CDralaviaManagerBase> Managers
    {
        set { m_Managers = value; }
        get { return m_Managers; }
    }
#endregion

    ~CDralaviaMasterManager()
    {
    }

    public void OnApplicationQuit()
    {
        DestroyAllManagers();
    }

    static private void CreateUpdater()
    {
        // Outside play mode no updater is created, so nothing calls OnUpdate or OnLateUpdate for
        // this registry.
        if (GameObject.Find("MasterManagerUpdater") == null && Application.isPlaying)
        {
            GameObject updateObj = new GameObject(CUtils.GetSystemStringPrefix("MasterManagerUpdater"));
            updateObj.AddComponent<CDralaviaMasterManagerUpdater>();
        }
    }

    /// <summary>
    /// Built once on the first editor lookup and shared by every instance; as a list of pairs it
    /// keeps duplicate subjects, and the earliest entry wins in the search.
    /// </summary>
    static private List<KeyValuePair<System.Type, System.Type>> m_EditorEntryCache = null; // Type of subject -> Type of editor class

    public T AddManager<T>(string aManagerName) where T : CDralaviaManagerBase, new()
    {
        UnityEngine.Profiler.BeginSample("Adding manager " + aManagerName);
        T newManager = new T();
        CDralaviaDebug.Log("Adding manager: " + newManager + " as \"" + aManagerName + "\"");
        newManager.Name = aManagerName;
        // Null when not running in the editor or when no attributed editor names this exact type.
        newManager.m_EditorType = SearchCustomEditorType(newManager.GetType());
        m_Managers.AddLast(newManager);
        // Called only after the manager is in the list, so OnAddManager can already find it, and
        // the managers added before it, through Get.
        newManager.OnAddManager();
        UnityEngine.Profiler.EndSample();
        return newManager;
    }

    public CDralaviaManagerBase Get(string aManagerName)
    {
        if (aManagerName == null) { CDralaviaDebug.LogError("CDralaviaMasterManager::Get() invalid parameter!"); }
        return Get<CDralaviaManagerBase>(aManagerName);
    }

    public T Get<T>() where T : CDralaviaManagerBase
    {
        return Get<T>(null);
    }

    /// <summary>
    /// Returns the first manager in list order that can be cast to T; a null name lets the type
    /// alone decide. Names need not be unique: with managers "A" and "B" both of type T,
    /// Get&lt;T&gt;() returns "A" and Get&lt;T&gt;("B") skips "A" because its name does not match.
    /// Returns null when nothing matches.
    /// </summary>
    public T Get<T>(string aManagerName) where T : CDralaviaManagerBase
    {
        foreach (CDralaviaManagerBase manager in m_Managers)
        {
            if (manager as T != null)
            {
                if (aManagerName == null)
                    return manager as T;
                if (manager.Name == aManagerName)
                    return manager as T;
            }
        }
        return default(T);
    }

    public bool RemoveManager(string aManagerName)
    {
        foreach (CDralaviaManagerBase manager in m_Managers)
        {
            if (manager.Name == aManagerName)
            {
                CDralaviaDebug.Log("Removing manager: \"" + manager.Name + "\"");
                // The hook runs while the manager is still listed; the method returns right after
                // Remove, so the foreach never advances over the changed list.
                manager.OnRemoveManager();
                m_Managers.Remove(manager);
                return true;
            }
        }
        return false;
    }

    public void DestroyAllManagers()
    {
        // Each OnRemoveManager runs while its manager is still the last node, so teardown goes in
        // reverse of the order of adding, and an empty list ends the loop at once.
        while (m_Managers.Last != null)
        {
            m_Managers.Last.Value.OnRemoveManager();
            m_Managers.RemoveLast();
        }
    }

    public void OnUpdate()
    {
        // Measured once per frame and handed unchanged to every manager.
        float timeElapsed = CUtils.UpdateTimer();
        UpdateCopy(m_Managers, timeElapsed);
    }

    public void OnLateUpdate()
    {
        LateUpdateCopy(m_Managers);
    }

    private void UpdateCopy(LinkedList<CDralaviaManagerBase> managers, float timeElapsed)
    {
        if (managers != null)
        {
            // Managers may add or remove managers while being updated without breaking this loop;
            // one removed mid-frame still gets this frame's call, and one added mid-frame is first
            // updated on the next frame.
            LinkedList<CDralaviaManagerBase> copy = new LinkedList<CDralaviaManagerBase>(managers);
            foreach (CDralaviaManagerBase manager in copy)
            {
                UnityEngine.Profiler.BeginSample("Updating " + manager.Name);
                manager.OnUpdateManager(timeElapsed);
                UnityEngine.Profiler.EndSample();
            }
        }
    }

    private void LateUpdateCopy(LinkedList<CDralaviaManagerBase> managers)
    {
        if (managers != null)
        {
            LinkedList<CDralaviaManagerBase> copy = new LinkedList<CDralaviaManagerBase>(managers);
            foreach (CDralaviaManagerBase manager in copy)
            {
                manager.OnLateUpdateManager();
            }
        }
    }

    /// <summary>
    /// Searches the custom editor (decending from ADralaviaManagerEditor) for the given
    /// type. This editor is set via the custom attribute on that editor class.
    /// See ADralaviaManagerEditor for an example.
    /// </summary>
    /// <param name="aEditorFor">The type of the manager, you are looking the editor for</param>
    /// <returns>A dynamic type pointer to the found editor type.</returns>
    private System.Type SearchCustomEditorType(System.Type aEditorFor)
    {
        // Outside the editor the reflection scan never happens and the cache stays null.
        if (!CDralaviaAppInfo.IsInEditor())
            return null;
        if (m_EditorEntryCache == null)
        {
            // Create the editor cache, that can find the type by subject
            m_EditorEntryCache = new List<KeyValuePair<System.Type, System.Type>>(16);
            // Now searching for the attribute in each type of efery assembly
            foreach (System.Reflection.Assembly asm in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                // Every type in every loaded assembly is scanned once; GetCustomAttributes(true)
                // also returns inherited attributes, so a subclass of an attributed editor
                // registers for the same subject.
                foreach (System.Type t in asm.GetTypes())
                {
                    // Enumerate custom attribbutes
                    // UnityEditor.CustomEditor attribute dosn't work for Unity3d
                    // See http://answers.unity3d.com/answers/47137/view.html
                    foreach (System.Attribute attr in t.GetCustomAttributes(true))
                    {
                        // Try to cast into out custom attribrute
                        dralaviaCustomManagerEditorAttributes customEditorAttr = attr as dralaviaCustomManagerEditorAttributes;
                        if (customEditorAttr != null)
                        {
                            m_EditorEntryCache.Add(new KeyValuePair<System.Type, System.Type>(customEditorAttr.IsEditorFor, t));
                        }
                    }
                }
            }
        }
        // Iterate over all cache entries and look for our pair
        foreach (KeyValuePair<System.Type, System.Type> pair in m_EditorEntryCache)
        {
            // Matches only the exact manager type, so a subclass does not pick up its base class's
            // editor.
            if (pair.Key == aEditorFor)
                return pair.Value;
        }
        return null;
    }
}
