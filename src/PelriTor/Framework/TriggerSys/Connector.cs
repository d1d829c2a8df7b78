/*
 * How conditions combine: all must hold (AND) or any one (OR).
 */
namespace PelriTor.Framework.TriggerSys
{
	public enum Connector
	{
		AND,
		OR
	}
}
