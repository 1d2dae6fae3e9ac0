using System.Security.Cryptography;
using System.Text;

public static class MD5Util
{
	/// <summary>
	/// Lowercase hex MD5 of the UTF-8 bytes of s.
	/// </summary>
	public static string Hash(string s)
	{
		byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(s));
		StringBuilder stringBuilder = new StringBuilder();
		foreach (byte b in hash)
		{
			stringBuilder.Append(b.ToString("x2"));
		}
		return stringBuilder.ToString();
	}
}
