// Stand-in for the socket.io client library's SocketIOEvent: an event name and its data as a SimpleJSON node.
using SimpleJSON;

namespace SocketIO
{
	public class SocketIOEvent
	{
		public string name;
		public JSONNode dataNode;

		public SocketIOEvent(string name, JSONNode dataNode)
		{
			this.name = name;
			this.dataNode = dataNode;
		}

		public override string ToString()
		{
			return "SocketIOEvent: " + name + " " + dataNode;
		}
	}
}
