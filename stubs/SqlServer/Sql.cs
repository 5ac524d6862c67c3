// Stand-in for SQL Server (which can't be had here): text helpers for reading T-SQL. They step
// over 'literals' ('' inside), [bracketed names] and "quoted names".
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class Sql
    {
        /// <summary>
        /// The index after the literal or quoted name that starts at i, or i + 1.
        /// </summary>
        static int skip(string s, int i)
        {
            char close = s[i] == '\'' ? '\'' : s[i] == '[' ? ']' : s[i] == '"' ? '"' : '\0';
            if (close == '\0')
                return i + 1;
            for (int j = i + 1; j < s.Length; j++)
                if (s[j] == close)
                {
                    if (close == '\'' && j + 1 < s.Length && s[j + 1] == '\'')
                        j++;
                    else
                        return j + 1;
                }
            return s.Length;
        }

        public static string stripComments(string s)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < s.Length;)
            {
                if (string.CompareOrdinal(s, i, "--", 0, 2) == 0)
                    while (i < s.Length && s[i] != '\n')
                        i++;
                else if (string.CompareOrdinal(s, i, "/*", 0, 2) == 0)
                {
                    int end = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? s.Length : end + 2;
                    result.Append(' ');
                }
                else
                {
                    int next = skip(s, i);
                    result.Append(s, i, next - i);
                    i = next;
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Splits at each separator outside parentheses, literals and names.
        /// </summary>
        public static List<string> splitTop(string s, char separator)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < s.Length; i = skip(s, i))
            {
                if (s[i] == '(')
                    depth++;
                else if (s[i] == ')')
                    depth--;
                else if (s[i] == separator && depth == 0)
                {
                    parts.Add(s.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(s.Substring(start));
            return parts;
        }

        /// <summary>
        /// The index of the parenthesis that closes the one at open, or the text's length.
        /// </summary>
        public static int closeParen(string s, int open)
        {
            int depth = 0;
            for (int i = open + 1; i < s.Length; i = skip(s, i))
            {
                if (s[i] == '(')
                    depth++;
                else if (s[i] == ')' && depth-- == 0)
                    return i;
            }
            return s.Length;
        }

        /// <summary>
        /// Applies change to each stretch of code between literals; N'...' becomes '...', and a
        /// + next to a literal joins text (||).
        /// </summary>
        public static string mapCode(string s, Func<string, string> change)
        {
            StringBuilder result = new StringBuilder();
            int start = 0;
            for (int i = 0; i <= s.Length; )
            {
                if (i == s.Length || s[i] == '\'')
                {
                    string code = s.Substring(start, i - start);
                    if (i < s.Length)
                        code = Regex.Replace(Regex.Replace(code, @"(?<![\w@#$])N$", ""), @"\+(\s*)$", "||$1");
                    if (start > 0)
                        code = Regex.Replace(code, @"^(\s*)\+", "$1||");
                    result.Append(change(code));
                    if (i == s.Length)
                        break;
                    int next = skip(s, i);
                    result.Append(s, i, next - i);
                    i = start = next;
                }
                else
                    i = skip(s, i);
            }
            return result.ToString();
        }

        /// <summary>
        /// select top n ... becomes select ... limit n, the limit put where the (sub)query ends.
        /// </summary>
        public static string topToLimit(string s)
        {
            Regex top = new Regex(@"\bselect(\s+distinct)?\s+top\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
            for (Match m = top.Match(s); m.Success; m = top.Match(s))
            {
                int open = m.Index, end = s.Length;
                while ((open = open > 0 ? s.LastIndexOf('(', open - 1) : -1) >= 0)
                    if ((end = closeParen(s, open)) > m.Index)
                        break;
                if (open < 0)
                    end = s.Length;
                string limit = " limit " + m.Groups[2].Value + " ";
                s = s.Substring(0, m.Index) + "select" + m.Groups[1].Value + " " + s.Substring(m.Index + m.Length, end - m.Index - m.Length)
                    + limit + s.Substring(end);
            }
            return s;
        }
    }
}
