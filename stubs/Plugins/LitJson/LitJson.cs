// Stand-in for LitJson (JsonMapper, JsonData, JsonWriter) with the behaviour the game relies on: a
// missing key reads null, (float) takes any number, (long) takes any integer. Parsing and writing
// are System.Text.Json's.
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;

namespace LitJson
{
	public static class JsonMapper
	{
		private static readonly JsonDocumentOptions options = new JsonDocumentOptions
		{
			CommentHandling = JsonCommentHandling.Skip,
			AllowTrailingCommas = true
		};

		// Throws on text that is not JSON. The JSON null gives null.
		public static JsonData ToObject(string json)
		{
			JsonNode node = JsonNode.Parse(json, null, options);
			return node == null ? null : new JsonData(node);
		}
	}

	public class JsonData
	{
		private readonly JsonNode node;

		// An empty value (nothing parsed yet).
		public JsonData()
		{
		}

		internal JsonData(JsonNode node)
		{
			this.node = node;
		}

		// An object's member; null when the key is missing or its value is the JSON null.
		public JsonData this[string key]
		{
			get
			{
				JsonNode child;
				return ((JsonObject)node).TryGetPropertyValue(key, out child) && child != null ? new JsonData(child) : null;
			}
		}

		// An array's element; null when it is the JSON null.
		public JsonData this[int index]
		{
			get
			{
				JsonNode child = ((JsonArray)node)[index];
				return child == null ? null : new JsonData(child);
			}
		}

		// Elements of an array or members of an object.
		public int Count
		{
			get { return node is JsonArray ? ((JsonArray)node).Count : ((JsonObject)node).Count; }
		}

		public bool IsArray
		{
			get { return node is JsonArray; }
		}

		public string ToJson()
		{
			return node.ToJsonString(JsonWriter.Options);
		}

		private T Value<T>(JsonValueKind kind, string what)
		{
			T value;
			if (node is JsonValue && node.GetValueKind() == kind && node.AsValue().TryGetValue(out value))
			{
				return value;
			}
			throw new InvalidCastException("Instance of JsonData doesn't hold " + what + ": " + node.ToJsonString());
		}

		public static explicit operator int(JsonData data)
		{
			return data.Value<int>(JsonValueKind.Number, "an int");
		}

		public static explicit operator long(JsonData data)
		{
			return data.Value<long>(JsonValueKind.Number, "a long");
		}

		public static explicit operator double(JsonData data)
		{
			return data.Value<double>(JsonValueKind.Number, "a number");
		}

		public static explicit operator float(JsonData data)
		{
			return (float)data.Value<double>(JsonValueKind.Number, "a number");
		}

		public static explicit operator bool(JsonData data)
		{
			return data.node.GetValueKind() == JsonValueKind.False ? false : data.Value<bool>(JsonValueKind.True, "a bool");
		}

		public static explicit operator string(JsonData data)
		{
			return data.Value<string>(JsonValueKind.String, "a string");
		}
	}

	// Writes JSON into the StringBuilder; each complete top-level value is appended when it ends.
	public class JsonWriter
	{
		internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		private readonly StringBuilder builder;
		private readonly MemoryStream stream = new MemoryStream();
		private readonly Utf8JsonWriter writer;

		public JsonWriter(StringBuilder builder)
		{
			this.builder = builder;
			writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
		}

		public void WriteObjectStart()
		{
			writer.WriteStartObject();
		}

		public void WriteObjectEnd()
		{
			writer.WriteEndObject();
			Flush();
		}

		public void WriteArrayStart()
		{
			writer.WriteStartArray();
		}

		public void WriteArrayEnd()
		{
			writer.WriteEndArray();
			Flush();
		}

		public void WritePropertyName(string name)
		{
			writer.WritePropertyName(name);
		}

		public void Write(int value)
		{
			writer.WriteNumberValue(value);
			Flush();
		}

		public void Write(long value)
		{
			writer.WriteNumberValue(value);
			Flush();
		}

		public void Write(double value)
		{
			writer.WriteNumberValue(value);
			Flush();
		}

		public void Write(bool value)
		{
			writer.WriteBooleanValue(value);
			Flush();
		}

		// A null string is written as the JSON null.
		public void Write(string value)
		{
			writer.WriteStringValue(value);
			Flush();
		}

		private void Flush()
		{
			if (writer.CurrentDepth > 0)
			{
				return;
			}
			writer.Flush();
			builder.Append(Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length));
			stream.SetLength(0);
			writer.Reset(stream);
		}
	}
}
