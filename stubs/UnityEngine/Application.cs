// A stand-in for the Unity engine, not the engine: the application's folders and the console log.
using System;
using System.IO;

namespace UnityEngine {
	public static class Application {
		public static bool isEditor { get { return false; } }

		/// <summary>A folder beside the running program, made when asked for.</summary>
		public static string dataPath { get { return Folder("Data"); } }
		public static string persistentDataPath { get { return Folder("PersistentData"); } }

		static string Folder (string name) {
			return Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, name)).FullName;
		}
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine(message); }
		public static void LogWarning (object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError (object message) { Console.WriteLine("Error: " + message); }
	}
}
