/// <summary>
/// Marks the buildings that units can be associated with (army camps, house buildings, defense armies).
/// </summary>
public interface IUnitHolder
{
}
