using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Adds only a parameterless constructor to Dralavia.Collections.Generic.HashSet.
/// </summary>
public class CDralaviaHashSet<T> : Dralavia.Collections.Generic.HashSet<T>
{
	public CDralaviaHashSet()
	{
	}
}
