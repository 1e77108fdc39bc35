// Stand-in for the Stack Heroes game server and the promotion server, which cannot be reached here.
// A plain console program on a loopback port (its argument). The game reaches it through http_proxy, so it answers
// by the last part of the path, whatever the host. Users live in memory and, where a file is named (users.json beside
// the log, from Main), are read from it at the start and written to it after each change. Every answer is computed from
// what was sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class GameServer
{
	const int giftEventPoint = 50;
	const int specialEventPoint = 100;
	const int timeEventPoint = 30;
	const int timeEventSecond = 21600;

	// A blank 1 x 1 PNG: the promotion's image, Facebook pictures and the AdWords ping.
	static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

	class User
	{
		public string uid, fbId = "0", name;
		public int best;
		public DateTime timeEventDue = DateTime.UtcNow;
		public bool giftTaken, specialTaken;
		public List<string> products = new List<string>();
		public Dictionary<string, string> values = new Dictionary<string, string>();
	}

	readonly TcpListener listener;
	static readonly JsonSerializerOptions usersFormat = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
	readonly Dictionary<string, User> users = new Dictionary<string, User>();
	readonly string usersFile;
	int promotionClicks;

	public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

	public static void Main(string[] args)
	{
		GameServer server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : 8642, "users.json");
		Console.WriteLine("Stack Heroes server stand-in on 127.0.0.1:" + server.Port);
		Thread.Sleep(Timeout.Infinite);
	}

	public GameServer(int port, string usersFile = null)
	{
		this.usersFile = usersFile;
		if (usersFile != null && File.Exists(usersFile)) users = JsonSerializer.Deserialize<Dictionary<string, User>>(File.ReadAllText(usersFile), usersFormat);
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(Accept) { IsBackground = true }.Start();
	}

	public void Stop() => listener.Stop();

	void Accept()
	{
		while (true)
		{
			TcpClient client;
			try { client = listener.AcceptTcpClient(); }
			catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Serve(client));
		}
	}

	void Serve(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			string head = "";
			while (!head.EndsWith("\r\n\r\n"))
			{
				int b = stream.ReadByte();
				if (b < 0) return;
				head += (char)b;
			}
			string[] lines = head.Split("\r\n");
			string path = lines[0].Split(' ')[1].Split('?')[0];
			string name = path.Substring(path.LastIndexOf('/') + 1);
			int length = lines.Where(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)).Select(l => int.Parse(l.Substring(15).Trim())).FirstOrDefault();
			byte[] body = new byte[length];
			for (int read = 0; read < length;) read += stream.Read(body, read, length - read);

			string status = "200 OK", type = "application/json";
			byte[] answer;
			if (!name.EndsWith(".php"))
			{
				type = "image/png";
				answer = blankPng;
			}
			else
			{
				JsonObject result;
				try
				{
					lock (users)
					{
						result = Answer(name, JsonNode.Parse(length > 0 ? Encoding.UTF8.GetString(body) : "{}").AsObject());
						if (usersFile != null) File.WriteAllText(usersFile, JsonSerializer.Serialize(users, usersFormat));
					}
				}
				catch (Exception e)
				{
					result = new JsonObject { ["ERROR"] = e.Message };
					status = "400 Bad Request";
				}
				answer = Encoding.UTF8.GetBytes(result.ToJsonString());
			}
			Console.WriteLine(lines[0].Split(' ')[0] + " " + name + " " + Encoding.UTF8.GetString(body) + " -> " + status + " " + (type == "image/png" ? "blank PNG" : Encoding.UTF8.GetString(answer)));
			byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(header);
			stream.Write(answer);
		}
	}

	JsonObject Answer(string name, JsonObject query)
	{
		switch (name)
		{
			case "regist.php":
				User user = new User { uid = (users.Count + 1).ToString() };
				user.name = "Player " + user.uid;
				users[user.uid] = user;
				return new JsonObject { ["UID"] = user.uid };
			case "promotion.php":
				return new JsonObject { ["URLLINK"] = "market://details?id=jetdog.promotion", ["IMAGELINK"] = "http://ad.promo-server.example/promotion.png", ["CLICKGAMEID"] = "7" };
			case "clickpromotion.php":
				promotionClicks++;
				return new JsonObject();
			case "facebookinfo.php":
				User friend = users.Values.FirstOrDefault(u => u.fbId == query["FB_ID"].ToString());
				return friend == null ? new JsonObject() : new JsonObject { ["DATA"] = Entry(friend) };
		}

		User me = users[query["UID"].ToString()];
		switch (name)
		{
			case "getevent.php":
				return new JsonObject { ["TIME_EVENT_SECOND"] = SecondsToTimeEvent(me), ["GIFT_EVENT"] = me.giftTaken ? 0 : giftEventPoint, ["SPECIAL_EVENT"] = me.specialTaken ? 0 : specialEventPoint };
			case "settimeevent.php":
				if (SecondsToTimeEvent(me) > 0) return new JsonObject { ["EVENT_SECOND"] = SecondsToTimeEvent(me) };
				me.timeEventDue = DateTime.UtcNow.AddSeconds(timeEventSecond);
				return new JsonObject { ["EVENT_POINT"] = timeEventPoint, ["EVENT_SECOND"] = timeEventSecond };
			case "setgiftevent.php":
				return TakeOnce(ref me.giftTaken, giftEventPoint);
			case "setspecialevent.php":
				return TakeOnce(ref me.specialTaken, specialEventPoint);
			case "score.php":
				int score = (int)query["SCORE"];
				if (score <= me.best) return new JsonObject { ["BEST"] = false };
				int beforeRank = RankOf(me), beforeScore = me.best;
				me.best = score;
				return new JsonObject { ["BEST"] = true, ["BEFORE_RANK"] = beforeRank, ["BEFORE_SCORE"] = beforeScore, ["AFTER_RANK"] = RankOf(me), ["AFTER_SCORE"] = score };
			case "highscore.php":
				me.best = Math.Max(me.best, (int)query["SCORE"]);
				return new JsonObject();
			case "getranking.php":
				JsonArray global = new JsonArray(Ranking().Select(u => (JsonNode)Entry(u)).ToArray());
				return new JsonObject
				{
					["MY_DATA"] = Entry(me), ["MY_GLOBAL_RANK"] = RankOf(me), ["MY_COUNTRY_RANK"] = RankOf(me),
					["GLOBAL_RANK"] = global, ["COUNTRY_RANK"] = global.DeepClone()
				};
			case "facebook.php":
				me.fbId = query["FB_ID"].ToString();
				me.name = query["NAME"].ToString();
				return new JsonObject();
			case "buydog.php":
				me.products.Add(query["PRODUCT_ID"].ToString());
				return new JsonObject();
			case "restoredogios.php":
				return new JsonObject { ["DATA"] = new JsonArray(me.products.Select(p => (JsonNode)p).ToArray()) };
			default:
				me.values[name] = query.ToJsonString();
				return new JsonObject();
		}
	}

	int SecondsToTimeEvent(User user) => Math.Max(0, (int)Math.Ceiling((user.timeEventDue - DateTime.UtcNow).TotalSeconds));

	static JsonObject TakeOnce(ref bool taken, int point)
	{
		if (taken) return new JsonObject();
		taken = true;
		return new JsonObject { ["EVENT_POINT"] = point };
	}

	// Best first; every user is ranked, one with no score yet at the bottom, the earlier user first.
	List<User> Ranking() => users.Values.OrderByDescending(u => u.best).ThenBy(u => int.Parse(u.uid)).ToList();

	int RankOf(User user) => Ranking().IndexOf(user) + 1;

	static JsonObject Entry(User user) => new JsonObject { ["FB_ID"] = user.fbId, ["NAME"] = user.name, ["SCORE"] = user.best };
}
