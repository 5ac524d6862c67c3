// Stand-in for SQL Server (which can't be had here): one client's session. It turns the T-SQL the
// project sends into SQLite statements, runs them against the database's SQLite file (one file a
// database, in the data folder) and writes the results as TDS tokens. Stored procedures and
// scalar functions are kept as text in a table __code and run by substituting their parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class Session : IDisposable
    {
        const string NAME = @"(?<n>\[[^\]]+\]|[\w.#]+)";
        const RegexOptions OPT = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        readonly string folder;
        public string database;
        SqliteConnection conn;
        long rowCount;
        readonly HashSet<string> attached = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public Session(string folder, string database)
        {
            this.folder = folder;
            if (database.Equals("master", StringComparison.OrdinalIgnoreCase))
                create(database);
            open(database);
        }

        string path(string db)
        {
            return Path.Combine(folder, db + ".db");
        }

        static SqliteConnection connect(string file)
        {
            SqliteConnection c = new SqliteConnection("Data Source=" + file + ";Version=3");
            c.Open();
            new SqliteCommand("pragma busy_timeout = 10000; create table if not exists __code (name text primary key collate nocase, kind text, params text, body text)", c).ExecuteNonQuery();
            return c;
        }

        void create(string db)
        {
            connect(path(db)).Dispose();
        }

        void open(string db)
        {
            if (!File.Exists(path(db)))
                throw new SqlError(4060, "Cannot open database \"" + db + "\" requested by the login. The login failed.");
            SqliteConnection c = connect(path(db));
            if (conn != null)
                conn.Dispose();
            conn = c;
            database = db;
            attached.Clear();
        }

        public void Dispose()
        {
            conn.Dispose();
        }

        /// <summary>
        /// Runs every statement of the batch; the first failing one ends it with an ERROR token.
        /// </summary>
        public void runBatch(string sql, Dictionary<string, object> parameters, Tds o, bool rpc)
        {
            // SQL Server goes on with the next statement after many statement-level errors, such
            // as a constraint violation. Here any exception ends the whole batch.
            try
            {
                runStatements(sql, parameters, o, rpc ? 0xFF : 0xFD);
                o.done(rpc ? 0xFE : 0xFD, 0, 0, 0);
            }
            catch (Exception e)
            {
                SqlError error = e as SqlError;
                // Errors raised by SQLite carry number 50000 and SQLite's message, not SQL
                // Server's own error number and text. Code that tests for a specific SqlException
                // number sees 50000.
                o.error(error != null ? error.number : 50000, System.Text.RegularExpressions.Regex.Replace(e.Message, @"^SQLite error\s*", ""));
                o.done(rpc ? 0xFE : 0xFD, 0x02, 0, 0);
            }
        }

        void runStatements(string sql, Dictionary<string, object> parameters, Tds o, int doneToken)
        {
            sql = Sql.stripComments(sql).Trim();
            // T-SQL needs no ';' before a statement, as in "update ... select @@rowcount".
            sql = Regex.Replace(sql, @"(?<=[^;\s])\s+(?=select\s+@@rowcount\b)", "; ", RegexOptions.IgnoreCase);
            IEnumerable<string> statements = Regex.IsMatch(sql, @"^create\s+(proc|procedure|function|view)\b", OPT)
                ? new[] { sql } : Sql.splitTop(sql, ';');
            foreach (string statement in statements)
                if (statement.Trim() != "")
                    runStatement(statement.Trim(), parameters, o, doneToken);
        }

        static string unquote(string name)
        {
            name = Regex.Replace(name, @"^(\[?dbo\]?\.)", "", RegexOptions.IgnoreCase);
            return name.Trim('[', ']');
        }

        void runStatement(string s, Dictionary<string, object> parameters, Tds o, int doneToken)
        {
            Match m;
            // No linked servers are set up, so a four-part name finds no server.
            if ((m = Regex.Match(s, @"\[(?<s>[^\]]+)\]\.\[[^\]]*\]\.dbo\.", OPT)).Success)
                throw new SqlError(7202, "Could not find server '" + m.Groups["s"].Value + "' in sys.servers.");
            if ((m = Regex.Match(s, @"^create\s+database\s+" + NAME, OPT)).Success)
                create(unquote(m.Groups["n"].Value));
            else if ((m = Regex.Match(s, @"^backup\s+database\s+" + NAME + @"\s+to\s+disk\s*=\s*(@(?<p>\w+)|N?'(?<f>[^']*)')", OPT)).Success)
            {
                string file = m.Groups["p"].Success ? Convert.ToString(parameters[m.Groups["p"].Value.ToLowerInvariant()]) : m.Groups["f"].Value;
                // SQL Server's BACKUP DATABASE writes its own backup format. Here the target is a
                // plain copy of the SQLite file, and an existing file is overwritten.
                File.Copy(path(unquote(m.Groups["n"].Value)), file, true);
            }
            else if ((m = Regex.Match(s, @"^use\s+" + NAME, OPT)).Success)
            {
                string old = database;
                open(unquote(m.Groups["n"].Value));
                o.envChange(1, database, old);
            }
            else if ((m = Regex.Match(s, @"^create\s+proc(edure)?\s+" + NAME + @"\s*\(?(?<p>.*?)\)?\s*\bas\b\s*(?<b>.*)$", OPT)).Success)
                store(m, "P");
            else if ((m = Regex.Match(s, @"^create\s+function\s+" + NAME + @"\s*\((?<p>.*?)\)\s*returns\s+\w+(\s*\([^)]*\))?\s*(as\s+)?(?<begin>begin\s+)?return\s*(?<b>.*?)\s*;?\s*(?(begin)end\s*;?)\s*$", OPT)).Success)
                store(m, "F");
            else if ((m = Regex.Match(s, @"^exec(ute)?\s+" + NAME + @"\s*(?<a>.*)$", OPT)).Success)
            {
                runProcedure(unquote(m.Groups["n"].Value), m.Groups["a"].Value, parameters, o);
                return;
            }
            else if (Regex.IsMatch(s, @"^(alter\s+database|set\s+\w+|begin\s+tran|commit|return\b)", OPT))
            {
                // accepted and ignored: recovery models, session options, transactions
            }
            else
            {
                execute(translate(s), parameters, o, doneToken);
                return;
            }
            o.done(doneToken, 0x01, 0, 0);
        }

        void store(Match m, string kind)
        {
            string body = m.Groups["b"].Value;
            // Only the parameter names are kept, in order; their types and declared defaults are
            // dropped. An omitted argument therefore never gets its default, as it would in SQL
            // Server.
            string names = string.Join(",", Regex.Matches(m.Groups["p"].Value, @"@(\w+)").Cast<Match>().Select(p => p.Groups[1].Value));
            if (kind == "P")
                body = Regex.Replace(body.Trim(), @"^begin\b(.*)\bend\s*;?$", "$1", OPT);
            SqliteCommand command = new SqliteCommand("insert or replace into __code values (@n, @k, @p, @b)", conn);
            command.Parameters.AddWithValue("@n", unquote(m.Groups["n"].Value));
            command.Parameters.AddWithValue("@k", kind);
            command.Parameters.AddWithValue("@p", names);
            command.Parameters.AddWithValue("@b", body);
            command.ExecuteNonQuery();
        }

        string[] lookUp(string name, string kind)
        {
            SqliteCommand command = new SqliteCommand("select name, params, body from __code where name = @n and kind = @k", conn);
            command.Parameters.AddWithValue("@n", name);
            command.Parameters.AddWithValue("@k", kind);
            using (SqliteDataReader r = command.ExecuteReader())
                return r.Read() ? new[] { r.GetString(0), r.GetString(1), r.GetString(2) } : null;
        }

        /// <summary>
        /// The code with each of the parameters (by name) replaced by its argument's text.
        /// </summary>
        static string substitute(string code, Dictionary<string, string> args)
        {
            // SQL Server passes each argument's value into a parameter variable. Here the
            // argument's text is pasted, in parentheses, at every use, so an expression argument
            // is evaluated again wherever the parameter appears.
            return Sql.mapCode(code, c => Regex.Replace(c, @"(?<!@)@(\w+)", p =>
                args.ContainsKey(p.Groups[1].Value.ToLowerInvariant()) ? "(" + args[p.Groups[1].Value.ToLowerInvariant()] + ")" : p.Value));
        }

        static Dictionary<string, string> bind(string[] names, List<string> args)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            for (int i = 0; i < args.Count; i++)
            {
                Match named = Regex.Match(args[i], @"^\s*@(\w+)\s*=(.*)$", OPT);
                if (named.Success)
                    map[named.Groups[1].Value.ToLowerInvariant()] = named.Groups[2].Value;
                else if (i < names.Length)
                    map[names[i].ToLowerInvariant()] = args[i];
            }
            return map;
        }

        void runProcedure(string name, string args, Dictionary<string, object> parameters, Tds o)
        {
            string[] procedure = lookUp(name, "P");
            if (procedure == null)
                throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            string[] names = procedure[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> list = Sql.splitTop(args, ',').Where(a => a.Trim() != "").ToList();
            runStatements(substitute(procedure[2], bind(names, list)), parameters, o, 0xFF);
        }

        /// <summary>
        /// Inlines calls of the stored scalar functions: dbo.f(a, b) becomes (the RETURN expression).
        /// </summary>
        string expandFunctions(string sql)
        {
            List<string> functions = new List<string>();
            using (SqliteDataReader r = new SqliteCommand("select name from __code where kind = 'F'", conn).ExecuteReader())
                while (r.Read())
                    functions.Add(r.GetString(0));
            for (int depth = 0; depth < 20; depth++)
            {
                Match m = null;
                foreach (string f in functions)
                    if ((m = Regex.Match(sql, @"(?<![\w.])(\[?dbo\]?\.)?\[?" + Regex.Escape(f) + @"\]?\s*\(", RegexOptions.IgnoreCase)).Success)
                        break;
                if (m == null || !m.Success)
                    return sql;
                string[] function = lookUp(Regex.Match(m.Value, @"(\w+)\]?\s*\($").Groups[1].Value, "F");
                int close = Sql.closeParen(sql, m.Index + m.Length - 1);
                string[] names = function[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                List<string> args = Sql.splitTop(sql.Substring(m.Index + m.Length, close - m.Index - m.Length), ',');
                sql = sql.Substring(0, m.Index) + "(" + substitute(function[2], bind(names, args)) + ")" + sql.Substring(close + 1);
            }
            return sql;
        }

        /// <summary>
        /// One T-SQL statement as SQLite runs it.
        /// </summary>
        string translate(string sql)
        {
            sql = expandFunctions(sql);
            bool createTable = Regex.IsMatch(sql, @"^create\s+table\b", OPT);
            bool tableKey = Regex.IsMatch(sql, @",\s*(constraint\s+\S+\s+)?primary\s+key\s*(clustered\s*)?\(", OPT);
            sql = Sql.mapCode(sql, c =>
            {
                c = Regex.Replace(c, @"(\[[^\]]+\]|\w+)\.(\[?dbo\]?)?\.", m => attach(m.Groups[1].Value.Trim('[', ']')) + ".", RegexOptions.IgnoreCase);
                c = Regex.Replace(c, @"(?<![\w.])\[?dbo\]?\.", "", RegexOptions.IgnoreCase);
                c = Regex.Replace(c, @"@@rowcount\b", rowCount.ToString(), RegexOptions.IgnoreCase);
                c = Regex.Replace(c, @"\bscope_identity\s*\(\s*\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
                c = Regex.Replace(c, @"\bdefault\s+getdate\s*\(\s*\)", "default (getdate())", RegexOptions.IgnoreCase);
                c = Regex.Replace(c, @"\bgetdate\s*\(\s*\)", "strftime('%Y-%m-%d %H:%M:%f','now','localtime')", RegexOptions.IgnoreCase);
                c = Regex.Replace(c, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
                c = Regex.Replace(c, @"\blen\s*\(", "length(", RegexOptions.IgnoreCase);
                c = Regex.Replace(c, @"\(\s*max\s*\)", "", RegexOptions.IgnoreCase);
                // In SQL Server, TRUNCATE TABLE also resets an identity column to its seed.
                // SQLite's delete keeps the autoincrement counter, so new rows go on numbering
                // after the deleted ones.
                c = Regex.Replace(c, @"^\s*truncate\s+table\b", "delete from", RegexOptions.IgnoreCase);
                // update T set ... from T inner join U on C where W: SQLite names only U in from.
                c = Regex.Replace(c, @"^\s*update\s+(?<t>\w+)\s+set\s+(?<s>.*?)\s+from\s+\k<t>\s+inner\s+join\s+(?<u>\w+)\s+on\s+(?<c>.*?)\s+where\s+(?<w>.*)$",
                    "update ${t} set ${s} from ${u} where (${c}) and (${w})", OPT);
                if (!createTable)
                    return c;
                // An identity's seed and increment are dropped. SQLite numbers from 1 upward by 1,
                // so identity(100, 10) gives 1, 2, 3 rather than 100, 110, 120.
                c = Regex.Replace(c, @"\[?\bint\]?\s+identity(\s*\(\s*\d+\s*,\s*\d+\s*\))?(\s+not\s+null)?(\s+primary\s+key)?(\s+clustered)?",
                    tableKey ? "integer" : "integer primary key autoincrement", RegexOptions.IgnoreCase);
                c = Regex.Replace(c, @"\b(non)?clustered\b|\bon\s+\[?primary\]?", "", RegexOptions.IgnoreCase);
                return Regex.Replace(c, @"\b(n?varchar|n?char|n?text|uniqueidentifier|sysname)\b(\s*\(\s*\d+\s*\))?", "$0 collate nocase", RegexOptions.IgnoreCase);
            });
            return Sql.topToLimit(sql);
        }

        string attach(string db)
        {
            if (attached.Add(db))
                new SqliteCommand("attach database '" + path(db).Replace("'", "''") + "' as [" + db + "]", conn).ExecuteNonQuery();
            return "[" + db + "]";
        }

        static object sqliteValue(object v)
        {
            if (v == null || v == DBNull.Value)
                return DBNull.Value;
            if (v is bool)
                return (bool)v ? 1L : 0L;
            if (v is Guid)
                return v.ToString();
            if (v is DateTime)
                return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (v is decimal || v is float)
                return Convert.ToDouble(v);
            return v;
        }

        void execute(string sql, Dictionary<string, object> parameters, Tds o, int doneToken)
        {
            SqliteCommand command = new SqliteCommand(sql, conn);
            foreach (KeyValuePair<string, object> p in parameters)
                command.Parameters.AddWithValue("@" + p.Key, sqliteValue(p.Value));
            string verb = Regex.Match(sql, @"^\s*(\w+)").Groups[1].Value.ToLowerInvariant();
            int curCmd = verb == "insert" ? 0xC3 : verb == "update" ? 0xC5 : verb == "delete" ? 0xC4 : 0xC1;
            using (SqliteDataReader r = command.ExecuteReader())
            {
                if (r.FieldCount == 0)
                {
                    rowCount = Math.Max(r.RecordsAffected, 0);
                    o.done(doneToken, r.RecordsAffected >= 0 && curCmd != 0xC1 ? 0x11 : 0x01, curCmd, rowCount);
                    return;
                }
                List<object[]> rows = new List<object[]>();
                while (r.Read())
                {
                    object[] row = new object[r.FieldCount];
                    r.GetValues(row);
                    rows.Add(row);
                }
                char[] types = new char[r.FieldCount];
                string[] names = new string[r.FieldCount];
                for (int i = 0; i < r.FieldCount; i++)
                {
                    names[i] = r.GetName(i);
                    types[i] = Tds.typeOf(r.GetDataTypeName(i), rows.Select(row => row[i]));
                }
                o.columns(names, types);
                foreach (object[] row in rows)
                    o.row(types, row);
                rowCount = rows.Count;
                o.done(doneToken, 0x11, 0xC1, rowCount);
            }
        }
    }

    public class SqlError : Exception
    {
        public int number;

        public SqlError(int number, string message) : base(message)
        {
            this.number = number;
        }
    }
}
