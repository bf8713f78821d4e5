// Replacement of the socket.io plug-in's JSON value (SocketIO.JSONObject): a JSON tree that
// System.Text.Json parses and writes. A field holding JSON null reads back as null.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SocketIO
{
	public class JSONObject
	{
		public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

		private Type type;
		public string str;
		private double number;
		private bool b;
		/// <summary>The items of an array, or the values of an object in the order of keys.</summary>
		public List<JSONObject> list = new List<JSONObject>();
		private readonly List<string> keys = new List<string>();

		public JSONObject() : this(Type.OBJECT) { }

		public JSONObject(Type type) { this.type = type; }

		/// <summary>Parses JSON text.</summary>
		public JSONObject(string json) : this(JsonDocument.Parse(json).RootElement) { }

		private JSONObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					type = Type.OBJECT;
					foreach (JsonProperty p in e.EnumerateObject())
					{
						keys.Add(p.Name);
						list.Add(p.Value.ValueKind == JsonValueKind.Null ? null : new JSONObject(p.Value));
					}
					break;
				case JsonValueKind.Array:
					type = Type.ARRAY;
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(item.ValueKind == JsonValueKind.Null ? null : new JSONObject(item));
					break;
				case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
				case JsonValueKind.Number: type = Type.NUMBER; number = e.GetDouble(); break;
				case JsonValueKind.True: type = Type.BOOL; b = true; break;
				case JsonValueKind.False: type = Type.BOOL; b = false; break;
				default: type = Type.NULL; break;
			}
		}

		public float n { get { return (float)number; } }

		public bool HasField(string name) { return keys.Contains(name); }

		/// <summary>The field's value; null when it is absent or JSON null.</summary>
		public JSONObject GetField(string name)
		{
			int i = keys.IndexOf(name);
			return i < 0 ? null : list[i];
		}

		public void AddField(string name, JSONObject value)
		{
			type = Type.OBJECT;
			keys.Add(name);
			list.Add(value);
		}

		/// <summary>A string left null is written as an empty string: the game's messages leave
		/// fields unset that their readers take as present (a verb's info1..info3).</summary>
		public void AddField(string name, string value)
		{
			AddField(name, new JSONObject(Type.STRING) { str = value });
		}

		public void AddField(string name, int value)
		{
			AddField(name, new JSONObject(Type.NUMBER) { number = value });
		}

		/// <summary>Adds an item to an array.</summary>
		public void Add(string value)
		{
			type = Type.ARRAY;
			list.Add(value == null ? null : new JSONObject(Type.STRING) { str = value });
		}

		public override string ToString()
		{
			var stream = new MemoryStream();
			using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(this, writer);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		private static void Write(JSONObject o, Utf8JsonWriter w)
		{
			switch (o?.type ?? Type.NULL)
			{
				case Type.OBJECT:
					w.WriteStartObject();
					for (int i = 0; i < o.keys.Count; i++)
					{
						w.WritePropertyName(o.keys[i]);
						Write(o.list[i], w);
					}
					w.WriteEndObject();
					break;
				case Type.ARRAY:
					w.WriteStartArray();
					foreach (JSONObject item in o.list)
						Write(item, w);
					w.WriteEndArray();
					break;
				case Type.STRING: w.WriteStringValue(o.str ?? string.Empty); break;
				case Type.NUMBER: w.WriteNumberValue(o.number); break;
				case Type.BOOL: w.WriteBooleanValue(o.b); break;
				default: w.WriteNullValue(); break;
			}
		}
	}
}
