using System;
using System.Text;
using System.Text.RegularExpressions;


namespace IxdeTia.Extensions
{
	/// <summary>
	/// Extension methods to use on string objects.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// Convert string to generic type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="value"></param>
		/// <returns></returns>
		public static T ToEnum<T>(this string value)
		{
			// Parsing is case-sensitive and throws on an unknown name or a null value.
			return (T)Enum.Parse(typeof(T), value);
		}

		/// <summary>
		/// Check if string is not empty, then returns formatted DateTime.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static DateTimeOffset ToDateTimeOffset(this string value)
		{
			// Blank or whitespace input gives the current time; unparseable text throws.
			if (value.IsEmpty())
				return DateTimeOffset.Now;

			return DateTimeOffset.Parse(value);
		}

		/// <summary>
		/// Check if string is not empty, then returns formatted DateTime.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static DateTime ToDateTime(this string value)
		{
			// Blank or whitespace input gives the current local time; unparseable text throws.
			if (value.IsEmpty())
				return DateTime.Now;

			return DateTime.Parse(value);
		}
		/// <summary>
		/// Converts string into pretty url.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string ToPrettyUrl(this string value)
		{
			if (value.IsNotEmpty())
			{
				// Every non-word character becomes a dash, then runs of dashes collapse, e.g.
				// "Hard Moves!" becomes "hard-moves".
				value = Regex.Replace(value, "[^\\w]", "-");
				value = Regex.Replace(value, "[-]+", "-");
				// Only trailing dashes are trimmed; a leading dash from leading punctuation stays.
				value = value.ToLower().TrimEnd('-');
			}
			return value;
		}

		/// <summary>
		/// Converts string into count display. i.e. 1 climb, 2 climbs.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="text"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public static string ToDisplayText(this string value, string text, int count)
		{
			// Adds a plain "s" for counts above 1, so 0 gives "0 climb"; the value argument is not
			// used.
			return $"{count} {(count > 1 ? $"{text}s" : text)}";
		}

		/// <summary>
		/// Clean token holder.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string ToCleanToken(this string value)
		{
			return value.Replace(" ", string.Empty);
		}

		/// <summary>
		/// Checks if string contains text.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="text"></param>
		/// <returns></returns>
		public static bool IfContains(this string value, string text)
		{
			if (value.IsEmpty())
				return false;

			// Only value is lowercased, so text must already be lowercase to match.
			return value.ToLower().Contains(text);
		}

		/// <summary>
		/// Check if string is null or empty.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsEmpty(this string value)
		{
			// Whitespace-only strings count as empty here and in every method built on IsEmpty.
			return string.IsNullOrWhiteSpace(value);
		}

		/// <summary>
		/// Check if string is not empty.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNotEmpty(this string value)
		{
			return !value.IsEmpty();
		}

		/// <summary>
		/// Check if string is not empty or contains string.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="containString"></param>
		public static bool IsNotEmptyAndContains(this string value, string containString)
		{
			if (value.IsEmpty())
				return false;

			if (containString.IsEmpty())
				return false;

			return value.Contains(containString);
		}

		/// <summary>
		/// Check if string is empty or contains string.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="containString"></param>
		public static bool IsNotEmptyAndNotContain(this string value, string containString)
		{
			if (value.IsEmpty())
				return false;

			if (containString.IsEmpty())
				return false;

			return !value.Contains(containString);
		}

		/// <summary>
		/// Gets the character the string starts with and
		/// returns it as an uppercase.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string FirstCharacter(this string value)
		{
			// A whitespace-only string counts as empty, so after TrimStart there is always at
			// least one character.
			return value.IsNotEmpty() ? value.TrimStart().ToUpper().Substring(0, 1) : string.Empty;
		}

		/// <summary>
		/// Converts a string to a DateTime based on UTC ticks. 
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static DateTime TicksStringToDateTime(this string value)
		{
			// The string is read as UTC ticks; Convert.ToInt64 throws on non-numeric text.
			return new DateTime(value.ToInt64(), DateTimeKind.Utc);
		}

