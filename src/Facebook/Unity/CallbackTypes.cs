/*
 * Delegate shapes and internal contracts for reporting outcomes. ResultHandler accepts only
 * IResult types, so IPaymentService.Pay delivers its outcome as an IStatusCodeResult, while
 * ICompletionCallbacks receives each operation's completion as a raw string message.
 */
namespace Facebook.Unity
{
	public delegate void BoolCallback(bool value);

	public delegate void ResultHandler<T>(T result) where T : IResult;

	public delegate void VoidCallback();

	internal enum InternalState
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4,
	}

	public enum ResultKind
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
	}

	public enum RequestKind
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
	}

	internal interface ICompletionCallbacks
	{
		void OnInitComplete(string message);
		void OnLoginComplete(string message);
		void OnLogoutComplete(string message);
		void OnGetAppLinkComplete(string message);
		void OnGroupCreateComplete(string message);
		void OnGroupJoinComplete(string message);
		void OnAppRequestsComplete(string message);
		void OnShareLinkComplete(string message);
	}

	internal interface IPaymentService
	{
		/// <summary>
		/// quantityMin and quantityMax are nullable, so a caller can leave either bound unset.
		/// </summary>
		void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax, string requestId, string pricepointId, string testCurrency, ResultHandler<IStatusCodeResult> callback);
	}
}
