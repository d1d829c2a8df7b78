// Stand-in for the game's server: the users, clans, replays, map nodes and moves, kept in one JSON file.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class Db
	{
		public readonly object Lock = new object();
		readonly string file;
		public JsonObject Root;

		public Db(string dataDir)
		{
			Directory.CreateDirectory(dataDir);
			file = Path.Combine(dataDir, "gameserver.json");
			Root = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
			Console.WriteLine("[server] data file " + file);
		}

		public JsonObject Users => J.obj(Root, "users");
		public JsonObject Clans => J.obj(Root, "clans");
		public JsonObject Replays => J.obj(Root, "replays");
		// Map nodes that are no player's village (made by the debug windows).
		public JsonObject Nodes => J.obj(Root, "nodes");
		public JsonArray Moves => J.arr(Root, "moves");
		// Chat messages per room: "global" and one per clan id.
		public JsonObject Chat => J.obj(Root, "chat");

		public JsonObject user(string uid)
		{
			return uid != null && Users[uid] is JsonObject u ? u : null;
		}

		public JsonObject userByToken(string uid, string token)
		{
			JsonObject u = user(uid);
			return u != null && token != null && J.str(u["token"]) == token ? u : null;
		}

		public void save()
		{
			string tmp = file + ".tmp";
			File.WriteAllText(tmp, J.text(Root));
			File.Move(tmp, file, true);
		}

		/// <summary>Next id above every id used in the array (ids are kept as strings, as the client writes them).</summary>
		public static int nextId(params JsonArray[] arrays)
		{
			int max = 0;
			foreach (JsonArray a in arrays)
				foreach (JsonNode n in a)
					max = Math.Max(max, J.num(n?["i"]));
			return max + 1;
		}
	}

	/// <summary>Reading and writing the game's JSON, whose numbers are mostly strings.</summary>
	public static class J
	{
		// Quotes and non-ASCII text stay as they are (not \u-escaped) in what the client reads.
		static readonly JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static string text(JsonNode n)
		{
			return n.ToJsonString(plain);
		}

		public static long now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		public static string str(JsonNode n)
		{
			if (n is JsonValue v)
				return v.TryGetValue(out string s) ? s : v.ToJsonString();
			return n == null ? null : text(n);
		}

		public static double dbl(JsonNode n)
		{
			double.TryParse(str(n), NumberStyles.Float, CultureInfo.InvariantCulture, out double d);
			return d;
		}

		public static int num(JsonNode n)
		{
			return (int)dbl(n);
		}

		public static JsonNode val(object v)
		{
			return JsonValue.Create(Convert.ToString(v, CultureInfo.InvariantCulture));
		}

		public static JsonObject obj(JsonObject parent, string key)
		{
			if (parent[key] is JsonObject o)
				return o;
			o = new JsonObject();
			parent[key] = o;
			return o;
		}

		public static JsonArray arr(JsonObject parent, string key)
		{
			if (parent[key] is JsonArray a)
				return a;
			a = new JsonArray();
			parent[key] = a;
			return a;
		}

		public static JsonObject byId(JsonArray a, string id)
		{
			return a.OfType<JsonObject>().FirstOrDefault(o => str(o["i"]) == id);
		}

		public static JsonNode parse(string text)
		{
			try
			{
				return JsonNode.Parse(text);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static void add(JsonObject o, string key, double amount)
		{
			o[key] = val(Math.Max(0, dbl(o[key]) + amount));
		}
	}
}
