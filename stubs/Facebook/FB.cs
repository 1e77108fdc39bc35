// Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service that cannot be reached here.
// A plain stand-in: it logs in one local user with two friends; every callback comes from the next frame. As the SDK
// keeps its token in the app's preferences, the login is kept under a PlayerPrefs key and lasts across a restart.
// Profile pictures are not its business: FacebookControl fetches them over WWW from the server stand-in.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IGraphResult : IResult { }

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; internal set; }
	}

	public static class FB
	{
		const string localUserId = "100000000000001";
		const string localUserName = "Local Player";
		const string tokenKey = "Facebook.AccessToken";

		static FB()
		{
			Engine.Resetting += () =>
			{
				IsInitialized = false;
				AccessToken.CurrentAccessToken = null;
			};
		}

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			Engine.Later(() =>
			{
				IsInitialized = true;
				string userId = PlayerPrefs.GetString(tokenKey);
				if (userId != "") AccessToken.CurrentAccessToken = new AccessToken { UserId = userId };
				onInitComplete();
			});
		}

		public static void ActivateApp() => Debug.Log("FB.ActivateApp");

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Engine.Later(() =>
			{
				AccessToken.CurrentAccessToken = new AccessToken { UserId = localUserId };
				PlayerPrefs.SetString(tokenKey, localUserId);
				callback(new Result { RawResult = "{}" });
			});
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			PlayerPrefs.SetString(tokenKey, "");
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Result result = new Result();
			if (!IsLoggedIn) result.Error = "not logged in";
			else if (query == "/me") result.RawResult = "{\"id\":\"" + localUserId + "\",\"name\":\"" + localUserName + "\"}";
			else if (query == "/me/friends") result.RawResult = "{\"data\":[{\"id\":\"100000000000002\",\"name\":\"Friend Two\"},{\"id\":\"100000000000003\",\"name\":\"Friend Three\"}]}";
			else result.Error = "unknown query " + query;
			Engine.Later(() => callback(result));
		}
	}
}
