using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh on a reset engine, with the scenes the host registers and the server stand-in.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// One server serves all tests. Tests run one at a time, so these statics and the redirected
	/// console are never shared by two tests at once.
	/// </summary>
	protected static readonly GameServer server = new GameServer(0);
	protected readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;

	protected GameTest()
	{
		// Requests reach the server through the http_proxy variable, pointed at its port.
		UseServer(server);
		Engine.Reset();
		Host.Setup();
		// Count reads only this log. Dispose puts the real console back.
		Console.SetOut(log);
	}

	public void Dispose() => Console.SetOut(console);

	protected static void UseServer(GameServer s) => Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + s.Port);

	protected static GameServer StoppedServer()
	{
		// The stopped server leaves a port where nothing answers, for tests of a failed
		// connection.
		GameServer down = new GameServer(0);
		down.Stop();
		return down;
	}

	protected static void StartToMain()
	{
		SceneManager.LoadScene("Logo");
		// The logo scene moves on to Main within three seconds.
		Host.Wait(3f);
		Assert.NotNull(Host.Find("Main"));
	}

	protected static void StartGame()
	{
		StartToMain();
		Host.Click("Main", "OnClickStartButton");
		Host.Wait(0.5f);
	}

	protected static void Fly(float seconds)
	{
		Host.Click("TouchScreen", "OnPointerDown");
		Host.Wait(seconds);
		Host.Click("TouchScreen", "OnPointerUp");
	}

	// Without a touch the player falls, the game ends and its game-over screen opens.
	protected static void FallToGameOver()
	{
		Host.Wait(3f);
		Assert.NotNull(Host.Find("GameOver"));
	}

	/// <summary>
	/// This counts lines containing the text anywhere, so a prefix such as "InterstitialAd.Show
	/// YOUR_" matches any ad id.
	/// </summary>
	protected int Count(string line) => log.ToString().Split('\n').Count(l => l.Contains(line));

	protected static T Find<T>(string name) where T : Component => Host.Find(name).GetComponent<T>();
}
