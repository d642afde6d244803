/// <summary>
/// Per-object action; CM3ObjectPool.Update calls it once for each active object.
/// </summary>
public abstract class UpdateAction<T> {
	public abstract void Update(T obj);
}
