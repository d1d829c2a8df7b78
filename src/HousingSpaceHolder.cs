/// <summary>
/// Anything able to report its available housing space as an int.
/// </summary>
public interface HousingSpaceHolder
{
	int getHousingSpaceAvaliable();
}
