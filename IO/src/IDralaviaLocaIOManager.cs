using System.Collections.Generic;

/// <summary>
/// Read access to the localised texts, whatever store they come from.
/// </summary>
public interface IDralaviaLocaIOManager
{
    List<string> Languages { get; }
    string Language { get; set; }
    string Get(int id);
    string Get(int id, object[] args);
}
