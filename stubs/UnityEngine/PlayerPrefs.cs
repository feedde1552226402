// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a JSON file beside the program,
// and JsonUtility on System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		static Store store;

		static string FilePath => Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");

		/// <summary>Read back from the file on first use.</summary>
		static Store Values => store ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) : new Store();

		public static int GetInt(string key, int defaultValue = 0) => Values.ints.TryGetValue(key, out int value) ? value : defaultValue;

		public static void SetInt(string key, int value) => Values.ints[key] = value;

		public static string GetString(string key) => Values.strings.TryGetValue(key, out string value) ? value : "";

		public static void SetString(string key, string value) => Values.strings[key] = value;

		public static bool HasKey(string key) => Values.ints.ContainsKey(key) || Values.strings.ContainsKey(key);

		/// <summary>
		/// Only this call writes the file in this stub; Unity also writes PlayerPrefs to disk when
		/// the application quits.
		/// </summary>
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, options));

		public static void DeleteAll() => store = new Store();
	}

	/// <summary>Public fields to and from JSON.</summary>
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		/// <summary>
		/// System.Text.Json also writes public properties and skips private [SerializeField]
		/// fields, unlike Unity's JsonUtility, which writes public and [SerializeField] fields
		/// only.
		/// </summary>
		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

		/// <summary>Fields missing from the JSON keep their values, in nested objects too.</summary>
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			Overwrite(JsonDocument.Parse(json).RootElement, objectToOverwrite);
		}

		static void Overwrite(JsonElement json, object target)
		{
			foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (!json.TryGetProperty(field.Name, out var value))
				{
					continue;
				}
				object current = field.GetValue(target);
				if (value.ValueKind == JsonValueKind.Object && current != null)
				{
					Overwrite(value, current);
				}
				else
				{
					field.SetValue(target, value.Deserialize(field.FieldType, options));
				}
			}
		}
	}
}
