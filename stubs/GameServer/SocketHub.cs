// Stand-in for the game's server: its socket at /socket.io/ (Engine.IO v4 / Socket.IO v5 packets over a WebSocket).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public class SocketHub
	{
		const int PING_INTERVAL_MS = 25000, PING_TIMEOUT_MS = 60000;
		const int MAX_CHAT_MESSAGES = 100;

		// The names CMD.X.CMDToString() gives the events the client listens to; other commands go by their enum name.
		static readonly Dictionary<string, string> eventNames = new Dictionary<string, string>
		{
			{ "CreateMove", "moves.create" }, { "RecallMove", "move.return" }, { "CancelMove", "move.cancel" },
			{ "FinishNowMove", "move.finishNow" }, { "BoostMove", "move.boost" }, { "AllMoves", "moves.all" },
			{ "CaravanCreated", "caravan.created" }, { "NodeUpdate", "node.update" }, { "NodeRemoved", "node.removed" },
			{ "Notification", "notification" }, { "LeaveClan", "clan.leave" },
		};

		class Conn
		{
			public WebSocket ws;
			public string sid;
			public string uid;
			// Joined the chat (ChatJoin): gets the chat messages.
			public bool chat;
			public DateTime lastSeen = DateTime.UtcNow;
			public readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
		}

		readonly Game game;
		readonly ConcurrentDictionary<string, Conn> conns = new ConcurrentDictionary<string, Conn>();

		public SocketHub(Game game)
		{
			this.game = game;
		}

		public async Task handle(HttpContext ctx)
		{
			// Any request that is not a WebSocket upgrade gets a 400, and the handshake below
			// offers no upgrades, whereas a Socket.IO server also serves the HTTP long-polling
			// transport and upgrades from it.
			if (!ctx.WebSockets.IsWebSocketRequest)
			{
				ctx.Response.StatusCode = 400;
				await ctx.Response.WriteAsync("only the websocket transport is served");
				return;
			}
			var c = new Conn { ws = await ctx.WebSockets.AcceptWebSocketAsync(), sid = Guid.NewGuid().ToString("N").Substring(0, 20) };
			conns[c.sid] = c;
			var open = new JsonObject { ["sid"] = c.sid, ["upgrades"] = new JsonArray(), ["pingInterval"] = PING_INTERVAL_MS, ["pingTimeout"] = PING_TIMEOUT_MS, ["maxPayload"] = 1000000 };
			using var stop = new CancellationTokenSource();
			try
			{
				await send(c, "0" + J.text(open));
				_ = ping(c, stop.Token);
				await receive(c);
			}
			catch (Exception e) when (e is WebSocketException || e is OperationCanceledException)
			{
			}
			finally
			{
				stop.Cancel();
				conns.TryRemove(c.sid, out _);
				lock (game.db.Lock)
				{
					if (game.db.user(c.uid) is JsonObject user)
					{
						user["off"] = J.val(J.now());
						game.db.save();
					}
				}
			}
		}

		async Task receive(Conn c)
		{
			var buffer = new byte[64 * 1024];
			var message = new MemoryStream();
			while (c.ws.State == WebSocketState.Open)
			{
				WebSocketReceiveResult r = await c.ws.ReceiveAsync(buffer, CancellationToken.None);
				if (r.MessageType == WebSocketMessageType.Close)
				{
					await c.ws.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
					return;
				}
				message.Write(buffer, 0, r.Count);
				if (!r.EndOfMessage)
					continue;
				string packet = Encoding.UTF8.GetString(message.ToArray());
				message.SetLength(0);
				c.lastSeen = DateTime.UtcNow;
				if (!await onPacket(c, packet))
					return;
			}
		}

		async Task ping(Conn c, CancellationToken stop)
		{
			while (!stop.IsCancellationRequested)
			{
				await Task.Delay(PING_INTERVAL_MS, stop);
				if ((DateTime.UtcNow - c.lastSeen).TotalMilliseconds > PING_INTERVAL_MS + PING_TIMEOUT_MS)
				{
					c.ws.Abort();
					return;
				}
				await send(c, "2");
			}
		}

		/// <returns>false when the connection is to close</returns>
		async Task<bool> onPacket(Conn c, string p)
		{
			if (p == "2")
				await send(c, "3");
			else if (p == "1" || p.StartsWith("41"))
			{
				await c.ws.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
				return false;
			}
			else if (p.StartsWith("40"))
			{
				await send(c, "40" + J.text(new JsonObject { ["sid"] = c.sid }));
				await emit(c, "authenticate", new JsonObject());
			}
			else if (p.StartsWith("42"))
			{
				// A namespace prefix ("/nsp,") is skipped, so every namespace is served as the
				// main one, whereas a Socket.IO server routes events per namespace and refuses one
				// it does not know.
				Match m = Regex.Match(p, @"^42(?:/[^,]*,)?(?<ack>\d*)(?<json>\[.*)$", RegexOptions.Singleline);
				if (!m.Success || !(J.parse(m.Groups["json"].Value) is JsonArray a) || a.Count == 0)
					return true;
				JsonNode data = a.Count > 1 ? a[1] : null;
				if (data is JsonValue && J.parse(J.str(data)) is JsonNode parsed && !(parsed is JsonValue))
					data = parsed;
				JsonNode reply = onEvent(c, J.str(a[0]), data?.DeepClone());
				if (m.Groups["ack"].Value != string.Empty)
					await send(c, "43" + m.Groups["ack"].Value + J.text(new JsonArray(reply ?? new JsonObject())));
				if (c.uid == null && J.str(a[0]) == "authenticate")
				{
					await send(c, "41");
					await c.ws.CloseAsync(WebSocketCloseStatus.PolicyViolation, "unauthorized", CancellationToken.None);
					return false;
				}
			}
			return true;
		}

		/// <summary>The client's emits (Client.emitCmd sends the CMD name); the answer also goes back as the ack.</summary>
		JsonNode onEvent(Conn c, string name, JsonNode data)
		{
			lock (game.db.Lock)
			{
				if (name == "authenticate")
				{
					string uid = J.str(data?["uid"]);
					JsonObject user = game.db.userByToken(uid, J.str(data?["token"]));
					if (user == null)
					{
						emitTo(c, "error", new JsonObject { ["e"] = "unauthorized" });
						return new JsonObject { ["e"] = "unauthorized" };
					}
					c.uid = uid;
					user["on"] = J.val(J.now());
					user.Remove("off");
					game.db.save();
					var ok = new JsonObject { ["uid"] = uid };
					emitTo(c, "authenticated", ok);
					return ok.DeepClone();
				}
				if (c.uid == null)
					return new JsonObject { ["e"] = "not authenticated" };

				JsonObject d = data as JsonObject ?? new JsonObject();
				JsonNode reply = new JsonObject();
				switch (name)
				{
					case "AllMoves":
						game.tick();
						reply = new JsonObject { ["m"] = game.db.Moves.DeepClone() };
						emitTo(c, "AllMoves", reply);
						break;
					case "NodeUpdate":
						JsonObject node = game.updateNode(d);
						if (node != null)
						{
							reply = new JsonObject { ["n"] = node };
							broadcast("NodeUpdate", reply);
						}
						break;
					case "CreateMove":
					case "DebugCreateMove":
						reply = game.addMove(d);
						broadcast("CreateMove", reply);
						break;
					case "RecallMove":
					case "CancelMove":
					case "FinishNowMove":
					{
						JsonObject move = J.byId(game.db.Moves, J.str(d["i"]));
						if (move == null)
							return new JsonObject { ["e"] = "no move" };
						if (name == "RecallMove")
							foreach (var prop in d)
								move[prop.Key] = prop.Value?.DeepClone();
						else if (name == "CancelMove")
							game.db.Moves.Remove(move);
						else
							move["ct"] = J.val(J.now());
						reply = name == "RecallMove" ? move : new JsonObject { ["i"] = move["i"]?.DeepClone() };
						broadcast(name, reply);
						break;
					}
					case "GetBigMapCellState":
					{
						JsonArray ids = d["c"] as JsonArray ?? data as JsonArray ?? new JsonArray();
						reply = game.cellState(ids.Select(id => J.num(id)));
						emitTo(c, "GetBigMapCellState", reply);
						break;
					}
					case "ChatJoin":
					{
						c.chat = true;
						string clan = clanOf(c.uid);
						reply = new JsonObject { ["global"] = J.arr(game.db.Chat, "global").DeepClone(), ["clan"] = clan == null ? new JsonArray() : J.arr(game.db.Chat, clan).DeepClone() };
						emitTo(c, "ChatHistory", reply);
						break;
					}
					case "ChatMsg":
					case "ClanChatMsg":
					{
						// The clan room is the sender's clan as stored, so a member who was kicked out no longer reads it.
						string room = name == "ChatMsg" ? "global" : clanOf(c.uid);
						if (room == null)
							return new JsonObject { ["e"] = "no clan" };
						JsonArray log = J.arr(game.db.Chat, room);
						log.Add(d.DeepClone());
						while (log.Count > MAX_CHAT_MESSAGES)
							log.RemoveAt(0);
						foreach (Conn to in conns.Values.Where(x => x.chat && (name == "ChatMsg" || clanOf(x.uid) == room)))
							emitTo(to, name, d);
						reply = d;
						break;
					}
					default:
						Console.WriteLine("[server] socket event " + name + " acknowledged");
						break;
				}
				game.db.save();
				return reply.DeepClone();
			}
		}

		string clanOf(string uid)
		{
			return game.db.user(uid) is JsonObject user ? J.str(Game.state(user)["clan"]?["ci"]) : null;
		}

		public static string eventName(string cmd)
		{
			return eventNames.TryGetValue(cmd, out string e) ? e : cmd;
		}

		/// <summary>Sends an event (named by its CMD) to every authenticated connection.</summary>
		public void broadcast(string cmd, JsonNode data)
		{
			foreach (Conn c in conns.Values.Where(c => c.uid != null))
				emitTo(c, cmd, data);
		}

		void emitTo(Conn c, string cmd, JsonNode data)
		{
			_ = emit(c, eventName(cmd), data);
		}

		async Task emit(Conn c, string eventName, JsonNode data)
		{
			await send(c, "42" + J.text(new JsonArray(eventName, data?.DeepClone())));
		}

		async Task send(Conn c, string packet)
		{
			await c.sendLock.WaitAsync();
			try
			{
				if (c.ws.State == WebSocketState.Open)
					await c.ws.SendAsync(Encoding.UTF8.GetBytes(packet), WebSocketMessageType.Text, true, CancellationToken.None);
			}
			catch (WebSocketException)
			{
			}
			finally
			{
				c.sendLock.Release();
			}
		}

		/// <summary>On the server's stop every client gets the shut-down notification (SocketIOEventHandlers.Notification).</summary>
		public void shutDown()
		{
			var note = new JsonObject { ["t"] = J.val(game.tid("TID_NOTIFICATION_SERVER_SHUT_DOWN")) };
			Task.WaitAll(conns.Values.Where(c => c.uid != null).Select(c => emit(c, eventName("Notification"), note)).ToArray(), 2000);
		}
	}
}
