// Stand-in for MiniJSON (the small public-domain JSON helper): Json.Deserialize/Serialize. Not its code; written from the game's calls.
// Objects parse to Dictionary<string, object>, arrays to List<object>, numbers to long or double; Deserialize<T> maps that onto T.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				int i = 0;
				object value = Parse(json, ref i);
				SkipSpace(json, ref i);
				return i == json.Length ? value : null;
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
			{
				return null;
			}
		}

		public static T Deserialize<T>(string json)
		{
			return (T)Convert(Deserialize(json), typeof(T));
		}

		public static string Serialize(object obj)
		{
			StringBuilder builder = new StringBuilder();
			Write(obj, builder);
			return builder.ToString();
		}

		static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i]))
			{
				i++;
			}
		}

		static void Expect(string s, ref int i, char c)
		{
			SkipSpace(s, ref i);
			if (s[i++] != c)
			{
				throw new FormatException("'" + c + "' expected at " + (i - 1));
			}
		}

		static object Parse(string s, ref int i)
		{
			SkipSpace(s, ref i);
			char c = s[i];
			if (c == '{')
			{
				var dict = new Dictionary<string, object>();
				i++;
				SkipSpace(s, ref i);
				if (s[i] == '}')
				{
					i++;
					return dict;
				}
				do
				{
					SkipSpace(s, ref i);
					string key = ParseString(s, ref i);
					Expect(s, ref i, ':');
					dict[key] = Parse(s, ref i);
					SkipSpace(s, ref i);
				}
				while (s[i] == ',' && ++i > 0);
				Expect(s, ref i, '}');
				return dict;
			}
			if (c == '[')
			{
				var list = new List<object>();
				i++;
				SkipSpace(s, ref i);
				if (s[i] == ']')
				{
					i++;
					return list;
				}
				do
				{
					list.Add(Parse(s, ref i));
					SkipSpace(s, ref i);
				}
				while (s[i] == ',' && ++i > 0);
				Expect(s, ref i, ']');
				return list;
			}
			if (c == '"')
			{
				return ParseString(s, ref i);
			}
			foreach (var word in new[] { "true", "false", "null" })
			{
				if (string.CompareOrdinal(s, i, word, 0, word.Length) == 0)
				{
					i += word.Length;
					return word == "null" ? null : (object)(word == "true");
				}
			}
			int start = i;
			while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0)
			{
				i++;
			}
			string number = s.Substring(start, i - start);
			if (number.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
			{
				return long.Parse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
			}
			return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		static string ParseString(string s, ref int i)
		{
			Expect(s, ref i, '"');
			StringBuilder builder = new StringBuilder();
			for (char c; (c = s[i++]) != '"';)
			{
				if (c != '\\')
				{
					builder.Append(c);
					continue;
				}
				c = s[i++];
				switch (c)
				{
					case 'b': builder.Append('\b'); break;
					case 'f': builder.Append('\f'); break;
					case 'n': builder.Append('\n'); break;
					case 'r': builder.Append('\r'); break;
					case 't': builder.Append('\t'); break;
					case 'u': builder.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
					default: builder.Append(c); break;
				}
			}
			return builder.ToString();
		}

		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
			{
				return value == null && type.IsValueType ? Activator.CreateInstance(type) : value;
			}
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (target.IsEnum)
			{
				return value is string name ? Enum.Parse(target, name) : Enum.ToObject(target, System.Convert.ToInt64(value));
			}
			if (value is List<object> items)
			{
				Type element = target.IsArray ? target.GetElementType() : target.GetGenericArguments()[0];
				IList list = target.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(target);
				for (int i = 0; i < items.Count; i++)
				{
					if (target.IsArray)
					{
						list[i] = Convert(items[i], element);
					}
					else
					{
						list.Add(Convert(items[i], element));
					}
				}
				return list;
			}
			if (value is Dictionary<string, object> entries)
			{
				IDictionary dict = (IDictionary)Activator.CreateInstance(target);
				Type element = target.GetGenericArguments()[1];
				foreach (var pair in entries)
				{
					dict[pair.Key] = Convert(pair.Value, element);
				}
				return dict;
			}
			return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
		}

		static void Write(object value, StringBuilder builder)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string || value is char)
			{
				builder.Append('"');
				foreach (char c in value.ToString())
				{
					switch (c)
					{
						case '"': builder.Append("\\\""); break;
						case '\\': builder.Append("\\\\"); break;
						case '\n': builder.Append("\\n"); break;
						case '\r': builder.Append("\\r"); break;
						case '\t': builder.Append("\\t"); break;
						default:
							if (c < ' ')
							{
								builder.Append("\\u").Append(((int)c).ToString("x4"));
							}
							else
							{
								builder.Append(c);
							}
							break;
					}
				}
				builder.Append('"');
			}
			else if (value is bool b)
			{
				builder.Append(b ? "true" : "false");
			}
			else if (value is IDictionary dict)
			{
				builder.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in dict)
				{
					builder.Append(first ? "" : ",");
					Write(entry.Key.ToString(), builder);
					builder.Append(':');
					Write(entry.Value, builder);
					first = false;
				}
				builder.Append('}');
			}
			else if (value is IEnumerable list)
			{
				builder.Append('[');
				bool first = true;
				foreach (object item in list)
				{
					builder.Append(first ? "" : ",");
					Write(item, builder);
					first = false;
				}
				builder.Append(']');
			}
			else if (value is float f)
			{
				builder.Append(f.ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double || value is decimal)
			{
				builder.Append(((IFormattable)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is Enum || value is IConvertible)
			{
				builder.Append(System.Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				Write(value.ToString(), builder);
			}
		}
	}
}
