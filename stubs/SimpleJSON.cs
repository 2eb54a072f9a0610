// Stand-in for the SimpleJSON library, with only the members the game calls; parsing goes through System.Text.Json.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
	/// <summary>
	/// A node of a JSON tree. Reading a key that is not there gives a "missing" node, which compares
	/// equal to null and has an empty Value.
	/// </summary>
	public abstract class JSONNode
	{
		public virtual JSONNode this[string key]
		{
			get
			{
				return JSONMissing.Instance;
			}
			set
			{
				throw new InvalidOperationException("Keys can only be set on a JSONClass.");
			}
		}

		/// <summary>
		/// The text of a string, number or boolean; empty for objects, arrays and missing nodes, null for
		/// a JSON null.
		/// </summary>
		public virtual string Value
		{
			get
			{
				return "";
			}
		}

		public virtual void Add(JSONNode item)
		{
			throw new InvalidOperationException("Items can only be added to a JSONArray.");
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			Write(builder);
			return builder.ToString();
		}

		internal abstract void Write(StringBuilder builder);

		// Escapes only what JSON requires (quotes, backslashes, control characters), not HTML characters.
		private static readonly JsonSerializerOptions StringOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		internal static void WriteString(StringBuilder builder, string text)
		{
			builder.Append(JsonSerializer.Serialize(text, StringOptions));
		}

		internal virtual bool IsMissing
		{
			get
			{
				return false;
			}
		}

		private static bool IsNullLike(object o)
		{
			if (o is null)
			{
				return true;
			}
			JSONNode node = o as JSONNode;
			return !(node is null) && node.IsMissing;
		}

		public static implicit operator JSONNode(string text)
		{
			return new JSONData(text, text != null);
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (IsNullLike(a) && IsNullLike(b))
			{
				return true;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return IsMissing ? 0 : RuntimeHelpers.GetHashCode(this);
		}
	}

	/// <summary>
	/// A JSON object; keys keep the order they were first set in.
	/// </summary>
	public class JSONClass : JSONNode
	{
		private readonly OrderedDictionary<string, JSONNode> items = new OrderedDictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				if (items.TryGetValue(key, out node))
				{
					return node;
				}
				return JSONMissing.Instance;
			}
			set
			{
				if (value is null || value.IsMissing)
				{
					value = new JSONData(null, false);
				}
				items[key] = value;
			}
		}

		internal override void Write(StringBuilder builder)
		{
			builder.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, JSONNode> pair in items)
			{
				if (!first)
				{
					builder.Append(',');
				}
				first = false;
				WriteString(builder, pair.Key);
				builder.Append(':');
				pair.Value.Write(builder);
			}
			builder.Append('}');
		}
	}

	/// <summary>
	/// A JSON array.
	/// </summary>
	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> items = new List<JSONNode>();

		public override void Add(JSONNode item)
		{
			if (item is null || item.IsMissing)
			{
				item = new JSONData(null, false);
			}
			items.Add(item);
		}

		internal override void Write(StringBuilder builder)
		{
			builder.Append('[');
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0)
				{
					builder.Append(',');
				}
				items[i].Write(builder);
			}
			builder.Append(']');
		}
	}

	/// <summary>
	/// A string, or the raw text of a number, boolean or null (written back unquoted).
	/// </summary>
	internal sealed class JSONData : JSONNode
	{
		private readonly string text;
		private readonly bool quoted;

		internal JSONData(string text, bool quoted)
		{
			this.text = text;
			this.quoted = quoted;
		}

		public override string Value
		{
			get
			{
				return text;
			}
		}

		internal override void Write(StringBuilder builder)
		{
			if (quoted)
			{
				WriteString(builder, text);
			}
			else
			{
				builder.Append(text ?? "null");
			}
		}
	}

	/// <summary>
	/// What reading an absent key gives: equal to null, empty Value, and absent keys below it too.
	/// </summary>
	internal sealed class JSONMissing : JSONNode
	{
		internal static readonly JSONMissing Instance = new JSONMissing();

		private JSONMissing()
		{
		}

		internal override bool IsMissing
		{
			get
			{
				return true;
			}
		}

		internal override void Write(StringBuilder builder)
		{
			builder.Append("null");
		}
	}

	public static class JSON
	{
		/// <summary>
		/// Throws System.Text.Json.JsonException when the text is not valid JSON.
		/// </summary>
		public static JSONNode Parse(string text)
		{
			using (JsonDocument document = JsonDocument.Parse(text))
			{
				return Convert(document.RootElement);
			}
		}

		private static JSONNode Convert(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass obj = new JSONClass();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						obj[property.Name] = Convert(property.Value);
					}
					return obj;
				case JsonValueKind.Array:
					JSONArray array = new JSONArray();
					foreach (JsonElement item in element.EnumerateArray())
					{
						array.Add(Convert(item));
					}
					return array;
				case JsonValueKind.String:
					return new JSONData(element.GetString(), true);
				case JsonValueKind.Null:
					return new JSONData(null, false);
				default:
					return new JSONData(element.GetRawText(), false);
			}
		}
	}
}
