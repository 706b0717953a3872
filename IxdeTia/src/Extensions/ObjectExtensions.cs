using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using IxdeTia.Extensions;


namespace IxdeTia.Extensions
{
	/// <summary>
	/// Object extensions. Useful for
	/// handling null objects.
	/// </summary>
	public static class ObjectExtensions
	{

		/// <summary>
		/// Reads a public property named Instance by reflection; returns null when the property is
		/// missing or its value is not a T.
		/// </summary>
		public static T Cast<T>(this object value)
			where T : class
		{
			var propertyInfo = value.GetType().GetRuntimeProperty("Instance");
			if (propertyInfo != null)
			{
				return propertyInfo.GetValue(value, null) as T;
			}
			return default(T);
		}

		public static bool HasValue(this object value)
		{
			return value != null;
		}

    /// <summary>
    /// Check if the object is null.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool IsNull(this object value)
		{
			return value == null;
		}

		/// <summary>
		/// Check if the object is not null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNotNull(this object value)
		{
			return value != null;
		}

		/// <summary>
		/// Check if object is not null and does not equal to passed object.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="otherValue"></param>
		/// <returns></returns>
		public static bool IsNotEqualTo(this object value, object otherValue)
		{
			// When value is null and otherValue is not, the comparison runs from otherValue; when
			// both are null, they count as equal.
			if (value.IsNull() && otherValue.IsNull())
				return false;
			if (value.IsNull() && otherValue.IsNotNull())
				return !otherValue.Equals(value);

			return !value.Equals(otherValue);
		}

		/// <summary>
		/// Convert object to int.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static int ToInt32(this object value)
		{
			// Null and non-digit strings give 0; other values go to Convert.ToInt32, which can
			// throw on overflow or an unconvertible type.
			if (value.IsNull() || value.GetType() == typeof(string) && !value.ToString().IsNumeric())
				return 0;

			return Convert.ToInt32(value);
		}

		/// <summary>
		/// converts to long type
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static long ToInt64(this object value)
		{
			return Convert.ToInt64(value);
		}

		/// <summary>
		/// Convert object to double.
		/// </summary>
		/// <param name="value"></param>
		public static double ToDouble(this object value)
		{
			return Convert.ToDouble(value);
		}

		/// <summary>
		/// Convert object to short.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static Int16 ToInt16(this object value)
		{
			return Convert.ToInt16(value);
		}
		/// <summary>
		/// Convert object to float.
		/// </summary>
		/// <param name="value"></param>
		public static float Tofloat(this object value)
		{
			return Convert.ToSingle(value);
		}

		public static bool ToBool(this object value)
		{
			if (value.IsNull()) return false;
			// Null gives false; strings must read "True" or "False" in any case, or Convert
			// throws.
			return Convert.ToBoolean(value);
		}

		/// <summary>
		/// Check if the bool is false.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsFalse(this bool value)
		{
			return !value;
		}
		/// <summary>
		/// Splits into chunks of size characters, the last one shorter; size 0 or less never
		/// advances and loops forever.
		/// </summary>
		public static IEnumerable<string> ToArrayAtSize(this string str, int size)
		{
			int index = 0;
			while (index < str.Length)
			{
				yield return str.Substring(index, Math.Min(size, str.Length - index));
				index += size;
			}
		}
		/// <summary>
		/// Convert integer to suffix 1st, 2nd, 3rd...
		/// </summary>
		/// <param name="num"></param>
		/// <returns></returns>
		public static string DisplayWithSuffix(this int num)
		{
			return num.ToString() + num.GetNumberSuffix();
		}


		/// <summary>
		/// Convert integer to suffix 1st, 2nd, 3rd...
		/// </summary>
		/// <param name="num"></param>
		/// <returns></returns>
		public static string GetNumberSuffix(this int num)
		{
			// Same ordinal rules as the long Suffix; the 11, 12, 13 checks must run first.
			if (num.ToString().EndsWith("11"))
				return "th";
			if (num.ToString().EndsWith("12"))
				return "th";
			if (num.ToString().EndsWith("13"))
				return "th";
			if (num.ToString().EndsWith("1"))
				return "st";
			if (num.ToString().EndsWith("2"))
				return "nd";
			if (num.ToString().EndsWith("3"))
				return "rd";
			return "th";
		}

	}
}
