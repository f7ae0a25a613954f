// Stand-in for the iOS keychain plugin: checksums kept per key in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Keychain
{
	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "Keychain"); } }

	static Dictionary<string, string> Read() {
		var d = new Dictionary<string, string>();
		if (File.Exists(FilePath))
			foreach (string line in File.ReadAllLines(FilePath)) {
				int tab = line.IndexOf('\t');
				if (tab > 0) d[line.Substring(0, tab)] = line.Substring(tab + 1);
			}
		return d;
	}

	static void Write(Dictionary<string, string> d) {
		var lines = new List<string>();
		foreach (var kv in d) lines.Add(kv.Key + "\t" + kv.Value);
		File.WriteAllLines(FilePath, lines.ToArray());
	}

	public static string CreateChecksumForString(string data) {
		using (var md5 = MD5.Create()) {
			var sb = new StringBuilder();
			foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(data))) sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}

	public static void SaveChecksum(string checksum, string key) {
		var d = Read();
		d[key] = checksum;
		Write(d);
	}

	public static string LoadChecksum(string key) {
		string value;
		return Read().TryGetValue(key, out value) ? value : null;
	}

	public static void RenameChecksumKey(string oldKey, string newKey) {
		var d = Read();
		string value;
		if (!d.TryGetValue(oldKey, out value)) return;
		d.Remove(oldKey);
		d[newKey] = value;
		Write(d);
	}
}
