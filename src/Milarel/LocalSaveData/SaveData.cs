namespace Milarel.LocalSaveData
{
	using System;
	using System.IO;
	using System.Text.Json;
	using UnityEngine;

	/// <summary>
	/// Base of what is saved: one JSON file per class in Application.persistentDataPath.
	/// </summary>
	public abstract class SaveData : ScriptableObject
	{
		private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		private static string FilePath(Type type)
		{
			return Path.Combine(Application.persistentDataPath, type.Name + ".json");
		}

		/// <summary>
		/// Null when nothing is saved yet; a file that cannot be read throws.
		/// </summary>
		public static T Load<T>() where T : SaveData
		{
			var path = FilePath(typeof(T));
			return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), options) : null;
		}

		public static void Delete<T>() where T : SaveData
		{
			File.Delete(FilePath(typeof(T)));
		}

		public void Save()
		{
			File.WriteAllText(FilePath(GetType()), JsonSerializer.Serialize(this, GetType(), options));
		}
	}
}
