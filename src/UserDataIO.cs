/*
 * Loads and saves encrypted save files, each with a backup copy whose name adds _Bakup. On Android
 * and iOS, saving also stores a checksum of the written bytes in the keychain. Loading verifies
 * that checksum, decrypts, and falls back to the backup when the main file is missing or fails
 * either step. A failing file is renamed aside with the reason in its name, and each successful
 * main load refreshes the backup, subject to CanSaveBackupFile unless forced.
 */
using UnityEngine;

public static class UserDataIO
{
    /// <summary>
    /// The main file and its backup each keep their own checksum key, the one SaveFile stores
    /// for the file it writes.
    /// </summary>
    const string backupSubFix = "_Bakup";
    const string backupTempFix = "_Tmp";
    static string checksumSubFix = "_CheckSum";

    public static string LoadFile(string filename)
    {
        return LoadFile (filename, filename + checksumSubFix);
    }

    public static bool SaveFile(string data, string filename, bool isSourceEncrypted = false)
    {
        return SaveFile (data, filename, filename + checksumSubFix, isSourceEncrypted);
    }

    public static bool RenameFile(string filename, string newFilename, bool force = true)
    {

        bool ret = Ixtefen.FileUtils.RenameFile (filename, newFilename, force);
        if (ret) {
            // The checksum key is renamed along with the file, so the moved file still verifies.
            Keychain.RenameChecksumKey (filename+checksumSubFix, newFilename+checksumSubFix);
        }
        return ret;
    }

    static string LoadFile(string filename, string checksumName)
    {

         string backupFilename = filename + backupSubFix;


        string ret = null;

        //main file
        if (Ixtefen.FileUtils.IsFileExists (filename)) {
            ret = ReadFileRawString(filename, checksumName);
        } else {
            Debug.LogError (">>>>> Main Save is not Exist");
        }


        //backup if main save is not valid
        if (ret == null && Ixtefen.FileUtils.IsFileExists (backupFilename)) {
			Debug.LogError ("Main Save is Failed: "+filename+ "   --> Using backup: "+ backupFilename);
            // The backup is checked against its own checksum key and, as a backup, does not
            // refresh itself.
            ret = ReadFileRawString (backupFilename, backupFilename + checksumSubFix, true);
        }
        return ret;
    }

	static byte [] ReadFileBytes(string filename)
    {
        byte [] ret = null;
        try
        {
            ret = System.IO.File.ReadAllBytes ( Ixtefen.FileUtils.GetFullPath(filename));

        }
        catch(System.IO.FileNotFoundException )
        {

            // A missing file gives null; other IO exceptions reach the caller.
            return null;
        }
        return ret;
    }

