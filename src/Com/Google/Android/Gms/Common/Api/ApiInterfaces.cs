/*
 * Callbacks accept only results that implement IApiResult, so every result exposes getStatus.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public interface IApiResult
	{
		ApiStatus getStatus();
	}

	public interface IResultCallback<R> where R : IApiResult
	{
		void onResult(R result);
	}
}
