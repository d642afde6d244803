/// <summary>
/// Localisation access for the run time, used as CSingleton&lt;CDralaviaLocaManager&gt;. It reads the
/// texts through the XML store (CDralaviaLocaXmlIO) in its current language; a missing text comes
/// back as the store's "###" marker.
/// </summary>
public class CDralaviaLocaManager
{
    public CDralaviaLocaManager()
    {
    }

    public string Get(int _Id)
    {
        return CDralaviaLocaXmlIO.GetInstance().Get(_Id);
    }

    /// <summary>
    /// The text is formatted with the given parameters, as CDralaviaLocaXmlIO.Get does.
    /// </summary>
    public string Get(int _Id, object[] _Parameters)
    {
        return CDralaviaLocaXmlIO.GetInstance().Get(_Id, _Parameters);
    }
}
