// Stands in for Procurios.Public.JSON (JSON to Hashtable/ArrayList/string/double/bool/null and back); parsing is System.Text.Json's.
using System.Collections;
using System.Text;
using System.Text.Json;

namespace Procurios.Public
{
	public static class JSON
	{
		static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		/// <summary>Objects become Hashtable, arrays ArrayList, numbers double; null on invalid input.</summary>
		public static object JsonDecode(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json)) return Decode(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Decode(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Hashtable h = new Hashtable();
					foreach (JsonProperty p in e.EnumerateObject()) h[p.Name] = Decode(p.Value);
					return h;
				case JsonValueKind.Array:
					ArrayList a = new ArrayList();
					foreach (JsonElement x in e.EnumerateArray()) a.Add(Decode(x));
					return a;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		/// <summary>Dictionaries become objects, other collections arrays; null for a value it cannot write.</summary>
		public static string JsonEncode(object json)
		{
			StringBuilder sb = new StringBuilder();
			return Encode(json, sb) ? sb.ToString() : null;
		}

		static bool Encode(object v, StringBuilder sb)
		{
			if (v == null) { sb.Append("null"); return true; }
			if (v is string || v is char) { sb.Append(JsonSerializer.Serialize(v.ToString(), Plain)); return true; }
			if (v is bool) { sb.Append((bool)v ? "true" : "false"); return true; }
			if (v is IDictionary)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry d in (IDictionary)v)
				{
					if (!first) sb.Append(',');
					first = false;
					sb.Append(JsonSerializer.Serialize(d.Key.ToString(), Plain)).Append(':');
					if (!Encode(d.Value, sb)) return false;
				}
				sb.Append('}');
				return true;
			}
			if (v is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object x in (IEnumerable)v)
				{
					if (!first) sb.Append(',');
					first = false;
					if (!Encode(x, sb)) return false;
				}
				sb.Append(']');
				return true;
			}
			if (v is System.IConvertible)
			{
				double d = System.Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture);
				if (double.IsNaN(d) || double.IsInfinity(d)) return false;
				sb.Append(d.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
				return true;
			}
			return false;
		}
	}
}
