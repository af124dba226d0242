// Stand-in for the native encryption helper that decrypts a messaging-app invite token into a
// friend's user id (256-bit Rijndael). Its key is not in the tree, so no token can be decrypted:
// every call fails the way a bad token does.
using System.Security.Cryptography;

public static class Encryption
{
	public static string DecryptRJ256(string encrypted)
	{
		throw new CryptographicException("DecryptRJ256: no key");
	}
}
