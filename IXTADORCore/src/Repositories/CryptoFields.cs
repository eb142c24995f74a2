/*
 * Static settings shared by the string encryption and decryption code: an initialization vector, a
 * key size in bits, a pass phrase and a salt value.
 */
namespace ValbeLia.IxtadorCore.Repositories
{
	/// <summary>
	/// Holds the application specific settings used for encrypting and decrypting strings.
	/// </summary>
	class CryptoFields
	{
		//---------------------------------------------------------------------------
		internal static string InitVector = "<init-vector-16>";
		internal static int BitsInKey = 256;
		internal static string PassPhrase = "<pass-phrase>";
		internal static string SaltValue = "<salt-value>";
	}
}
