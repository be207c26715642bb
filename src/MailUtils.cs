using System.Security.Cryptography;
using System.Text;

// Helpers for the feedback form's mail request.
public static class MailUtils
{
	/// <summary>
	/// Lowercase hex MD5 of the string's UTF-8 bytes, which the mail script checks as the hash.
	/// </summary>
	public static string getMD5(string input)
	{
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
		StringBuilder sb = new StringBuilder(hash.Length * 2);
		foreach (byte b in hash)
		{
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}
}
