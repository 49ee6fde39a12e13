// A plain stand-in written for this project for the SimpleJSON library: a small tree of JSON
// nodes (objects, arrays, values) with the members the game calls. Reading is done by
// System.Text.Json's JsonDocument and writing by its Utf8JsonWriter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		static readonly JsonWriterOptions WriterOptions = new JsonWriterOptions
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
		};

		/// <summary>
		/// The member of an object under key; a missing key reads as null. Only objects have
		/// members, so on other nodes reading gives null and writing throws.
		/// </summary>
		public virtual JSONNode this[string key]
		{
			get { return null; }
			set { throw new InvalidOperationException("A " + GetType().Name + " has no members to set."); }
		}

		/// <summary>The text of a value; "" for an object or an array.</summary>
		public virtual string Value
		{
			get { return ""; }
		}

		internal abstract void WriteTo(Utf8JsonWriter writer);

		internal static void Write(Utf8JsonWriter writer, JSONNode node)
		{
			if (node == null) writer.WriteNullValue();
			else node.WriteTo(writer);
		}

		/// <summary>The node as compact JSON text, which JSON.Parse reads back to the same tree.</summary>
		public override string ToString()
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, WriterOptions))
				{
					WriteTo(writer);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		public static implicit operator JSONNode(string s)
		{
			return s == null ? null : new JSONData(s);
		}
	}

	/// <summary>A JSON object; keys keep the order they were first added in.</summary>
	public class JSONClass : JSONNode
	{
		readonly OrderedDictionary<string, JSONNode> members = new OrderedDictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get { return members.TryGetValue(key, out var node) ? node : null; }
			set { members[key] = value; }
		}

		/// <summary>Sets key to node, replacing an earlier value under the same key.</summary>
		public void Add(string key, JSONNode node)
		{
			members[key] = node;
		}

		internal override void WriteTo(Utf8JsonWriter writer)
		{
			writer.WriteStartObject();
			foreach (var member in members)
			{
				writer.WritePropertyName(member.Key);
				Write(writer, member.Value);
			}
			writer.WriteEndObject();
		}
	}

	/// <summary>A JSON array; enumerating it gives its items in order.</summary>
	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		readonly List<JSONNode> items = new List<JSONNode>();

		public void Add(JSONNode node)
		{
			items.Add(node);
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		internal override void WriteTo(Utf8JsonWriter writer)
		{
			writer.WriteStartArray();
			foreach (var item in items)
				Write(writer, item);
			writer.WriteEndArray();
		}
	}

	/// <summary>
	/// A single value. Made in code (from a string, or a bool as "true"/"false") it is written as a
	/// JSON string, as SimpleJSON does; a number or true/false read by JSON.Parse is written back as
	/// that bare literal.
	/// </summary>
	public class JSONData : JSONNode
	{
		readonly string data;
		readonly bool literal;

		public JSONData(string data)
		{
			this.data = data;
		}

		public JSONData(bool data)
		{
			this.data = data ? "true" : "false";
		}

		JSONData(string literalText, bool literal)
		{
			data = literalText;
			this.literal = literal;
		}

		internal static JSONData Literal(string text)
		{
			return new JSONData(text, true);
		}

		public override string Value
		{
			get { return data; }
		}

		internal override void WriteTo(Utf8JsonWriter writer)
		{
			if (data == null) writer.WriteNullValue();
			else if (literal) writer.WriteRawValue(data);
			else writer.WriteStringValue(data);
		}
	}

	public static class JSON
	{
		/// <summary>
		/// Reads JSON text into a tree of nodes; a JSON null reads as C# null. Text that is not
		/// JSON throws (a JsonException, or ArgumentNullException for null).
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			if (aJSON == null) throw new ArgumentNullException(nameof(aJSON));
			using (var document = JsonDocument.Parse(aJSON))
			{
				return Convert(document.RootElement);
			}
		}

		static JSONNode Convert(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var obj = new JSONClass();
					foreach (var property in element.EnumerateObject())
						obj.Add(property.Name, Convert(property.Value));
					return obj;
				case JsonValueKind.Array:
					var array = new JSONArray();
					foreach (var item in element.EnumerateArray())
						array.Add(Convert(item));
					return array;
				case JsonValueKind.String:
					return new JSONData(element.GetString());
				case JsonValueKind.Number:
					return JSONData.Literal(element.GetRawText());
				case JsonValueKind.True:
					return JSONData.Literal("true");
				case JsonValueKind.False:
					return JSONData.Literal("false");
				default:
					return null;
			}
		}
	}
}