		/// <summary>
		/// Check if the string consists only of numbers.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNumeric(this string value)
		{
			if (value.IsEmpty())
				return false;

			foreach (var character in value)
			{
				// Char.IsNumber accepts any Unicode numeric character, so a sign, decimal point or
				// space makes this false.
				if (Char.IsNumber(character) == false)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Converts a string into a sqlserver friendly
		/// string, so apostrophes will not break valid data.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string ToValidSql(this string value)
		{
			// Doubles single quotes for SQL string literals; a null value throws.
			return value.Replace("'", "''");
		}

		/// <summary>
		/// Used to check that a sql string is appended
		/// with a where clause, so as to not fuck up
		/// sqlquerys.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string AddWhereIfNotEmpty(this string value)
		{
			// A blank value is returned unchanged, so no bare "where" is added.
			return value.IsEmpty() ? value : "where " + value;
		}

		/// <summary>
		/// Injects string after each occurrence of a substring.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="replace"></param>
		/// <param name="replacement"></param>
		/// <returns></returns>
		public static string InjectAfter(this string value, string replace, string replacement)
		{
			// Adds a space between each match and the injected text, e.g. "a" in "ab" with "x"
			// gives "a xb".
			return value.IsEmpty() ? value : value.Replace(replace, replace + " " + replacement);
		}

		/// <summary>
		/// Checks if string is a valid v-grade.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsVGrade(this string value)
		{
			// Only checks for a leading capital V; the case matters.
			return value.IsEmpty() ? false : value.StartsWith("V");
		}

		/// <summary>
		/// Adds 'droid' characters to the end of the string for 
		/// android push notifications
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string ToAndroidPushToken(this string value)
		{
			return $"{value}droid";
		}

		/// <summary>
		/// Checks if string equal or within specified range ignoring whitespaces.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static bool IsBetweenMinAndMaxLength(this string value, int min, int max)
		{

			// Length is checked after trimming, and both bounds are inclusive, e.g. min 2 accepts
			// " ab ".
			return !(string.IsNullOrWhiteSpace(value) || value.Trim().Length < min || value.Trim().Length > max);
		}

		/// <summary>
		/// Truncate a string.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="maxLength"></param>
		/// <returns></returns>
		public static string MaxLength(this string s, int maxLength)
		{
			// Null and blank strings are returned unchanged.
			return s.IsNotEmpty() && s.Length > maxLength ? s.Substring(0, maxLength) : s;
		}

		/// <summary>
		/// Format string, just more convenient.
		/// http://stackoverflow.com/questions/5660511/net-string-format-is-there-a-shortcut
		/// </summary>
		/// <param name="s"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static string Fmt(this string s, params object[] args)
		{
			return string.Format(s, args);
		}

		/// <summary>
		/// Converts string to byte array.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static byte[] ToByteArray(this string s)
		{
			// Copies the raw UTF-16 code units, two bytes per char, not an encoded form; GetString
			// reverses it.
			byte[] bytes = new byte[s.Length * sizeof(char)];
			System.Buffer.BlockCopy(s.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}

		/// <summary>
		/// Convert byte into string.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static string GetString(this string s, byte[] bytes)
		{
			// An odd byte count drops the last byte.
			char[] chars = new char[bytes.Length / sizeof(char)];
			System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
			return new string(chars);
		}

		/// <summary>
		/// Convert plain text to Base64 encoded text.
		/// </summary>
		/// <param name="plainText"></param>
		/// <returns>Base64 encoded text.</returns>
		public static string Base64Encode(this string plainText)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
		}

		/// <summary>
		/// Decode text from Base64 encoding.
		/// </summary>
		/// <param name="base64EncodedData"></param>
		/// <returns>Decoded text.</returns>
		public static string Base64Decode(this string base64EncodedData)
		{
			// Throws FormatException on invalid Base64.
			var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
			return Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);
		}
	}
}
