// Replacement for LitJson (JsonData, JsonMapper), which no package registry here serves: a working JSON value
// on System.Text.Json with only the members that the game's scripts call. A missing key reads as null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace LitJson
{
	public class JsonData
	{
		Dictionary<string, JsonData> objectValues;
		List<JsonData> arrayValues;
		object value;

		public JsonData() { }

		JsonData(object value) { this.value = value; }

		public static implicit operator JsonData(string value) => new JsonData(value);
		public static implicit operator JsonData(int value) => new JsonData((long)value);
		public static implicit operator JsonData(bool value) => new JsonData(value);

		/// <summary>
		/// A non-boolean value is parsed from its string here; LitJson throws InvalidCastException
		/// instead.
		/// </summary>
		public static explicit operator bool(JsonData data) => data.value is bool b ? b : bool.Parse(data.value.ToString());

		Dictionary<string, JsonData> Object => objectValues ??= new Dictionary<string, JsonData>();
		List<JsonData> Array => arrayValues ??= new List<JsonData>();

		public ICollection<string> Keys => Object.Keys;

		/// <summary>
		/// Gives 0 for a value that is neither an array nor an object; LitJson throws
		/// InvalidOperationException there.
		/// </summary>
		public int Count => arrayValues?.Count ?? objectValues?.Count ?? 0;

		public JsonData this[string key]
		{
			// A missing key gives null here; LitJson throws KeyNotFoundException.
			get => Object.TryGetValue(key, out JsonData v) ? v : null;
			set => Object[key] = value;
		}

		public JsonData this[int index]
		{
			get => Array[index];
			set => Array[index] = value;
		}

		public int Add(object item)
		{
			Array.Add(item as JsonData ?? new JsonData(item));
			return Array.Count - 1;
		}

		public override string ToString() => value is double d ? d.ToString("R", CultureInfo.InvariantCulture) : value?.ToString() ?? (arrayValues != null ? "JsonData array" : "JsonData object");

		public string ToJson()
		{
			using MemoryStream stream = new MemoryStream();
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream)) Write(writer);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		void Write(Utf8JsonWriter writer)
		{
			if (arrayValues != null)
			{
				writer.WriteStartArray();
				arrayValues.ForEach(v => Write(writer, v));
				writer.WriteEndArray();
			}
			else if (value == null)
			{
				writer.WriteStartObject();
				foreach (KeyValuePair<string, JsonData> pair in Object)
				{
					writer.WritePropertyName(pair.Key);
					Write(writer, pair.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is string s) writer.WriteStringValue(s);
			else if (value is bool b) writer.WriteBooleanValue(b);
			else if (value is long l) writer.WriteNumberValue(l);
			else writer.WriteNumberValue((double)value);
		}

		static void Write(Utf8JsonWriter writer, JsonData data)
		{
			if (data == null) writer.WriteNullValue();
			else data.Write(writer);
		}

		internal static JsonData From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JsonData o = new JsonData();
					foreach (JsonProperty p in e.EnumerateObject()) o[p.Name] = From(p.Value);
					return o;
				case JsonValueKind.Array:
					JsonData a = new JsonData { arrayValues = new List<JsonData>() };
					a.arrayValues.AddRange(e.EnumerateArray().Select(From));
					return a;
				case JsonValueKind.String: return new JsonData(e.GetString());
				case JsonValueKind.True: return new JsonData(true);
				case JsonValueKind.False: return new JsonData(false);
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? new JsonData(l) : new JsonData(e.GetDouble());
				default: return null;
			}
		}
	}

	public static class JsonMapper
	{
		public static JsonData ToObject(string json)
		{
			using JsonDocument document = JsonDocument.Parse(json);
			return JsonData.From(document.RootElement);
		}
	}
}
