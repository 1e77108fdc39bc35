// The start of Stack Heroes: a short console program that does the Unity host's part and no more. It registers each
// scene's root scripts and the serialized values that the scene and prefab files would hold, loads "Logo", and runs
// frames only when told, reading one command a line from standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	public static void Main(string[] args)
	{
		PlayerPrefs.UseFile("playerprefs.json");
		Setup();
		SceneManager.LoadScene("Logo");
		string line;
		while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			Console.WriteLine("> " + line);
			try
			{
				switch (words[0])
				{
					case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
					case "click": Click(words[1], words[2]); break;
					case "drag": Drag(words[1], float.Parse(words[2], CultureInfo.InvariantCulture)); break;
					case "key": Key(words[1]); break;
					case "hit": Hit(words[1]); break;
					case "show": Console.Write(Show()); break;
					case "quit": Application.Quit(); break;
					default: Console.WriteLine("commands: wait S, click OBJECT METHOD, drag OBJECT DX, key NAME, hit NAME, show, quit"); break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + (e.InnerException ?? e).Message);
			}
		}
		// The app is closed, as Unity closes it: the scripts' OnApplicationQuit runs.
		if (!Engine.HasQuit) Application.Quit();
	}

	// What the scene files and the prefab files would hold.
	public static void Setup()
	{
		SceneManager.Register("Logo", new[] { typeof(Logo) });
		SceneManager.Register("Main", new[] { typeof(Main) }, roots =>
		{
			Main main = roots[0].GetComponent<Main>();
			main.androidRecommend = "YOUR_ANDROID_PACKAGE";
			main.iosRecommend = "YOUR_IOS_APP_ID";
		});
		SceneManager.Register("Game", new[] { typeof(Game) }, roots =>
		{
			Map map = roots[0].GetComponentInChildren<Map>();
			map.levelCount = new List<int> { 3, 3, 3, 3, 3 };
			map.startBgColorList = new List<Color> { new Color(0.45f, 0.75f, 0.95f), new Color(0.2f, 0.2f, 0.45f) };
			map.startBgBottomColorList = new List<Color> { new Color(0.3f, 0.6f, 0.3f), new Color(0.25f, 0.25f, 0.3f) };
		});
		SceneManager.Register("Rank", new[] { typeof(Rank), typeof(GlobalScroll), typeof(CountryScroll), typeof(FriendScroll) });

		BuyPoint buyPoint = Resources.Load<GameObject>("Prefab/BuyPoint").GetComponent<BuyPoint>();
		buyPoint.buySlotIds = new[] { "slot1", "slot2", "slot3", "slot4" };
		buyPoint.buyPoints = new[] { 200, 600, 1200, 4000 };
		buyPoint.buyButtonText = new Text[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject text = new GameObject("BuyButtonText" + (i + 1));
			text.transform.SetParent(buyPoint.transform);
			buyPoint.buyButtonText[i] = text.AddComponent<Text>();
		}

		// The friend's profile picture, which Game.SetPicture looks for by name.
		GameObject picture = new GameObject("Picture");
		picture.transform.SetParent(Resources.Load<GameObject>("Prefab/FriendScore").transform);
		picture.AddComponent<SpriteRenderer>();
	}

	public static void Wait(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds * 60f) && !Engine.HasQuit; i++) Engine.Step();
	}

	static IEnumerable<GameObject> Objects() => Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject);

	public static GameObject Find(string name) => Objects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

	static IEnumerable<T> Own<T>(GameObject go) where T : Component => go.GetComponentsInChildren<T>().Where(c => c.gameObject == go);

	// A button's onClick or a touch: the public method of that name on the object's scripts.
	public static void Click(string name, string method)
	{
		GameObject go = Find(name) ?? throw new ArgumentException("no active object " + name);
		foreach (MonoBehaviour script in Own<MonoBehaviour>(go))
		{
			MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
			if (m == null) continue;
			m.Invoke(script, m.GetParameters().Length == 0 ? null : new object[] { new PointerEventData() });
			return;
		}
		throw new ArgumentException(name + " has no method " + method);
	}

	// A finger on a scroll view: the content moves and the scroll view tells its listeners.
	public static void Drag(string name, float dx)
	{
		GameObject go = Find(name) ?? throw new ArgumentException("no active object " + name);
		go.transform.localPosition += new Vector3(dx, 0f, 0f);
		for (Transform t = go.transform; t != null; t = t.parent)
			foreach (MonoBehaviour script in Own<MonoBehaviour>(t.gameObject)) Engine.Send(script, "OnValueChange");
	}

	public static void Key(string name)
	{
		Input.Press(Enum.Parse<KeyCode>(name));
		Engine.Step();
	}

	// The player touches the object: both sides hear of it, as from Unity's physics.
	public static void Hit(string name)
	{
		GameObject player = Find("Player") ?? throw new ArgumentException("no player");
		GameObject other = Find(name);
		if (other == null)
		{
			GameObject holder = new GameObject(name + "Holder");
			holder.transform.position = player.transform.position;
			other = Factory.MakePrefab(holder.transform, name);
		}
		foreach (GameObject[] pair in new[] { new[] { player, other }, new[] { other, player } })
			foreach (MonoBehaviour script in Own<MonoBehaviour>(pair[0]))
			{
				Engine.Send(script, "OnCollisionEnter2D", new Collision2D { gameObject = pair[1] });
				Engine.Send(script, "OnTriggerEnter2D", pair[1].GetComponent<Collider2D>());
			}
	}

	// The active objects as a tree, with each Text's text and each Image's or SpriteRenderer's sprite.
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject root in Engine.Roots) Show(root, "", sb);
		return sb.ToString();
	}

	static void Show(GameObject go, string indent, StringBuilder sb)
	{
		if (!go.activeSelf) return;
		sb.Append(indent).Append(go.name);
		foreach (Text text in Own<Text>(go)) sb.Append(" \"").Append(text.text).Append('"');
		foreach (Sprite sprite in Own<Image>(go).Select(i => i.sprite).Concat(Own<SpriteRenderer>(go).Select(s => s.sprite)))
			if (sprite != null) sb.Append(" [").Append(sprite.name).Append(']');
		sb.AppendLine();
		foreach (Transform child in go.transform) Show(child.gameObject, indent + "  ", sb);
	}
}
