// Stand-in for the game's server: a plain local program answering the client's HTTP calls (URL.init) and its socket.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string address = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1:18001";
			string dataFolder = Environment.GetEnvironmentVariable("GAME_SERVER_DATA") ?? Path.Combine(Path.GetTempPath(), "gameserver-stand-in");
			create(address, dataFolder, args).Run();
		}

		/// <summary>The server on address (host:port) keeping its data in dataFolder; Main runs it, the host starts it in-process.</summary>
		public static WebApplication create(string address, string dataFolder, params string[] args)
		{
			string port = address.Split(':').Last();
			string projectDir = typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ProjectDir").Value;

			var builder = WebApplication.CreateBuilder(args);
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.UseUrls("http://127.0.0.1:" + port);
			var app = builder.Build();
			app.UseWebSockets();

			var db = new Db(dataFolder);
			var game = new Game(db, new SourceEnums(Path.Combine(projectDir, "..", "..", "src")), Path.Combine(projectDir, "Data"));
			var hub = new SocketHub(game);
			game.hub = hub;
			lock (db.Lock)
			{
				if (game.placeTemplateNodes())
					db.save();
			}
			app.Lifetime.ApplicationStopping.Register(hub.shutDown);
			_ = tickLoop(game);

			app.MapGet("/api/v1/users/signup", () =>
			{
				lock (db.Lock)
				{
					JsonObject user = game.signUp(out string uid);
					db.save();
					hub.broadcast("NodeUpdate", new JsonObject { ["n"] = game.node(uid, user) });
					return json(200, new JsonObject { ["uid"] = uid, ["token"] = J.str(user["token"]) });
				}
			});

			app.MapGet("/api/v1/users/login", (HttpRequest req) =>
			{
				lock (db.Lock)
				{
					string uid = req.Headers["uid"];
					if (db.user(uid) == null)
						return json(404, new JsonObject { ["e"] = "user not found" });
					JsonObject user = db.userByToken(uid, req.Headers["token"]);
					if (user == null)
						return json(401, new JsonObject { ["e"] = "wrong token" });
					user["session"] = Guid.NewGuid().ToString("N");
					db.save();
					return json(200, new JsonObject { ["uid"] = uid, ["session"] = J.str(user["session"]) });
				}
			});

			// The account linked to a social id (UserProfileSocial reads uid, token, pn and the town hall level l).
			app.MapGet("/api/v1/users", (string type, string id) =>
			{
				lock (db.Lock)
				{
					var linked = db.Users.FirstOrDefault(u => J.str(u.Value?["social"]?[type ?? string.Empty]) == id && id != null);
					if (linked.Value == null)
						return json(404, new JsonObject { ["e"] = "no account for " + type });
					JsonObject user = (JsonObject)linked.Value;
					string townHall = game.tid("TID_BUILDING_TOWN_HALL");
					JsonNode th = J.arr(J.obj(Game.state(user), "bm"), "b").FirstOrDefault(b => J.str(b?["t"]) == townHall);
					return json(200, new JsonObject
					{
						["uid"] = linked.Key, ["token"] = J.str(user["token"]), ["pn"] = J.str(Game.pi(user)["pn"]), ["l"] = J.str(th?["l"]) ?? "1",
					});
				}
			});

			// PutCredentials posts {"<platform>":"<social id>"} with X-HTTP-Method-Override: PUT.
			app.MapMethods("/api/v1/users/type", new[] { "PUT", "POST" }, async (HttpRequest req) =>
			{
				string body = await new StreamReader(req.Body).ReadToEndAsync();
				lock (db.Lock)
				{
					JsonObject user = db.userByToken(req.Headers["uid"], req.Headers["token"]);
					if (user == null)
						return json(401, new JsonObject { ["e"] = "unknown user" });
					foreach (var p in J.parse(body) as JsonObject ?? new JsonObject())
						J.obj(user, "social")[p.Key] = J.str(p.Value);
					db.save();
					return json(200, J.obj(user, "social").DeepClone());
				}
			});

			app.MapGet("/api/v1/game/status", () => json(200, new JsonObject
			{
				["v"] = Game.GAME_VERSION, ["mct"] = "0", ["s"] = J.now(), ["tplv"] = game.bigMapTmplVersion(),
			}));
			app.MapGet("/api/v1/game/version", () => json(200, new JsonObject { ["v"] = Game.GAME_VERSION }));
			app.MapGet("/servertime", () => json(200, new JsonObject { ["s"] = J.now() }));
			app.MapGet("/api/v1/game/bigmaptmpl", () =>
			{
				string path = game.bigMapTmplPath();
				return Results.Text(File.Exists(path) ? File.ReadAllText(path) : string.Empty, "text/plain");
			});

			app.MapPost("/api/v1/cmd", async (HttpRequest req) =>
			{
				string body = await new StreamReader(req.Body).ReadToEndAsync();
				JsonNode cmd = J.parse(body)?["cmd"];
				lock (db.Lock)
				{
					string uid = req.Headers["uid"];
					JsonObject user = db.userByToken(uid, req.Headers["token"]);
					if (user == null || string.IsNullOrEmpty(req.Headers["session"]))
						return json(401, new JsonObject { ["e"] = "not logged in" });
					if (cmd == null)
						return json(400, new JsonObject { ["e"] = "no cmd" });
					Game.Reply reply = game.command(uid, user, J.str(cmd["c"]), J.str(cmd["a"]));
					db.save();
					return json(reply.status, reply.body);
				}
			});

			// Debug windows: BMPVXSaveWinDebug puts a node {"a":"file,name,tid,level,x,y,area"}, BigMapNodeCreator removes one {"a":"id,x,y"}.
			app.MapPost("/api/v1/users/create", async (HttpRequest req) =>
			{
				string[] a = (J.str(J.parse(await new StreamReader(req.Body).ReadToEndAsync())?["a"]) ?? string.Empty).Split(',');
				if (a.Length < 7)
					return json(400, new JsonObject { ["e"] = "a: file,name,tid,level,x,y,area" });
				lock (db.Lock)
				{
					string id = "npc" + (db.Nodes.Count + 1) + "_" + Guid.NewGuid().ToString("N").Substring(0, 6);
					var node = new JsonObject
					{
						["_id"] = id, ["n"] = a[1], ["t"] = a[2], ["l"] = a[3], ["m"] = new JsonObject { ["x"] = a[4], ["y"] = a[5] }, ["ai"] = a[6],
					};
					db.Nodes[id] = node;
					db.save();
					hub.broadcast("NodeUpdate", new JsonObject { ["n"] = node.DeepClone() });
					return json(200, new JsonObject { ["id"] = id });
				}
			});
			app.MapPost("/api/v1/users/remove", async (HttpRequest req) =>
			{
				string[] a = (J.str(J.parse(await new StreamReader(req.Body).ReadToEndAsync())?["a"]) ?? string.Empty).Split(',');
				lock (db.Lock)
				{
					if (!(db.Nodes[a[0]] is JsonObject node))
						return json(404, new JsonObject { ["e"] = "no node " + a[0] });
					db.Nodes.Remove(a[0]);
					db.save();
					hub.broadcast("NodeRemoved", new JsonObject { ["n"] = node["m"]?.DeepClone() });
					return json(200, new JsonObject());
				}
			});

			app.Map("/socket.io/", hub.handle);

			Console.WriteLine("[server] game-server stand-in on http://127.0.0.1:" + port);
			return app;
		}

		static IResult json(int status, JsonNode body)
		{
			return Results.Text(J.text(body), "application/json", null, status);
		}

		/// <summary>Arriving moves, a new template and the weekly honor payout change the stored state even while nobody asks.</summary>
		static async Task tickLoop(Game game)
		{
			while (true)
			{
				await Task.Delay(5000);
				lock (game.db.Lock)
				{
					if (game.tick())
						game.db.save();
				}
			}
		}
	}
}
