/// <summary>
/// Factory that CM3ObjectPool calls to create a new T when it has no inactive one left.
/// </summary>
public abstract class Generator<T> {
	public abstract T GenerateObject();
}
