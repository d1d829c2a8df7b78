using System.Collections.Generic;

/// <summary>
/// A value with its weight for a weighted random choice.
/// </summary>
public class ProportionValue<T>
{
	public float Proportion { get; set; }
	public T Value { get; set; }
}

public static class ProportionValue
{
	public static ProportionValue<T> Create<T>(float proportion, T value)
	{
		return new ProportionValue<T> { Proportion = proportion, Value = value };
	}

	/// <summary>
	/// Picks one value with a chance of its proportion over the sum of all proportions.
	/// </summary>
	public static T ChooseByRandom<T>(this IEnumerable<ProportionValue<T>> collection)
	{
		float total = 0f;
		foreach (ProportionValue<T> item in collection)
			total += item.Proportion;

		float rnd = UnityEngine.Random.value * total;
		ProportionValue<T> last = null;
		foreach (ProportionValue<T> item in collection)
		{
			if (item.Proportion <= 0f)
				continue;
			if (rnd < item.Proportion)
				return item.Value;
			rnd -= item.Proportion;
			last = item;
		}
		// Float rounding can leave rnd just above the last proportion.
		return last != null ? last.Value : default(T);
	}
}
