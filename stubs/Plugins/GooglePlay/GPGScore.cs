// Stand-in for the Google Play Games plugin's score record.
public class GPGScore
{
	public string displayName;
	public long value;
	public long rank;
	public string avatarUrl;
	public string playerId;
}
