using UnityEngine;

/// <summary>
/// Holds only an identifier, which the constructor leaves null.
/// </summary>
public class CLogicParams
{
	//*** Public vars ***
	public string				m_Identifier;

	//*** Constructor ***
	public CLogicParams()
	{

	}
}
