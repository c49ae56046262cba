/// <summary>
/// Contract for caching rollback state, restoring it with Rollback, and discarding it.
/// </summary>
public interface IFeverHost
{
	void CacheRollbackInfo();
	void Rollback();
	void ResetCacheData();
}
