// Stands in for MiniJSON (the single-file JSON codec for Unity, MIT), whose source is not in the repo
// and which no package registry serves. Written from its callers (Tools/Misc.cs decodeJson/encodeJson,
// JsonManager.cs, PaymentManager.cs), not from the original source.
//
// Deserialize gives Dictionary<string,object>, List<object>, long, double, string, bool and null, and
// returns null when the text is null or not well-formed JSON (the callers cast the result with "as").
// Serialize takes IDictionary (keys written with ToString()), IList, string, char, bool, every number
// type, enums (as numbers) and null, and throws on any other type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON {
	public static class Json {

		/// <summary>
		/// Parses JSON text. Whitespace may surround the value; anything else after it makes the text
		/// malformed.
		/// </summary>
		public static object Deserialize(string json) {
			if (json == null) {
				return null;
			}
			try {
				Parser parser = new Parser(json);
				object value = parser.parseValue();
				parser.skipWhitespace();
				if (!parser.isEnd()) {
					return null;
				}
				return value;
			}
			catch (FormatException) {
				return null;
			}
		}

		/// <summary>
		/// Writes a value as compact JSON.
		/// </summary>
		public static string Serialize(object obj) {
			StringBuilder builder = new StringBuilder();
			writeValue(builder, obj);
			return builder.ToString();
		}

		//-----------------------------------------------
		// decode
		//-----------------------------------------------
		sealed class Parser {
			readonly string mText;
			int mPos;

			public Parser(string text) {
				mText = text;
				mPos = 0;
			}

			public bool isEnd() {
				return mPos >= mText.Length;
			}

			public void skipWhitespace() {
				while (mPos < mText.Length) {
					char c = mText[mPos];
					if (c == ' ' || c == '\t' || c == '\n' || c == '\r') {
						mPos++;
					} else {
						break;
					}
				}
			}

			char peek() {
				if (mPos >= mText.Length) {
					throw new FormatException("unexpected end of JSON text");
				}
				return mText[mPos];
			}

			void expect(char c) {
				if (peek() != c) {
					throw new FormatException("expected '" + c + "' at " + mPos);
				}
				mPos++;
			}

			void expectWord(string word) {
				if (string.CompareOrdinal(mText, mPos, word, 0, word.Length) != 0) {
					throw new FormatException("unexpected token at " + mPos);
				}
				mPos += word.Length;
			}

			public object parseValue() {
				skipWhitespace();
				char c = peek();
				switch (c) {
				case '{':
					return parseObject();
				case '[':
					return parseArray();
				case '"':
					return parseString();
				case 't':
					expectWord("true");
					return true;
				case 'f':
					expectWord("false");
					return false;
				case 'n':
					expectWord("null");
					return null;
				default:
					if (c == '-' || ('0' <= c && c <= '9')) {
						return parseNumber();
					}
					throw new FormatException("unexpected character '" + c + "' at " + mPos);
				}
			}

			Dictionary<string, object> parseObject() {
				Dictionary<string, object> result = new Dictionary<string, object>();
				expect('{');
				skipWhitespace();
				if (peek() == '}') {
					mPos++;
					return result;
				}
				while (true) {
					skipWhitespace();
					string key = parseString();
					skipWhitespace();
					expect(':');
					// A repeated key keeps the last value.
					result[key] = parseValue();
					skipWhitespace();
					char c = peek();
					mPos++;
					if (c == '}') {
						return result;
					}
					if (c != ',') {
						throw new FormatException("expected ',' or '}' at " + (mPos - 1));
					}
				}
			}

			List<object> parseArray() {
				List<object> result = new List<object>();
				expect('[');
				skipWhitespace();
				if (peek() == ']') {
					mPos++;
					return result;
				}
				while (true) {
					result.Add(parseValue());
					skipWhitespace();
					char c = peek();
					mPos++;
					if (c == ']') {
						return result;
					}
					if (c != ',') {
						throw new FormatException("expected ',' or ']' at " + (mPos - 1));
					}
				}
			}

			string parseString() {
				expect('"');
				StringBuilder builder = new StringBuilder();
				while (true) {
					char c = peek();
					mPos++;
					if (c == '"') {
						return builder.ToString();
					}
					if (c != '\\') {
						builder.Append(c);
						continue;
					}
					char e = peek();
					mPos++;
					switch (e) {
					case '"':	builder.Append('"');	break;
					case '\\':	builder.Append('\\');	break;
					case '/':	builder.Append('/');	break;
					case 'b':	builder.Append('\b');	break;
					case 'f':	builder.Append('\f');	break;
					case 'n':	builder.Append('\n');	break;
					case 'r':	builder.Append('\r');	break;
					case 't':	builder.Append('\t');	break;
					case 'u':
						// Surrogate pairs arrive as two \u escapes and are appended one half at a time.
						if (mPos + 4 > mText.Length) {
							throw new FormatException("short \\u escape at " + mPos);
						}
						int code;
						if (!int.TryParse(mText.Substring(mPos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) {
							throw new FormatException("bad \\u escape at " + mPos);
						}
						builder.Append((char)code);
						mPos += 4;
						break;
					default:
						throw new FormatException("bad escape '\\" + e + "' at " + (mPos - 1));
					}
				}
			}

			object parseNumber() {
				int start = mPos;
				bool isInteger = true;
				if (peek() == '-') {
					mPos++;
				}
				if (skipDigits() == 0) {
					throw new FormatException("bad number at " + start);
				}
				if (mPos < mText.Length && mText[mPos] == '.') {
					isInteger = false;
					mPos++;
					if (skipDigits() == 0) {
						throw new FormatException("bad number at " + start);
					}
				}
				if (mPos < mText.Length && (mText[mPos] == 'e' || mText[mPos] == 'E')) {
					isInteger = false;
					mPos++;
					if (mPos < mText.Length && (mText[mPos] == '+' || mText[mPos] == '-')) {
						mPos++;
					}
					if (skipDigits() == 0) {
						throw new FormatException("bad number at " + start);
					}
				}
				string number = mText.Substring(start, mPos - start);
				if (isInteger) {
					long l;
					if (long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) {
						return l;
					}
					// An integer too large for long is kept as a double.
				}
				return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
			}

			int skipDigits() {
				int count = 0;
				while (mPos < mText.Length && '0' <= mText[mPos] && mText[mPos] <= '9') {
					mPos++;
					count++;
				}
				return count;
			}
		}

		//-----------------------------------------------
		// encode
		//-----------------------------------------------
		static void writeValue(StringBuilder builder, object value) {
			if (value == null) {
				builder.Append("null");
			} else if (value is string) {
				writeString(builder, (string)value);
			} else if (value is char) {
				writeString(builder, value.ToString());
			} else if (value is bool) {
				builder.Append((bool)value ? "true" : "false");
			} else if (value is IDictionary) {
				writeObject(builder, (IDictionary)value);
			} else if (value is IList) {
				writeArray(builder, (IList)value);
			} else if (value is Enum) {
				writeInteger(builder, Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture));
			} else if (value is float) {
				writeReal(builder, (float)value, ((float)value).ToString("R", CultureInfo.InvariantCulture));
			} else if (value is double) {
				writeReal(builder, (double)value, ((double)value).ToString("R", CultureInfo.InvariantCulture));
			} else if (value is decimal) {
				builder.Append(((decimal)value).ToString(CultureInfo.InvariantCulture));
			} else if (value is sbyte || value is byte || value is short || value is ushort
					|| value is int || value is uint || value is long || value is ulong) {
				writeInteger(builder, value);
			} else {
				throw new ArgumentException("MiniJSON cannot serialize " + value.GetType().FullName);
			}
		}

		static void writeInteger(StringBuilder builder, object value) {
			builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
		}

		static void writeReal(StringBuilder builder, double value, string text) {
			// JSON has no NaN or infinity.
			if (double.IsNaN(value) || double.IsInfinity(value)) {
				builder.Append("null");
				return;
			}
			builder.Append(text);
			// A whole number gets ".0" so that it reads back as a double, not a long.
			if (text.IndexOf('.') < 0 && text.IndexOf('E') < 0 && text.IndexOf('e') < 0) {
				builder.Append(".0");
			}
		}

		static void writeObject(StringBuilder builder, IDictionary dictionary) {
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in dictionary) {
				if (!first) {
					builder.Append(',');
				}
				first = false;
				writeString(builder, entry.Key.ToString());
				builder.Append(':');
				writeValue(builder, entry.Value);
			}
			builder.Append('}');
		}

		static void writeArray(StringBuilder builder, IList list) {
			builder.Append('[');
			for (int i = 0; i < list.Count; ++i) {
				if (i > 0) {
					builder.Append(',');
				}
				writeValue(builder, list[i]);
			}
			builder.Append(']');
		}

		static void writeString(StringBuilder builder, string text) {
			builder.Append('"');
			foreach (char c in text) {
				switch (c) {
				case '"':	builder.Append("\\\"");	break;
				case '\\':	builder.Append("\\\\");	break;
				case '\b':	builder.Append("\\b");	break;
				case '\f':	builder.Append("\\f");	break;
				case '\n':	builder.Append("\\n");	break;
				case '\r':	builder.Append("\\r");	break;
				case '\t':	builder.Append("\\t");	break;
				default:
					if (c < 0x20) {
						builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					} else {
						builder.Append(c);
					}
					break;
				}
			}
			builder.Append('"');
		}
	}
}
