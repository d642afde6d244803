/// <summary>
/// Category of a log entry; CDralaviaDebug writes it in front of the message.
/// </summary>
public enum CDralaviaLogType
{
    INFO,
    LOGIC,
    Memory,
    Camera2D,
    Loading,
    AUDIO_MANAGER,
    LogType_Logic,
    LogType_Error
}
