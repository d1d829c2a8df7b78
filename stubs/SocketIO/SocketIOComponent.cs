// Stand-in for the socket.io client library's SocketIOComponent: a MonoBehaviour that keeps one
// connection (SocketIOConnection) and hands the events that arrived to the handlers from its Update.
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Threading;
using UnityEngine;

namespace SocketIO
{
	public class SocketIOComponent : MonoBehaviour
	{
		public string url = "ws://127.0.0.1:18001/socket.io/?EIO=4&transport=websocket";

		public bool gameIsPaused;
		public bool sockedClosedWhilePaused;
		public Thread pausedPingThread;
		public ClientWebSocket socket;

		private SocketIOConnection connection;
		private Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();

		public bool IsConnected { get { return connection != null && connection.isConnected; } }

		// Called before each connection: drops the previous connection and all handlers.
		public void init()
		{
			if (connection != null) connection.close();
			connection = null;
			socket = null;
			handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
			pausedPingThread = new Thread(RunPausedPingThread);
			sockedClosedWhilePaused = false;
			enabled = true;
		}

		public void Connect()
		{
			connection = new SocketIOConnection();
			connection.start(url);
			socket = connection.webSocket;
		}

		public void Close()
		{
			if (connection != null) connection.close();
		}

		public void On(string ev, Action<SocketIOEvent> callback)
		{
			List<Action<SocketIOEvent>> list;
			if (!handlers.TryGetValue(ev, out list))
				handlers[ev] = list = new List<Action<SocketIOEvent>>();
			list.Add(callback);
		}

		public void Off(string ev, Action<SocketIOEvent> callback)
		{
			List<Action<SocketIOEvent>> list;
			if (!handlers.TryGetValue(ev, out list)) return;
			list.Remove(callback);
			if (list.Count == 0) handlers.Remove(ev);
		}

		// True when exactly one handler is registered for the event.
		public bool isAddedAndIsSingleOn(string ev)
		{
			List<Action<SocketIOEvent>> list;
			return handlers.TryGetValue(ev, out list) && list.Count == 1;
		}

		public void Emit(string ev)
		{
			if (connection != null) connection.emit(ev, null);
		}

		public void Emit(string ev, string jsonData)
		{
			if (connection != null) connection.emit(ev, jsonData);
		}

		// Acknowledgements are not supported: the callback is never called.
		public void Emit(string ev, string jsonData, Action<JSONObject> callback)
		{
			Emit(ev, jsonData);
		}

		public void Emit(string ev, JSONObject data)
		{
			Emit(ev, data.ToString());
		}

		// While the game is paused nothing runs the frame loop; this thread watches the socket and
		// notes whether it closed in the meantime.
		public void RunPausedPingThread(object webSocket)
		{
			var ws = webSocket as ClientWebSocket;
			while (gameIsPaused)
			{
				if (ws == null || ws.State != WebSocketState.Open)
				{
					sockedClosedWhilePaused = true;
					return;
				}
				Thread.Sleep(500);
			}
		}

		public void Update()
		{
			if (connection == null) return;
			if (connection.pingTimedOut()) connection.close();
			SocketIOEvent e;
			while (enabled && connection != null && connection.received.TryDequeue(out e))
			{
				List<Action<SocketIOEvent>> list;
				if (!handlers.TryGetValue(e.name, out list)) continue;
				foreach (Action<SocketIOEvent> handler in list.ToArray())
					handler(e);
			}
		}

		public virtual void OnDestroy()
		{
			Close();
		}
	}
}
