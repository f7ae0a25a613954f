/*
 * Encrypts text or files with a hybrid scheme and reads them back. Each encryption makes a fresh
 * random Rijndael key and IV (256-bit key, 256-bit block, CBC) and encrypts that key with the
 * caller's RSA public key. The output layout is a 4-byte encrypted-key length, a 4-byte IV length,
 * the encrypted key, the IV, then the ciphertext. Encrypt and EncryptFile write this layout, and
 * Decrypt and both DecryptFile overloads parse it with the same Rijndael settings. The RSA private
 * key in XML must match the public key used to encrypt.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public class Crypto
{
    /// <summary>
    /// Encodes the string as UTF-8 and returns the layout above as one byte array; because the key
    /// and IV are new on every call, the same text encrypts to different bytes each time.
    /// </summary>
    public static byte[] Encrypt(string dataToEncrypt, string publicKeyXml)
    {
        byte[] encryptedData = null;

        //Create a new instance of RSACryptoServiceProvider.
        var rsa = new RSACryptoServiceProvider();

        //Create a new instance of RijndaelManaged class.
        var rijndael = new RijndaelManaged();

        //Set Key Size to 256 bits.
        rijndael.KeySize = 256;

        //Block size: 256 bits.
        rijndael.BlockSize = 256;

        //Mode: CBC
        rijndael.Mode = CipherMode.CBC;

        //Create an encryptor using the generated key and initialization vector.
        ICryptoTransform encryptor = rijndael.CreateEncryptor();

        //Set the public key for encryption.
        rsa.FromXmlString(publicKeyXml);

        //Encrypt the symmetric key.
        byte[] rgbEncryptedKey = rsa.Encrypt(rijndael.Key, false);

        var lenK = new byte[4];
        var lenIV = new byte[4];

        // The encrypted key is as long as the RSA modulus in bytes, and the IV is one 32-byte
        // block, so a 2048-bit key gives lengths of 256 and 32; BitConverter stores both in the
        // machine's byte order.
        int lKey = rgbEncryptedKey.Length;
        lenK = BitConverter.GetBytes(lKey);
        int lIV = rijndael.IV.Length;
        lenIV = BitConverter.GetBytes(lIV);
        using (var ms = new MemoryStream())
        {
            // This header order is the order Decrypt and DecryptFile seek through, so the two
            // sides must change together.
            ms.Write(lenK, 0, 4);
            ms.Write(lenIV, 0, 4);
            ms.Write(rgbEncryptedKey, 0, lKey);
            ms.Write(rijndael.IV, 0, lIV);

            using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            {
                int count;
                int offset = 0;

                // blockSizeBytes can be any arbitrary size.
                int blockSizeBytes = rijndael.BlockSize/8;
                var data = new byte[blockSizeBytes];
                int bytesRead = 0;
                // Feeds the plaintext to the CryptoStream in 32-byte chunks until Read returns 0;
                // empty text makes the loop write nothing and leaves only the padding block.
                using (var inputStream = new MemoryStream(Encoding.UTF8.GetBytes(dataToEncrypt)))
                {
                    do
                    {
                        count = inputStream.Read(data, 0, blockSizeBytes);
                        offset += count;
                        cs.Write(data, 0, count);
                        bytesRead += blockSizeBytes;
                    } while (count > 0);
                    inputStream.Close();
                }
                // Emits the last block with padding (PKCS7 by default), so the ciphertext is
                // always a nonzero multiple of 32 bytes, and empty text still yields one 32-byte
                // block.
                cs.FlushFinalBlock();
                cs.Close();
            }

            // ToArray still works on a MemoryStream after the CryptoStream has closed it, so the
            // header plus ciphertext can be read here.
            encryptedData = ms.ToArray();
            ms.Close();
        }
        return encryptedData;
    }

    /// <summary>
    /// Reverses Encrypt: it recovers the Rijndael key with the RSA private key, then decrypts the
    /// rest and decodes it as UTF-8. It returns null only for a null array, and decryption failures
    /// surface as exceptions.
    /// </summary>
    public static string Decrypt(byte[] dataToDecrypt, string privateKeyXml)
    {
        if (dataToDecrypt == null)
            return null;

        string decryptedData = null;

        //Create a new instance of RSACryptoServiceProvider.
        var rsa = new RSACryptoServiceProvider();

        //Set the private key for decryption.
        rsa.FromXmlString(privateKeyXml);

        //Create a new instance of RijndaelManaged class.
        var rijndael = new RijndaelManaged();


        //Set Key Size to 256 bits.
        rijndael.KeySize = 256;

        //Block size: 256 bits.
        rijndael.BlockSize = 256;

        //Mode: CBC.
        rijndael.Mode = CipherMode.CBC;

        var lenK = new byte[4];
        var lenIV = new byte[4];

        using (var memS = new MemoryStream(dataToDecrypt))
        {
            memS.Seek(0, SeekOrigin.Begin);
            memS.Seek(0, SeekOrigin.Begin);
            // Only the first three bytes of each 4-byte length field are read, and the buffer's
            // fourth byte stays zero before the value is converted.
            memS.Read(lenK, 0, 3);
            memS.Seek(4, SeekOrigin.Begin);
            memS.Read(lenIV, 0, 3);
            int lK = BitConverter.ToInt32(lenK, 0);
            int lIV = BitConverter.ToInt32(lenIV, 0);
            // The ciphertext starts after both 4-byte fields, the key and the IV: with lengths 256
            // and 32 it starts at 8 + 256 + 32 = 296.
            int keyIndex = lK + lIV + 8;
            var ms = new byte[lK];
            var iv = new byte[lIV];
            memS.Seek(8, SeekOrigin.Begin);
            memS.Read(ms, 0, lK);
            memS.Seek(8 + lK, SeekOrigin.Begin);
            memS.Read(iv, 0, lIV);
            // Throws CryptographicException when the private key does not match the key that
            // encrypted the data; FileUtils catches that exception and returns null.
            byte[] rgbKey = rsa.Decrypt(ms, false);
            // The IV is 32 bytes, so this only works because BlockSize was set to 256 above to
            // match the encrypting side.
            ICryptoTransform decryptor = rijndael.CreateDecryptor(rgbKey, iv);

            using (var memL = new MemoryStream())
            {
                int count;
                int offset = 0;

                // blockSizeBytes can be any arbitrary size.
                int blockSizeBytes = rijndael.BlockSize/8;
                var data = new byte[blockSizeBytes];

                int bytesRead = 0;

                // Skips the header so that only ciphertext reaches the decryptor.
                memS.Seek(keyIndex, SeekOrigin.Begin);

                using (var cs = new CryptoStream(memL, decryptor, CryptoStreamMode.Write))
                {
                    do
                    {
                        count = memS.Read(data, 0, blockSizeBytes);
                        offset += count;
                        bytesRead += count;
                        cs.Write(data, 0, count);

                    } while (count > 0);

                    // Removes the padding from the final block; a wrong key or damaged data
                    // usually fails here with CryptographicException.
                    cs.FlushFinalBlock();
                    cs.Close();
                }

                decryptedData = Encoding.UTF8.GetString(memL.ToArray());
                memL.Close();
            }
            memS.Close();
        }
        return decryptedData;
    }

    /// <summary>
    /// Works like Encrypt but reads the raw bytes of srcFile and writes the layout to outFile,
    /// which FileMode.Create makes or overwrites.
    /// </summary>
    public static void EncryptFile(string srcFile, string outFile, string publicKeyXml)
    {
        //Create a new instance of RSACryptoServiceProvider.
        var rsa = new RSACryptoServiceProvider();

        //Create a new instance of RijndaelManaged class.
        var rijndael = new RijndaelManaged();

        //Set Key Size to 256 bits.
        rijndael.KeySize = 256;

        //Block size: 256 bits.
        rijndael.BlockSize = 256;

        //Mode: CBC
        rijndael.Mode = CipherMode.CBC;

        //Create an encryptor using the generated key and initialization vector.
        var encryptor = rijndael.CreateEncryptor();

        //Set the public key for encryption.
        rsa.FromXmlString(publicKeyXml);

        //Encrypt the symmetric key.
        byte[] rgbEncryptedKey = rsa.Encrypt(rijndael.Key, false);

        var lenK = new byte[4];
        var lenIV = new byte[4];

        int lengthK = rgbEncryptedKey.Length;
        lenK = BitConverter.GetBytes(lengthK);
        int lengthIV = rijndael.IV.Length;
        lenIV = BitConverter.GetBytes(lengthIV);

        using (var fs = new FileStream(outFile, FileMode.Create))
        {
            fs.Write(lenK, 0, 4);
            fs.Write(lenIV, 0, 4);
            fs.Write(rgbEncryptedKey, 0, lengthK);
            fs.Write(rijndael.IV, 0, lengthIV);

            using (var cs = new CryptoStream(fs, encryptor, CryptoStreamMode.Write))
            {
                int count;
                int offset = 0;


                // blockSizeBytes can be any arbitrary size.
                int blockSizeBytes = rijndael.BlockSize/8;
                var data = new byte[blockSizeBytes];
                int bytesRead = 0;
                using (var inputFile = new FileStream(srcFile, FileMode.Open))
                {
                    do
                    {
                        count = inputFile.Read(data, 0, blockSizeBytes);
                        offset += count;
                        cs.Write(data, 0, count);
                        bytesRead += blockSizeBytes;
                    } while (count > 0);
                    inputFile.Close();
                }
                cs.FlushFinalBlock();
                cs.Close();
            }
            fs.Close();
        }
    }

    /// <summary>
    /// Works like Decrypt, but parses srcFile and writes the raw plaintext bytes to outFile.
    /// </summary>
    public static void DecryptFile(string srcFile, string outFile, string privateKeyXml)
    {
        //Create a new instance of RSACryptoServiceProvider.
        var rsa = new RSACryptoServiceProvider();

        //Set the private key for decryption.
        rsa.FromXmlString(privateKeyXml);

        //Create a new instance of RijndaelManaged class.
        var rijndael = new RijndaelManaged();


        //Set Key Size to 256 bits.
        rijndael.KeySize = 256;

        //Block size: 256 bits.
        rijndael.BlockSize = 256;

        //Mode: CBC.
        rijndael.Mode = CipherMode.CBC;

        var lenK = new byte[4];
        var lenIV = new byte[4];


        using (var fsInput = new FileStream(srcFile, FileMode.Open))
        {
            fsInput.Seek(0, SeekOrigin.Begin);
            fsInput.Seek(0, SeekOrigin.Begin);
            fsInput.Read(lenK, 0, 3);
            fsInput.Seek(4, SeekOrigin.Begin);
            fsInput.Read(lenIV, 0, 3);
            int lK = BitConverter.ToInt32(lenK, 0);
            int lIV = BitConverter.ToInt32(lenIV, 0);
            int keyIndex = lK + lIV + 8;
            var ms = new byte[lK];
            var iv = new byte[lIV];
            fsInput.Seek(8, SeekOrigin.Begin);
            fsInput.Read(ms, 0, lK);
            fsInput.Seek(8 + lK, SeekOrigin.Begin);
            fsInput.Read(iv, 0, lIV);
            byte[] rgbKey = rsa.Decrypt(ms, false);
            ICryptoTransform decryptor = rijndael.CreateDecryptor(rgbKey, iv);

            // outFile is created only after the RSA step succeeds, so a mismatched private key
            // throws before any output file is touched.
            using (var fsOutput = new FileStream(outFile, FileMode.Create))
            {
                int count;
                int offset = 0;

                // blockSizeBytes can be any arbitrary size.
                int blockSizeBytes = rijndael.BlockSize/8;
                var data = new byte[blockSizeBytes];

                int bytesRead = 0;

                fsInput.Seek(keyIndex, SeekOrigin.Begin);

                using (var cs = new CryptoStream(fsOutput, decryptor, CryptoStreamMode.Write))
                {
                    do
                    {
                        count = fsInput.Read(data, 0, blockSizeBytes);
                        offset += count;
                        bytesRead += count;
                        cs.Write(data, 0, count);

                    } while (count > 0);

                    cs.FlushFinalBlock();
                    cs.Close();
                }
                fsOutput.Close();
            }
            fsInput.Close();
        }
    }

    /// <summary>
    /// Decrypts srcFile in memory and returns the plaintext as a UTF-8 string;
    /// FileUtils.LoadEncryptedFile reads saved files through this overload.
    /// </summary>
    public static string DecryptFile(string srcFile, string privateKeyXml)
    {
        string data = null;

        //Create a new instance of RSACryptoServiceProvider.
        var rsa = new RSACryptoServiceProvider();

        //Set the private key for decryption.
        rsa.FromXmlString(privateKeyXml);

        //Create a new instance of RijndaelManaged class.
        var rijndael = new RijndaelManaged();


        //Set Key Size to 256 bits.
        rijndael.KeySize = 256;

        //Block size: 256 bits.
        rijndael.BlockSize = 256;

        //Mode: CBC.
        rijndael.Mode = CipherMode.CBC;

        var lenK = new byte[4];
        var lenIV = new byte[4];

        // FileShare.ReadWrite lets the file open even while another handle holds it open for
        // writing.
        using (var fsInput = new FileStream(srcFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            fsInput.Seek(0, SeekOrigin.Begin);
            fsInput.Seek(0, SeekOrigin.Begin);
            fsInput.Read(lenK, 0, 3);
            fsInput.Seek(4, SeekOrigin.Begin);
            fsInput.Read(lenIV, 0, 3);
            int lK = BitConverter.ToInt32(lenK, 0);
            int lIV = BitConverter.ToInt32(lenIV, 0);
            int keyIndex = lK + lIV + 8;
            var ms = new byte[lK];
            var iv = new byte[lIV];
            fsInput.Seek(8, SeekOrigin.Begin);
            fsInput.Read(ms, 0, lK);
            fsInput.Seek(8 + lK, SeekOrigin.Begin);
            fsInput.Read(iv, 0, lIV);
            byte[] rgbKey = rsa.Decrypt(ms, false);
            ICryptoTransform decryptor = rijndael.CreateDecryptor(rgbKey, iv);

            using (var fsOutput = new MemoryStream())
            {
                int count;
                int offset = 0;

                // blockSizeBytes can be any arbitrary size.
                int blockSizeBytes = rijndael.BlockSize/8;
                var dataByte = new byte[blockSizeBytes];

                int bytesRead = 0;

                fsInput.Seek(keyIndex, SeekOrigin.Begin);

                using (var cs = new CryptoStream(fsOutput, decryptor, CryptoStreamMode.Write))
                {
                    do
                    {
                        count = fsInput.Read(dataByte, 0, blockSizeBytes);
                        offset += count;
                        bytesRead += count;
                        cs.Write(dataByte, 0, count);

                    } while (count > 0);

                    cs.FlushFinalBlock();
                    cs.Close();
                }
                data = Encoding.UTF8.GetString(fsOutput.ToArray());
                fsOutput.Close();
            }
            fsInput.Close();
        }
        return data;
    }
}
