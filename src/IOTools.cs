using System.IO;

/// <summary>
/// Whole-file writes and stream reads for the serializers.
/// </summary>
public static class IOTools {

	public static void WriteBytesToFile(string path, byte[] bytes) {
		File.WriteAllBytes(path, bytes);
	}

	public static void WriteTextToFile(string path, string text) {
		File.WriteAllText(path, text);
	}

	public static string StreamToString(Stream stream) {
		using (StreamReader reader = new StreamReader(stream)) {
			return reader.ReadToEnd();
		}
	}
}
