/// <summary>
/// Pooled objects get callbacks on entering and leaving the pool, and they report whether they are
/// ready.
/// </summary>
public interface IPoolable
{
	void OnPoolEnter();

	void OnPoolExit();

	bool IsReady();
}
