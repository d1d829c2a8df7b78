/// <summary>
/// Iteration contract: call hasNext before next, which returns items as object.
/// </summary>
public interface IIterator
{
	bool hasNext();

	object next();
}
