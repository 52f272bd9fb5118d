// Stand-in for SQLCipher's SQL function sqlcipher_export(), which the SQLite3 Multiple Ciphers
// build served here does not have. Registered on a connection, it copies every table of the main
// database (its schema and its rows, AUTOINCREMENT counters included) into the attached database
// whose name it is given.
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlCipherCompat
{
    public static class SqlCipherExport
    {
        public static void Register(SqliteConnection connection)
        {
            connection.CreateFunction("sqlcipher_export", (string target) =>
            {
                Export(connection.Handle, target);
                return 0;
            });
        }

        private static void Export(sqlite3 db, string target)
        {
            string schema = Quote(target) + ".";
            List<string[]> tables = Query(db, "SELECT name, sql FROM main.sqlite_master WHERE type = 'table' AND sql IS NOT NULL AND name NOT LIKE 'sqlite_%'");
            foreach (string[] table in tables)
            {
                // sqlite_master keeps the statement as "CREATE TABLE name(...)"; the copy is made
                // in the target schema.
                Execute(db, "CREATE TABLE " + schema + table[1].Substring("CREATE TABLE ".Length));
                Execute(db, "INSERT INTO " + schema + Quote(table[0]) + " SELECT * FROM main." + Quote(table[0]));
            }
            if (Query(db, "SELECT name FROM main.sqlite_master WHERE name = 'sqlite_sequence'").Count > 0)
            {
                Execute(db, "DELETE FROM " + schema + "sqlite_sequence");
                Execute(db, "INSERT INTO " + schema + "sqlite_sequence SELECT * FROM main.sqlite_sequence");
            }
        }

        private static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        private static void Execute(sqlite3 db, string sql)
        {
            if (raw.sqlite3_exec(db, sql, out string error) != raw.SQLITE_OK)
            {
                throw new SqliteException(error, raw.sqlite3_errcode(db));
            }
        }

        private static List<string[]> Query(sqlite3 db, string sql)
        {
            List<string[]> rows = new List<string[]>();
            if (raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt statement) != raw.SQLITE_OK)
            {
                throw new SqliteException(raw.sqlite3_errmsg(db).utf8_to_string(), raw.sqlite3_errcode(db));
            }
            using (statement)
            {
                while (raw.sqlite3_step(statement) == raw.SQLITE_ROW)
                {
                    string[] row = new string[raw.sqlite3_column_count(statement)];
                    for (int i = 0; i < row.Length; i++)
                    {
                        row[i] = raw.sqlite3_column_text(statement, i).utf8_to_string();
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
