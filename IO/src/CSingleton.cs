/// <summary>
/// Base for classes with one shared instance, created on the first GetInstance() call.
/// </summary>
public class CSingleton<T> where T : class, new()
{
    private static T s_Instance = null;
    private static readonly object s_Lock = new object();

    public static T GetInstance()
    {
        lock (s_Lock)
        {
            if (s_Instance == null)
                s_Instance = new T();
            return s_Instance;
        }
    }
}
