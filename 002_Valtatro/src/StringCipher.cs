using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

/// <summary>
/// This class encrypts/decrypts the data passed to it. 
/// </summary>
public static class StringCipher
{
    // This constant string is used as the salt for the key derivation and as the IV.
    // The IV must be as long as the block size (16 bytes), so this string has 16 characters.
    private const string initVector = "SALT_PLACEHOLDER";

    // This constant is used to determine the keysize of the encryption algorithm.
    private const int keysize = 256;

    /// <summary>
    /// Function used to encrypt the data
    /// </summary>
    /// <param name="plainText">string that represents the data to be encrypted</param>
    /// <param name="passPhrase">string that represents the key to be used for encryption</param>
    /// <returns>Encrypted string of the data passed</returns>
    public static string Encrypt(string plainText, string passPhrase)
    {
        // Encrypt and Decrypt must use the same salt, key size, mode and padding, or decryption
        // fails or returns garbage.
        byte[] initVectorBytes = Encoding.UTF8.GetBytes(initVector);
        byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
        // PBKDF2 with the default iteration count. The salt and the IV are the same bytes.
        Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(passPhrase, initVectorBytes);
        // keysize / 8 = 256 / 8 = 32 key bytes. The block size stays at Rijndael's default of 16
        // bytes.
        byte[] keyBytes = password.GetBytes(keysize / 8);
        RijndaelManaged symmetricKey = new RijndaelManaged();
        symmetricKey.Padding = PaddingMode.PKCS7;
        symmetricKey.Mode = CipherMode.CBC;
        ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);
        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
            {
                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                // Writes the final padded block, and it must come before ToArray or the last block
                // is lost. For example, 20 plaintext bytes become 32 ciphertext bytes and 44
                // Base64 characters.
                cryptoStream.FlushFinalBlock();
                byte[] cipherTextBytes = memoryStream.ToArray();
                memoryStream.Close();
                cryptoStream.Close();
                return Convert.ToBase64String(cipherTextBytes);
            }
        }
    }

    /// <summary>
    /// Function used to decrypt the data given
    /// </summary>
    /// <param name="cipherText">string that we need to decrypt</param>
    /// <param name="passPhrase">string that represents the key to be used to decrypt</param>
    /// <returns>Decrypted string of the string passed as parameter</returns>
    public static string Decrypt(string cipherText, string passPhrase)
    {
        byte[] initVectorBytes = Encoding.UTF8.GetBytes(initVector);
        // Throws FormatException on text that is not Base64. SaveManager.Load catches this.
        byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
        Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(passPhrase, initVectorBytes);
        byte[] keyBytes = password.GetBytes(keysize / 8);
        RijndaelManaged symmetricKey = new RijndaelManaged();
        symmetricKey.Padding = PaddingMode.PKCS7;
        symmetricKey.Mode = CipherMode.CBC;
        ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);
        using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
        {
            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
            {
                // With PKCS7 the plaintext is always shorter than the ciphertext, so this buffer
                // is big enough.
                byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                int decryptedByteCount = cryptoStream.ReadAtLeast(plainTextBytes, plainTextBytes.Length, false);
                memoryStream.Close();
                cryptoStream.Close();
                // Only the bytes actually read are decoded, so the unused tail of the buffer is
                // ignored.
                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
            }
        }
    }
}
