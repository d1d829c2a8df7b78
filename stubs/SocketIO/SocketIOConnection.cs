// Stand-in for the socket.io client library's transport: one Engine.IO v4 / Socket.IO v5 session over a
// WebSocket. It runs on background tasks and only queues what arrives; SocketIOComponent hands it out.
using System;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SimpleJSON;

namespace SocketIO
{
	public class SocketIOConnection
	{
		public readonly ConcurrentQueue<SocketIOEvent> received = new ConcurrentQueue<SocketIOEvent>();
		public ClientWebSocket webSocket { get; private set; }
		public volatile bool isConnected;
		private volatile bool connectedOnce;
		public volatile bool isOpen;

		private readonly Channel<string> outgoing = Channel.CreateUnbounded<string>();
		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private long lastPingTicks = DateTime.UtcNow.Ticks;
		private int pingDeadlineMs = 85000;
		private int closed;

		public void start(string url)
		{
			webSocket = new ClientWebSocket();
			Task.Run(() => run(url));
		}

		public void emit(string ev, string jsonData)
		{
			var sb = new StringBuilder("42[").Append(new JSONData(ev).ToString());
			if (jsonData != null)
			{
				string t = jsonData.TrimStart();
				sb.Append(',').Append(t.StartsWith("{") || t.StartsWith("[") ? jsonData : new JSONData(jsonData).ToString());
			}
			send(sb.Append(']').ToString());
		}

		public void close()
		{
			if (isConnected) send("41");
			isConnected = false;
			outgoing.Writer.TryComplete();
			cancel.CancelAfter(3000);
		}

		// True once the server's pings stopped for longer than it announced.
		public bool pingTimedOut()
		{
			return isOpen && (DateTime.UtcNow.Ticks - Interlocked.Read(ref lastPingTicks)) / TimeSpan.TicksPerMillisecond > pingDeadlineMs;
		}

		private void send(string packet)
		{
			outgoing.Writer.TryWrite(packet);
		}

		private async Task run(string url)
		{
			try
			{
				await webSocket.ConnectAsync(new Uri(url), cancel.Token);
				isOpen = true;
				Interlocked.Exchange(ref lastPingTicks, DateTime.UtcNow.Ticks);
				Task sender = sendLoop();
				await receiveLoop();
				outgoing.Writer.TryComplete();
				await sender;
			}
			catch (Exception e)
			{
				received.Enqueue(new SocketIOEvent("error", new JSONData(e.Message)));
			}
			finish();
		}

		private async Task sendLoop()
		{
			try
			{
				await foreach (string packet in outgoing.Reader.ReadAllAsync())
					await webSocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(packet)), WebSocketMessageType.Text, true, cancel.Token);
				if (webSocket.State == WebSocketState.Open)
					await webSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", cancel.Token);
			}
			catch (Exception) { }
		}

		private async Task receiveLoop()
		{
			var buffer = new byte[16384];
			var message = new System.IO.MemoryStream();
			try
			{
				while (webSocket.State == WebSocketState.Open || webSocket.State == WebSocketState.CloseSent)
				{
					WebSocketReceiveResult r = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel.Token);
					if (r.MessageType == WebSocketMessageType.Close) break;
					message.Write(buffer, 0, r.Count);
					if (!r.EndOfMessage) continue;
					string packet = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
					message.SetLength(0);
					if (!handle(packet)) break;
				}
			}
			catch (Exception) { }
		}

		// Returns false when the packet ends the session.
		private bool handle(string packet)
		{
			if (packet.Length == 0) return true;
			switch (packet[0])
			{
				case '0':
					JSONNode open = JSONNode.Parse(packet.Substring(1));
					if (open["pingInterval"] != null)
						pingDeadlineMs = open["pingInterval"].AsInt + open["pingTimeout"].AsInt;
					received.Enqueue(new SocketIOEvent("open", open));
					send("40");
					return true;
				case '1':
					return false;
				case '2':
					Interlocked.Exchange(ref lastPingTicks, DateTime.UtcNow.Ticks);
					send("3" + packet.Substring(1));
					return true;
				case '4':
					return handleMessage(packet.Substring(1));
				default:
					return true;
			}
		}

		private bool handleMessage(string msg)
		{
			if (msg.Length == 0) return true;
			char type = msg[0];
			int i = 1;
			// A namespace other than "/" comes first ("/nsp,"), an ack id next; neither is used here.
			if (i < msg.Length && msg[i] == '/')
			{
				int comma = msg.IndexOf(',', i);
				i = comma < 0 ? msg.Length : comma + 1;
			}
			while (i < msg.Length && char.IsDigit(msg[i])) i++;
			JSONNode body = i < msg.Length ? JSONNode.Parse(msg.Substring(i)) : null;
			switch (type)
			{
				case '0':
					isConnected = true;
					connectedOnce = true;
					received.Enqueue(new SocketIOEvent("connect", body));
					return true;
				case '1':
					return false;
				case '2':
					if (body != null && body.Count > 0)
						received.Enqueue(new SocketIOEvent(body[0].Value, body.Count > 1 ? body[1] : null));
					return true;
				case '4':
					received.Enqueue(new SocketIOEvent("error", body));
					return true;
				// Acks and binary packets (types 3, 5 and 6) are dropped here, whereas a Socket.IO
				// client resolves the acks and rebuilds binary events from their attachments.
				default:
					return true;
			}
		}

		private void finish()
		{
			if (Interlocked.Exchange(ref closed, 1) == 1) return;
			isConnected = false;
			isOpen = false;
			if (connectedOnce) received.Enqueue(new SocketIOEvent("disconnect", null));
			received.Enqueue(new SocketIOEvent("close", null));
			cancel.Cancel();
			webSocket.Dispose();
		}
	}
}
