using System.Collections.Generic;

/// <summary>
/// A tactical position query; its dictionaries carry the values the query's tests read.
/// </summary>
public class Query
{
	public Dictionary<string, short> genericShortDic = new Dictionary<string, short>();
}
