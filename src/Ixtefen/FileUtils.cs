/*
 * Loads and saves RSA/Rijndael-encrypted data through Crypto, with every file name resolved under
 * Application.persistentDataPath. The loaders turn a missing file, a missing resource or a
 * CryptographicException into null, but other exceptions reach the caller. The rename, delete and
 * exists helpers share the same path joining, so they act on the files the save and load methods
 * use.
 */
using System;
using System.IO;
using UnityEngine;
using System.Security.Cryptography;

namespace Ixtefen
{
	public static class FileUtils
	{
	    public static string LoadEncryptedFile(string filePath, string privateKey)
	    {
	        if (!IsFileExists(filePath))
	        {
	            return null;
	        }

	        try
	        {
	            // Only CryptographicException is mapped to null; IO errors and other failures
	            // propagate.
	            return Crypto.DecryptFile(GetFullPath(filePath), privateKey);
	        }
	        catch (CryptographicException)
	        {
	            return null;
	        }
	    }
	
		public static string LoadEncryptedResources(string filename, string privateKey)
		{
			// The cast throws if a resource of that name exists but is not a TextAsset.
			var asset = (TextAsset)Resources.Load(filename);
			if (asset != null)
			{
				var data = Decrypt(asset.bytes, privateKey);
				// The asset is unloaded after decryption, because its bytes are no longer needed
				// once the text has been produced.
				Resources.UnloadAsset(asset);
				return data;
			}

			return null;
		}

	    private static string Decrypt(byte[] data, string privateKey)
	    {
	        try
	        {
	            return Crypto.Decrypt(data, privateKey);
	        }
	        catch (CryptographicException)
	        {
	            return null;
	        }
	    }
	
		/// <summary>
		/// Returns false only when writing fails; an exception from Crypto.Encrypt propagates.
		/// </summary>
		public static bool SaveFileAsEncrypted(string data, string filename, bool isSourceEncrypted=false)
		{
			byte[] encryptedData = null;
			
			if (!isSourceEncrypted)
			{
				// Plain text is encrypted into the Crypto layout, with the value from
				// UserDData.GP11() passed as the key XML.
				encryptedData = Crypto.Encrypt(data, UserDData.GP11());
			}
			else
			{
				encryptedData = new byte[data.Length*2];
				// Copies the string's UTF-16 code units as raw bytes, two per char: "ab" becomes 4
				// bytes.
				Buffer.BlockCopy(data.ToCharArray(), 0, encryptedData, 0, encryptedData.Length);		
			}
			
			try
			{
				File.WriteAllBytes(GetFullPath(filename), encryptedData);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}
		
		public static bool RenameFile(string filename, string newFilename, bool force=true)
		{
		    // Names are compared as exact strings, so two spellings of the same path get past this
		    // check.
		    if (filename == newFilename)
		    {
		        return false;
		    }
		    
		    if (!IsFileExists(filename))
		    {
                Debug.LogWarning("RenameFile: File not found - " + filename);
		        return false;
		    }
		    
		    if (IsFileExists(newFilename))
		    {
		        if (force)
		        {
		            // With force, the existing target is deleted first, because File.Move fails
		            // when the destination exists.
		            DeleteFile(newFilename);
		        }
		        else
		        {
                    Debug.LogWarning("RenameFile: File already exists - " + newFilename);
		            return false;
		        }
		    }
			
			File.Move(GetFullPath(filename), GetFullPath(newFilename));
			return true;
		}
		
		public static void DeleteFile(string filename)
		{
			File.Delete(GetFullPath(filename));
		}
		
		public static bool IsFileExists(string filename)
		{
			return File.Exists(GetFullPath(filename));
		}
		
		public static string GetFullPath(string filename)
		{	
			// Joins with "/" and does not check for rooted or ".." names.
			return Application.persistentDataPath + "/" + filename;
		}
	}
}
