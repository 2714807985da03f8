// Stand-in for the MiniJSON library (the variant with a global class MiniJSON and jsonEncode):
// turns Hashtable / IDictionary / IList / strings / numbers / bools / null into JSON text.
// Numbers are written in invariant form; NaN and infinities (not JSON) are written as null;
// enums as their number; any other object as its ToString() text.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

public class MiniJSON
{
	public static string jsonEncode(object json)
	{
		var sb = new StringBuilder();
		Write(sb, json);
		return sb.ToString();
	}

	static void Write(StringBuilder sb, object value)
	{
		var inv = CultureInfo.InvariantCulture;
		switch (value)
		{
			case null:
				sb.Append("null");
				break;
			case string s:
				SimpleJSON.JSONNode.WriteString(sb, s);
				break;
			case char c:
				SimpleJSON.JSONNode.WriteString(sb, c.ToString());
				break;
			case bool b:
				sb.Append(b ? "true" : "false");
				break;
			case Enum e:
				sb.Append(Convert.ToInt64(e, inv).ToString(inv));
				break;
			case double d:
				sb.Append(double.IsFinite(d) ? d.ToString("R", inv) : "null");
				break;
			case float f:
				sb.Append(float.IsFinite(f) ? f.ToString("R", inv) : "null");
				break;
			case IFormattable n when IsNumber(value):
				sb.Append(n.ToString(null, inv));
				break;
			case IDictionary dict:
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in dict)
				{
					if (!first)
						sb.Append(',');
					first = false;
					SimpleJSON.JSONNode.WriteString(sb, Convert.ToString(entry.Key, inv));
					sb.Append(':');
					Write(sb, entry.Value);
				}
				sb.Append('}');
				break;
			case IList list:
				sb.Append('[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
						sb.Append(',');
					Write(sb, list[i]);
				}
				sb.Append(']');
				break;
			default:
				SimpleJSON.JSONNode.WriteString(sb, value.ToString());
				break;
		}
	}

	static bool IsNumber(object v)
	{
		return v is int || v is long || v is short || v is byte || v is sbyte || v is uint || v is ulong
			|| v is ushort || v is decimal;
	}
}
