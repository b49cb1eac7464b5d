using System;
using System.Globalization;
using LitJson;

/// <summary>
/// Thin wrapper over LitJson. Numbers and strings from the server may come either as JSON numbers
/// or as quoted strings, so ToInt and ToString accept both.
/// </summary>
public class JsonWrapper
{
	/// <summary>
	/// Parses text into a JsonData tree. Null or empty text gives null; invalid JSON throws.
	/// </summary>
	public static JsonData ToObject(string json)
	{
		if (string.IsNullOrEmpty(json)) return null;
		return JsonMapper.ToObject(json);
	}

	/// <summary>
	/// Maps text onto T (public fields and properties). Null or empty text gives default(T).
	/// </summary>
	public static T ToObject<T>(string json)
	{
		if (string.IsNullOrEmpty(json)) return default(T);
		return JsonMapper.ToObject<T>(json);
	}

	/// <summary>
	/// The int of a number (int, long, or double, truncated), a numeric string, or a bool (1/0).
	/// Throws on null, objects, arrays and strings that are not numbers.
	/// </summary>
	public static int ToInt(JsonData data)
	{
		if (data == null) throw new ArgumentNullException("data");

		if (data.IsInt) return (int)data;
		if (data.IsLong) return (int)(long)data;
		if (data.IsDouble) return (int)(double)data;
		if (data.IsBoolean) return ((bool)data) ? 1 : 0;
		if (data.IsString)
		{
			string s = ((string)data).Trim();
			int i;
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
			// "12.0" のような小数表記
			return (int)double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
		throw new InvalidCastException("JsonData is not a number: " + data.GetJsonType());
	}

	/// <summary>
	/// A string as it is (no quotes); a number or bool in invariant form; null gives null;
	/// an object or array gives its JSON text.
	/// </summary>
	public static string ToString(JsonData data)
	{
		if (data == null) return null;

		if (data.IsString) return (string)data;
		if (data.IsInt) return ((int)data).ToString(CultureInfo.InvariantCulture);
		if (data.IsLong) return ((long)data).ToString(CultureInfo.InvariantCulture);
		if (data.IsDouble) return ((double)data).ToString("R", CultureInfo.InvariantCulture);
		if (data.IsBoolean) return ((bool)data) ? "true" : "false";
		return data.ToJson();
	}

	/// <summary>
	/// Serialises obj (public fields and properties) to JSON text.
	/// </summary>
	public static string ToJson(object obj)
	{
		return JsonMapper.ToJson(obj);
	}
}
