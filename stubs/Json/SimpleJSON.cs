// Stand-in for the JSON library (SimpleJSON: JSONNode, JSONClass, JSONData, JSON), handing the
// reading and writing of JSON text on to System.Text.Json. A missing key gives a node that equals
// null and reads as 0; text that is no JSON parses to null. Numbers are read in the current
// culture, as the game writes them with ToString().
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[string aKey] { get { return new JSONMissing(); } }

		public virtual string Value { get { return ""; } }

		public int AsInt
		{
			get
			{
				int i;
				return int.TryParse(Value, NumberStyles.Integer, CultureInfo.CurrentCulture, out i) ? i : (int)AsFloat;
			}
		}

		public float AsFloat
		{
			get
			{
				float f;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.CurrentCulture, out f) ? f : 0f;
			}
		}

		internal virtual JsonNode ToJson() { return null; }

		public override string ToString()
		{
			JsonNode json = ToJson();
			return json == null ? "null" : json.ToJsonString();
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null)
				return ReferenceEquals(a, null) || a is JSONMissing;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	/// <summary>What a key that is not there gives.</summary>
	internal class JSONMissing : JSONNode { }

	public class JSONData : JSONNode
	{
		readonly string m_data;

		public JSONData(string aData) { m_data = aData; }

		public override string Value { get { return m_data; } }

		internal override JsonNode ToJson() { return JsonValue.Create(m_data); }
	}

	public class JSONClass : JSONNode
	{
		readonly List<KeyValuePair<string, JSONNode>> m_items = new List<KeyValuePair<string, JSONNode>>();

		public void Add(string aKey, JSONNode aItem)
		{
			m_items.RemoveAll(item => item.Key == aKey);
			m_items.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				foreach (KeyValuePair<string, JSONNode> item in m_items)
					if (item.Key == aKey)
						return item.Value;
				return new JSONMissing();
			}
		}

		internal override JsonNode ToJson()
		{
			JsonObject json = new JsonObject();
			foreach (KeyValuePair<string, JSONNode> item in m_items)
				json[item.Key] = item.Value.ToJson();
			return json;
		}
	}

	public static class JSON
	{
		/// <summary>The node the text holds, or null when it is no JSON.</summary>
		public static JSONNode Parse(string aJSON)
		{
			try
			{
				return From(JsonNode.Parse(aJSON ?? ""));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static JSONNode From(JsonNode json)
		{
			if (json == null)
				return null;
			JsonObject obj = json as JsonObject;
			if (obj == null)
			{
				string text;
				JsonValue value = json as JsonValue;
				return new JSONData(value != null && value.TryGetValue(out text) ? text : json.ToJsonString());
			}
			JSONClass node = new JSONClass();
			foreach (KeyValuePair<string, JsonNode> item in obj)
				node.Add(item.Key, From(item.Value) ?? new JSONData("null"));
			return node;
		}
	}
}
