// Stand-in for MiniJSON: Json.Deserialize hands the parsing on to System.Text.Json and gives the
// shapes MiniJSON gives: Dictionary<string, object>, List<object>, string, long or double, bool, null.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (var doc = JsonDocument.Parse(json)) return convert(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object convert(JsonElement el)
		{
			switch (el.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (var p in el.EnumerateObject()) dict[p.Name] = convert(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in el.EnumerateArray()) list.Add(convert(item));
					return list;
				case JsonValueKind.String:
					return el.GetString();
				case JsonValueKind.Number:
					long l;
					return el.TryGetInt64(out l) ? (object)l : el.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
