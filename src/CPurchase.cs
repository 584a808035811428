/*
 * Keeps purchase information in PlayerPrefs under "PInfo" in encrypted form, and decrypts a fixed
 * built-in Base64 text on request. UpdatePurchaseInfo encrypts through EncryptString and
 * GetPurchaseInfo reverses it through DecryptString. Both derive the AES key and IV from the same
 * password in the same order, so stored text reads back only through this pair.
 */
using UnityEngine;

using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public class CPurchase {

    private const string strP1 = "<product-id>";

    public CPurchase() {
        
    }

    void RecoverPurchase()
    {
    }

    public static void Initialize()
    {
    }

    public static string GetBaseInfo() {
        string strInfo = DecryptString("HLl4c8RiAKh9vLnqGM0tuJsbepudOtTaO+lpRq/M9bJNI6cUPmDg9/bYABnhKVX1VO1JKd68Qomg9lH3QDuX/AzGRPUUWYmfo6EQ8UsKmyHXi+qUh3cZf/LpqgkQcTaQdRW9O0veMWEudTdh/OEEaCjPQNAPpbF+7vVFOHj0JNODO1g6xLyZmU1+VmuHVFNU7yAb0rNIA3SYXxMWtY8sVTAMSl42GOyfjARRZX/SL9lSYTw5lRa4XO7Z+oL5icctv6rYWNrTqMmR84mnZNq616PVm0BFz7cg1EYDoV7VkmKWqA1hRb6YpRnN1SdgRuEoA+IdCJtperHHB7uT8RS9Y9QBUy26z6x6ix5QuXFgx4NfsrGI93zuGuvuhjw88oZ+OC+k9Z0JlQ2k70JMYo7uNjC0gumFF/Hd3zK5NwRWoC58aQScX3apTghoEl6j4Nm+Z3phf+LNVVI395RoRzteL3ilQQPrmcuoJ4sT2pI94o1LeLLLuvMAgRyzli+WXl9YoUA37elM2nE1IT/PurckV1PxdsyGxafuVFGY6wD+nZANfaFAyPmVJAlkdJxerxDGLgtKhnpF2AdjfALR8kk+QbpuoU/1eZhAoNCh91lhhMi4sTdan0WZHxxh3O4AHkWFuq1VdqFGDSLj7BqOu4p1AKXC8j97UC4XrkObWneFP4D159mcZ3pM7uCV4mbqYbIpSEz6tMI+sN0ugJrRIxHWzxDcS2r2KXGOe3ro9iK9jXbNLCfkCwjYOwG6BxiBwMFqdye4kXBcCfjKJhL+MfqEyY4R0Tv0IC1dvWJwrc6XwrzmNj8tCjuG92hp+Cc3CCqyG2xD2sM9+ERa1zSbzORWz8loZbHP191a7KfqLyi/Vej+vc6hI+cTwS5VVlWX6gUr", "<encryption-password>");
        return strInfo;
    }

    public static string GetPurchaseInfo() {
        // If the stored text is not Base64, Convert.FromBase64String throws before the guarded
        // read.
        string strInfo = PlayerPrefs.GetString("PInfo");
        return DecryptString(strInfo, "<encryption-password>");
    }

    public static void UpdatePurchaseInfo(string strInfo){
        PlayerPrefs.SetString("PInfo", EncryptString(strInfo, "<encryption-password>"));
    }

    /// <summary>
    /// The text becomes UTF-16 bytes, is encrypted by RijndaelManaged with its defaults (128-bit
    /// blocks, CBC, PKCS7 padding), and is returned as Base64. Padding rounds up to the next 16
    /// bytes: "ab" is 4 bytes, grows to 16, and becomes 24 Base64 characters.
    /// </summary>
    private static string EncryptString(string InputText, string Password)
    {
        RijndaelManaged objEncrypt = new RijndaelManaged();
        byte[] rgbInput = Encoding.Unicode.GetBytes(InputText);
        // The salt is the ASCII digits of the password's length; for example, a 12-character
        // password gives the salt "12".
        byte[] rgbSalt = Encoding.ASCII.GetBytes(Password.Length.ToString());
        PasswordDeriveBytes passwordDeriveBytes = new PasswordDeriveBytes(Password, rgbSalt);
        // The key (32 bytes) and then the IV (16 bytes) are drawn in turn from one derivation
        // stream. DecryptString must draw them in the same order to get the same pair.
        ICryptoTransform encryptor = objEncrypt.CreateEncryptor(passwordDeriveBytes.GetBytes(32), passwordDeriveBytes.GetBytes(16));
        MemoryStream temAESecStream = new MemoryStream();
        CryptoStream temCryptStream = new CryptoStream(temAESecStream, encryptor, CryptoStreamMode.Write);
        temCryptStream.Write(rgbInput, 0, rgbInput.Length);
        temCryptStream.FlushFinalBlock();
        // ToArray is read after FlushFinalBlock so the padded last block is included.
        byte[] rgbOutput = temAESecStream.ToArray();
        temAESecStream.Close();
        temCryptStream.Close();

        return Convert.ToBase64String(rgbOutput);
    }

    private static string DecryptString(string InputText, string Password)
    {

        RijndaelManaged RijndaelCipher = new RijndaelManaged();
        byte[] EncryptedData = Convert.FromBase64String(InputText);
        byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());
        PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);
        ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
        MemoryStream memoryStream = new MemoryStream(EncryptedData);
        CryptoStream cryptoStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);
        // Plaintext is never longer than its ciphertext, so this buffer is large enough.
        byte[] PlainText = new byte[EncryptedData.Length];
        // A crypto stream may hand back less than was asked for, so it is read to its end. A
        // table this password can't open still gives back the blocks read before its last one,
        // as the single read did.
        int DecryptedCount = 0;
        int nRead;
        try
        {
            while ((nRead = cryptoStream.Read(PlainText, DecryptedCount, PlainText.Length - DecryptedCount)) > 0)
                DecryptedCount += nRead;
        }
        catch (CryptographicException)
        {
        }
        memoryStream.Close();
        cryptoStream.Close();
        // Only the bytes actually read are decoded, so the buffer's unused tail is dropped.
        string DecryptedData = Encoding.Unicode.GetString(PlainText, 0, DecryptedCount);
        return DecryptedData;
    }
}
