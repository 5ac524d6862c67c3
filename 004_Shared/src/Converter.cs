/*
 * Converts loosely typed values, such as database column values or form text, into typed results.
 * Instead of throwing, each method falls back to a caller-supplied or null-like default. The
 * methods are stateless and independent, and failed parses are caught and turned into that
 * fallback.
 */
using System;
using System.Data.SqlTypes;

namespace Shared
{
	public class Converter
	{
		public static object nullValue(object val, object alternateValue)
		{		
			if (val == null || val == DBNull.Value)
			{
				return alternateValue;
			}
			else
			{
				return val;
			}
		}

		public static int intValue(object val, int alternateValue)
		{		
			int res = alternateValue;

			try
			{
				// DBNull.Value also lands here because its ToString() is empty. Only string and
				// int inputs convert, so a long or double keeps the fallback. "42" gives 42, while
				// "4.2" makes Parse throw and gives the fallback.
				if (val == null || val.ToString() == "")
				{
					res = alternateValue;
				}
				else if (val is string)
				{
					res = int.Parse((string)val);
				}
				else if (val is int)
				{
					res = (int)val;
				}
			}
			catch (Exception)
			{
				res = alternateValue;
			}

			return res;
		}

		public static float floatValue(object val, float alternateValue)
		{		
			float res = alternateValue;

			try
			{
				if (val == null || val.ToString() == "")
				{
					res = alternateValue;
				}
				else if (val is string)
				{
					// The text is parsed as a double and then narrowed, so "3.5" gives 3.5f. A
					// boxed float is not a double, so it keeps the fallback.
					res = (float)double.Parse((string)val);
				}
				else if (val is double)
				{
					res = (float)(double)val;
				}
			}
			catch (Exception)
			{
				res = alternateValue;
			}

			return res;
		}
		
		public static SqlInt32 sqlIntValue(object val)
		{		
			SqlInt32 alternateValue = SqlInt32.Null;
			SqlInt32 res = alternateValue;

			try
			{
				if (val == null || val.ToString() == "")
				{
					res = alternateValue;
				}
				else if (val is string)
				{
					// The int converts implicitly to SqlInt32, and every failure yields
					// SqlInt32.Null.
					res = int.Parse((string)val);
				}
				else if (val is int)
				{
					res = (int)val;
				}
			}
			catch (Exception)
			{
				res = alternateValue;
			}

			return res;
		}

		public static bool toBool(object val, bool alternateValue)
		{		
			if (val == null)
			{
				return alternateValue;
			}

			bool result = alternateValue;
			// Matching ignores case, so a boxed true ("True") gives true. Anything else, such as
			// "yes" or " 1", keeps the fallback.
			string str=val.ToString().ToLower();
			if (str == "0" || str == "false")
			{
				result = false;
			}
			else if (str == "1" || str == "true")
			{
				result = true;
			}
		
			return result;
		}

		public static SqlDateTime toSqlDateTime(object date)
		{// takes an string, DateTime, or DBNull.Value and makes it a SqlDateTime
			try
			{
				if (date is string)
				{
					return SqlDateTime.Parse((string)date);
				}
				else if (date is DateTime)
				{
					// A DateTime outside the SqlDateTime range throws here and is caught below,
					// giving Null.
					return new SqlDateTime((DateTime)date);
				}
				else if (date == null)
				{
					return SqlDateTime.Null;
				}
				else if (date == DBNull.Value)
				{
					return SqlDateTime.Null;
				}
			}
			catch (Exception)
			{
				return SqlDateTime.Null;
			}
			return SqlDateTime.Null;
		}
		
		public static string toString(object str)
		{// takes any object or null and makes it a string
			try
			{
				if (str is string)
				{
					return str.ToString();
				}
				else if (str == null)
				{
					return "";
				}
				else
				{
					return str.ToString();
				}
			}
			catch (Exception)
			{
				return "";
			}
		}
		
		public static Guid toGuid(object guid)
		{// takes a Guid and returns it, anything else becomes Guid.Empty
			try
			{
				// Only a boxed Guid passes through, so a GUID in string form also becomes
				// Guid.Empty.
				if (guid is Guid)
				{
					return (Guid)guid;
				}
				else if (guid == null)
				{
					return Guid.Empty;
				}
				else
				{
					return Guid.Empty;
				}
			}
			catch (Exception)
			{
				return Guid.Empty;
			}
		}
		
		public static object parseDateTime(string date)
		{
			try
			{
				// The result is either a boxed DateTime or DBNull.Value, so null or unparsable
				// text maps to a database null.
				return DateTime.Parse(date);
			}
			catch (Exception)
			{
				return DBNull.Value;
			}
		}
	}
}
