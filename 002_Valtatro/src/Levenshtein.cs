/// <summary>
/// Edit distance between two strings: the fewest single-character insertions, deletions and
/// substitutions that turn one into the other.
/// </summary>
public static class Levenshtein
{
	public static int Distance(string a, string b)
	{
		// previous[j] is the distance between the first i-1 characters of a and the first j of b.
		int[] previous = new int[b.Length + 1];
		int[] current = new int[b.Length + 1];

		for (int j = 0; j <= b.Length; j++)
		{
			previous[j] = j;
		}

		for (int i = 1; i <= a.Length; i++)
		{
			current[0] = i;
			for (int j = 1; j <= b.Length; j++)
			{
				int cost = (a[i - 1] == b[j - 1]) ? 0 : 1;
				int deletion = previous[j] + 1;
				int insertion = current[j - 1] + 1;
				int substitution = previous[j - 1] + cost;
				current[j] = System.Math.Min(System.Math.Min(deletion, insertion), substitution);
			}

			int[] swap = previous;
			previous = current;
			current = swap;
		}

		return previous[b.Length];
	}
}
