// Stand-in for the native zip plugin: unzips with System.IO.Compression, overwriting existing files.
using System.IO;
using System.IO.Compression;

public static class ZipUtil
{
	public static void Unzip(string zipFilePath, string location) {
		using (ZipArchive zip = ZipFile.OpenRead(zipFilePath)) {
			foreach (ZipArchiveEntry entry in zip.Entries) {
				string path = Path.Combine(location, entry.FullName);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				if (entry.Name.Length > 0) entry.ExtractToFile(path, true);
			}
		}
	}
}
