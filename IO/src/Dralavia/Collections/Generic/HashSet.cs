namespace Dralavia.Collections.Generic
{
    /// <summary>
    /// The framework's own set type; the set semantics come from the .NET HashSet.
    /// </summary>
    public class HashSet<T> : System.Collections.Generic.HashSet<T>
    {
        public HashSet()
        {
        }
    }
}
