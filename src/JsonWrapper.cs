using System;
using System.Globalization;
using LitJson;

/// <summary>
/// Thin wrapper over LitJson. ToInt and ToString take a value as a JSON number or a string.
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
	/// The int of a number (int, long, or double, truncated) or of a numeric string.
	/// </summary>
	public static int ToInt(JsonData data)
	{
		if (data.IsInt) return (int)data;
		if (data.IsLong) return (int)(long)data;
		if (data.IsDouble) return (int)(double)data;
		return int.Parse((string)data, CultureInfo.InvariantCulture);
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
