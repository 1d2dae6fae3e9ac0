/// <summary>
/// Turns an integer into a bucket label: with size 10 and max 200, 37 gives "30-39" from GetRange
/// or "30" from GetRangeStart, and 200 or more gives "200+".
/// </summary>
public class StringUtils
{
	public static string GetRange(int v, int rangeSize, int max)
	{
		if (v >= max)
		{
			return max + "+";
		}

		int min = v - (v % rangeSize);
		int lowEnd = min + rangeSize - 1;			
		return min + "-" + lowEnd;
	}

	public static string GetRangeStart(int v, int rangeSize, int max)
	{
		if (v >= max)
		{
			return max + "+";
		}

		int min = v - (v % rangeSize);
		return min.ToString ();
	}
}
