public static class QueryNames
{
	/// <summary>
	/// The query name for one entity, e.g. "Query_&lt;entity_name&gt;_Range_Spots_Of_Target" for
	/// "Archer" gives "Query_Archer_Range_Spots_Of_Target".
	/// </summary>
	public static string constructQueryOfEntity(string entityName, string queryName)
	{
		return queryName.Replace("<entity_name>", entityName);
	}
}
