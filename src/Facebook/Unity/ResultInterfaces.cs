/*
 * IResult carries the error text, raw text, a key-value data map and a cancel flag that every
 * result shares. Each derived interface adds only what one kind of response needs, such as a URL,
 * items with an image, a person's names, or a numeric status code.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public interface IResult
	{
		string ErrorText { get; }
		IDictionary<string, object> ResultData { get; }
		string RawText { get; }
		bool IsCancelled { get; }
	}

	public interface IUrlResult : IResult
	{
		string Url { get; }
	}

	public interface ICollectionResult : IResult
	{
		IList<object> Items { get; }
		Texture2D Image { get; }
	}

	public interface IMessageResult : IResult
	{
		string Message { get; }
	}

	public interface IPersonResult : IResult
	{
		string FirstName { get; }
		string LastName { get; }
		string Locale { get; }
		IDictionary<string, object> Properties { get; }
	}

	public interface IDataResult : IResult
	{
		ScoreData Data { get; }
	}

	internal interface IDeepLinkResult : IResult
	{
		string TargetUrl { get; }
	}

	public interface IGroupResult : IResult
	{
		string GroupName { get; }
		IEnumerable<string> Members { get; }
	}

	public interface IStatusCodeResult : IResult
	{
		long Code { get; }
	}
}
