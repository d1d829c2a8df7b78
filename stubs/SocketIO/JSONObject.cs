// Stand-in for the JSONObject class that ships with the socket.io client library (global namespace):
// a flat object of string fields, written as JSON.
using System.Collections.Generic;
using SimpleJSON;

public class JSONObject
{
	private readonly JSONClass fields = new JSONClass();

	public JSONObject(Dictionary<string, string> dic)
	{
		foreach (var p in dic)
			fields[p.Key] = p.Value;
	}

	public override string ToString()
	{
		return fields.ToString();
	}
}