	static string ReadFileRawString(string filename, string checksumName, bool isBackup = false)
    {
		byte [] bytes = ReadFileBytes (filename);

        if (bytes != null)
        {
            // Checksums are verified only on Android and iOS, the same platforms where SaveFile
            // writes them; a missing stored checksum also fails the check.
            if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if( !IsChecksumCorrect( System.Text.Encoding.ASCII.GetString(bytes),checksumName))
                {
                    Debug.LogError ("CheckSum_Error: "+ filename);
                    // The failing file is moved aside, so the next load finds no main file and
                    // goes straight to the backup.
                    BackupData (filename, "CheckSum_Error");
                    return null;
                }
            }

            try
            {
            string ret = Crypto.Decrypt (bytes, UserDData.GP12());

                if (isBackup == false) {// main file loaded, refresh its backup copy
                    SaveBackupFile (ret, filename);
                }
                return ret;
            }
            catch(System.Security.Cryptography.CryptographicException )
            {

                Debug.LogError ("Cyrpto_Error: "+ filename);
                BackupData (filename, "Cyrpto_Error");
                return null;
            }
        }
        return null;
    }

    static void BackupData(string filename, string backupReason)
    {
        // Example: file save with reason CheckSum_Error becomes save_CheckSum_Error, or
        // save_CheckSum_Error_Last if that name already exists.
        string newFilename = filename + "_" + backupReason;

        //if the new filename already exist, append new for next time use
        if (Ixtefen.FileUtils.IsFileExists (newFilename) && string.Equals(backupReason, backupSubFix) == false) {
            newFilename += "_Last"; // in order to reserve the last backup data
        }
        RenameFile (filename, newFilename);
    }

    static bool SaveFile(string data, string filename, string checksumName, bool isSourceEncrypted = false)
    {


        byte [] bytes = null;
        if (isSourceEncrypted == false) {
            bytes = Crypto.Encrypt (data, UserDData.GP11());
        } else {
            // Already encrypted text is stored as its raw UTF-16 chars at two bytes each, so "ab"
            // gives four bytes.
            bytes = new byte[data.Length * sizeof(char)];
            System.Buffer.BlockCopy(data.ToCharArray(), 0, bytes, 0, bytes.Length);
        }

        try
        {
            System.IO.File.WriteAllBytes (Ixtefen.FileUtils.GetFullPath(filename), bytes);
        }
        catch(System.SystemException )
        {

            return false;
        }

        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // The checksum covers the bytes read as ASCII, the same form that ReadFileRawString
            // checks.
            string rawString = System.Text.Encoding.ASCII.GetString(bytes);
            string checksum = Keychain.CreateChecksumForString( rawString);
            Keychain.SaveChecksum(checksum, checksumName);
        }


        return true;
    }

    static bool IsChecksumCorrect(string data,  string name)
    {
        string savedChecksum = Keychain.LoadChecksum(name);

        if (string.IsNullOrEmpty(savedChecksum))
            return false;

        string calculatedChecksum = Keychain.CreateChecksumForString (data);

        if (savedChecksum != calculatedChecksum) {
            return false;
        }
        return true;
    }

    static long backupTimeStamp = 0;
    static long backupInterval = 60; // 60 S

    public static void SaveBackupFile(string data, string filename, bool force = false)
    {
		// The old backup first moves to a _Tmp name, then the data is checked as XML and written.
		// On any failure the temp file is renamed back; otherwise it is deleted. These direct
		// renames leave checksum keys alone, and those keys still match the old backup after a
		// rollback.
		if (force || CanSaveBackupFile) {
			string backupFilename = filename + backupSubFix;
			string tmpFilename = backupFilename + backupTempFix;
			
			//rename temp
			Ixtefen.FileUtils.RenameFile (backupFilename, tmpFilename, true);	
			
			//check content...
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument ();
                // No external DTDs or entities are fetched while checking the data.
                doc.XmlResolver = null;
                // Data that does not parse as XML is never written to the backup; the old backup
                // is put back from the temp name.
                doc.LoadXml (data);
            }
            catch (System.Exception e)
            {
                Debug.LogError (">>>BackupFile XML parse Error: " + e.Message);
                Ixtefen.FileUtils.RenameFile (tmpFilename, backupFilename, true);
                return;
            }


			//save data to 1
			if (!SaveFile(data, backupFilename)) {
				
				Debug.LogError (">>>Backup Failed!! Rollback: " + backupFilename);
				
				//rollback 2 --> 1
				Ixtefen.FileUtils.RenameFile (tmpFilename, backupFilename , true);					
			}             

			//remove temp
			if (Ixtefen.FileUtils.IsFileExists (tmpFilename)) {
			
				Ixtefen.FileUtils.DeleteFile (tmpFilename);
			}	
		}
    }

    public static bool CanSaveBackupFile
    {
        get{
    
            // Returns false only when a stored stamp lies less than backupInterval seconds in the
            // past, e.g. stamp 1000 and now 1030, and then moves the stamp to now. A zero or
            // future stamp allows the save.
            long currentTimestamp = Ixtefen.Utils.GetGMTInSeconds();

            if (backupTimeStamp > 0) {


                if (backupTimeStamp > currentTimestamp) {
                    return true;
                } else {
                    long diff = currentTimestamp - backupTimeStamp;
                    if (diff < backupInterval) {
                        backupTimeStamp = currentTimestamp;
                        return false;
                    }
                }
            }
            return true;

        }
    }
}
