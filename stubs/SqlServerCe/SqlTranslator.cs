// Stand-in for SQL Server (Compact), used only by the tests on this machine: turns the T-SQL that LINQ to
// SQL and the schema script send into SQLite's dialect (the dbo schema, @@IDENTITY, CONVERT, TOP, LEN, the
// date functions, and in table definitions IDENTITY keys, case-insensitive text columns and the GO separators).
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Translates T-SQL to SQLite.
    /// </summary>
    internal static class SqlTranslator
    {
        #region Constants
        /// <summary>
        /// How dates are kept as text, the way SQL Server shows them ("yyyy-MM-dd HH:mm:ss.fff").
        /// </summary>
        private const string DateFormat = "'%Y-%m-%d %H:%M:%f'";

        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Multiline;
        #endregion

        #region Methods
        /// <summary>
        /// The SQLite form of a T-SQL statement or script.
        /// </summary>
        internal static string Translate(string sql)
        {
            string text = Replace(sql, @"^\s*GO\s*$", m => ";");
            text = Replace(text, @"\[dbo\]\.|\bdbo\.", m => string.Empty);
            text = Replace(text, @"@@IDENTITY", m => "last_insert_rowid()");
            text = Replace(text, @"\bGETDATE\s*\(\s*\)", m => "strftime(" + DateFormat + ", 'now', 'localtime')");
            text = ReplaceFunction(text, "CONVERT", ConvertToCast);
            text = ReplaceFunction(text, "DATEPART", DatePart);
            text = ReplaceFunction(text, "DATEADD", DateAdd);
            text = ReplaceFunction(text, "LEN", args => "LENGTH(RTRIM(" + args[0] + "))");
            text = ReplaceTop(text);
            text = Replace(text, @"\bBIGINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+NOT\s+NULL\s+PRIMARY\s+KEY", m => "INTEGER PRIMARY KEY AUTOINCREMENT");
            text = Replace(text, @"(?<=[(,]\s*(\[[^\]]+\]|\w+)\s+)(N?VARCHAR|N?CHAR|N?TEXT)\b(\s*\(\s*(\d+|MAX)\s*\))?", TextColumn);
            return text;
        }

        /// <summary>
        /// Replaces what a pattern finds outside the quoted texts and the -- comments.
        /// </summary>
        private static string Replace(string text, string pattern, MatchEvaluator evaluator)
        {
            return Regex.Replace(text, "'(?:[^']|'')*'|--.*$|" + pattern, m => m.Value.StartsWith("'") || m.Value.StartsWith("--") ? m.Value : evaluator(m), Options);
        }

        /// <summary>
        /// A text column's type, compared without case as by SQL Server's default collation; SQLite's types take
        /// no MAX.
        /// </summary>
        private static string TextColumn(Match match)
        {
            string size = match.Groups[4].Value.ToUpperInvariant() == "MAX" ? string.Empty : match.Groups[3].Value;
            return match.Groups[2].Value + size + " COLLATE NOCASE";
        }

        /// <summary>
        /// CONVERT(type, value) as CAST(value AS type) in SQLite's storage classes; dates stay text.
        /// </summary>
        private static string ConvertToCast(List<string> args)
        {
            string type = args[0].Trim().ToUpperInvariant();
            if (type.StartsWith("DATETIME"))
            {
                return "(" + args[1] + ")";
            }
            if (type == "DATE")
            {
                return "strftime('%Y-%m-%d 00:00:00.000', " + args[1] + ")";
            }
            if (Regex.IsMatch(type, @"^(BIGINT|INT|SMALLINT|TINYINT|BIT)$"))
            {
                return "CAST(" + args[1] + " AS INTEGER)";
            }
            if (Regex.IsMatch(type, @"^(FLOAT|REAL|DECIMAL|NUMERIC|MONEY)"))
            {
                return "CAST(" + args[1] + " AS REAL)";
            }
            return "CAST(" + args[1] + " AS TEXT)";
        }

        /// <summary>
        /// DATEPART(part, date) as the number strftime gives.
        /// </summary>
        private static string DatePart(List<string> args)
        {
            if (Regex.IsMatch(args[0], @"^\s*(MILLISECOND|MS)\s*$", RegexOptions.IgnoreCase))
            {
                return "(CAST(strftime('%f', " + args[1] + ") * 1000 AS INTEGER) % 1000)";
            }
            return "CAST(strftime('" + DatePartFormat(args[0]) + "', " + args[1] + ") AS INTEGER)";
        }

        /// <summary>
        /// DATEADD(part, count, date) as a date moved by an SQLite modifier such as '3 day'.
        /// </summary>
        private static string DateAdd(List<string> args)
        {
            string part = args[0].Trim().ToUpperInvariant();
            if (part == "MILLISECOND" || part == "MS")
            {
                return "strftime(" + DateFormat + ", " + args[2] + ", ((" + args[1] + ") / 1000.0) || ' second')";
            }
            return "strftime(" + DateFormat + ", " + args[2] + ", (" + args[1] + ") || ' " + DatePartName(part) + "')";
        }

        private static string DatePartFormat(string part)
        {
            switch (part.Trim().ToUpperInvariant())
            {
                case "YEAR":
                    return "%Y";
                case "MONTH":
                    return "%m";
                case "DAY":
                    return "%d";
                case "HOUR":
                    return "%H";
                case "MINUTE":
                    return "%M";
                case "SECOND":
                    return "%S";
                case "DAYOFYEAR":
                    return "%j";
                default:
                    throw new NotSupportedException("DATEPART " + part);
            }
        }

        private static string DatePartName(string part)
        {
            switch (part)
            {
                case "YEAR":
                    return "year";
                case "MONTH":
                    return "month";
                case "DAY":
                    return "day";
                case "HOUR":
                    return "hour";
                case "MINUTE":
                    return "minute";
                case "SECOND":
                    return "second";
                default:
                    throw new NotSupportedException("DATEADD " + part);
            }
        }

        /// <summary>
        /// Rewrites every call of a function, innermost first, from its arguments.
        /// </summary>
        private static string ReplaceFunction(string text, string name, Func<List<string>, string> rewrite)
        {
            Regex call = new Regex(@"\b" + name + @"\s*\(", Options | RegexOptions.RightToLeft);
            Match match = call.Match(text);
            while (match.Success)
            {
                int start = match.Index + match.Length;
                int end = FindScopeEnd(text, start);
                List<string> args = SplitArguments(text.Substring(start, end - start));
                text = text.Substring(0, match.Index) + rewrite(args) + text.Substring(end + 1);
                match = call.Match(text, match.Index);
            }
            return text;
        }

        /// <summary>
        /// SELECT TOP (n) ... as SELECT ... LIMIT n, the limit closing the same query.
        /// </summary>
        private static string ReplaceTop(string text)
        {
            Regex top = new Regex(@"\bSELECT\s+(DISTINCT\s+)?TOP\s*\(\s*([^)]+?)\s*\)", Options);
            Match match = top.Match(text);
            while (match.Success)
            {
                int end = FindScopeEnd(text, match.Index + match.Length);
                string replaced = "SELECT " + match.Groups[1].Value;
                text = text.Substring(0, match.Index) + replaced + text.Substring(match.Index + match.Length, end - match.Index - match.Length) + " LIMIT " + match.Groups[2].Value + text.Substring(end);
                match = top.Match(text, match.Index + replaced.Length);
            }
            return text;
        }

        /// <summary>
        /// The place of the first closing bracket or ';' not opened after start, or the end of the text.
        /// </summary>
        private static int FindScopeEnd(string text, int start)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = start; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                else if (!quoted && c == '(')
                {
                    depth++;
                }
                else if (!quoted && c == ')' && depth-- == 0)
                {
                    return i;
                }
                else if (!quoted && c == ';' && depth == 0)
                {
                    return i;
                }
            }
            return text.Length;
        }

        /// <summary>
        /// The arguments of a call, split at its own commas.
        /// </summary>
        private static List<string> SplitArguments(string text)
        {
            List<string> args = new List<string>();
            StringBuilder current = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            foreach (char c in text)
            {
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                else if (!quoted && c == '(')
                {
                    depth++;
                }
                else if (!quoted && c == ')')
                {
                    depth--;
                }
                else if (!quoted && depth == 0 && c == ',')
                {
                    args.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            args.Add(current.ToString());
            return args;
        }
        #endregion
    }
}
