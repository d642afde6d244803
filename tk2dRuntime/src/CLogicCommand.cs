using UnityEngine;

/// <summary>
/// Record that pairs a logic object and its parameters with the action to take on it. It holds no
/// behavior of its own.
/// </summary>
public class CLogicCommand
{
    #region Properties

    /// <summary>
    /// Gets or sets the param.
    /// </summary>
    /// <value>
    /// The param.
    /// </value>
    public CLogicParams Param
    {
        get
        {
            return m_Param;
        }
        set
        {
            m_Param = value;
        }
    }

    /// <summary>
    /// Gets or sets the logic.
    /// </summary>
    /// <value>
    /// The logic.
    /// </value>
    public CLogic Logic
    {
        get
        {
            return m_Logic;
        }
        set
        {
            m_Logic = value;
        }
    }

    /// <summary>
    /// Gets or sets the command.
    /// </summary>
    /// <value>
    /// The command.
    /// </value>
    public ECommand Command
    {
        get
        {
            return m_eCommand;
        }
        set
        {
            m_eCommand = value;
        }
    }

    #endregion Properties

    /// <summary>
    /// ADD is 0, so a command whose Command is never set acts as ADD.
    /// </summary>
    public enum ECommand
    {
        ADD = 0,
        ADD_EXCLUSIVE,
        REMOVE,
        REMOVE_ALL,
    }

    /// <summary>
    /// The m_ logic
    /// </summary>
    private CLogic m_Logic = null;

    /// <summary>
    /// The m_ param
    /// </summary>
    private CLogicParams m_Param = null;

    /// <summary>
    /// The m_e command
    /// </summary>
    private ECommand m_eCommand;

}
