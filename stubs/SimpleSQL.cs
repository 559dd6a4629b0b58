// Stand-in for the SimpleSQL plug-in (a store plug-in, not on a registry), over the real SQLite of
// Microsoft.Data.Sqlite: queries with `?` placeholders bound to the arguments in order.
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SimpleSQL
{
    public class SimpleSQLManager
    {
        readonly SqliteConnection connection;

        public SimpleSQLManager(string databaseFile)
        {
            connection = new SqliteConnection("Data Source=" + databaseFile);
            connection.Open();
        }

        public SimpleDataTable QueryGeneric(string sql, params object[] args)
        {
            var table = new SimpleDataTable();
            try
            {
                using (SqliteCommand command = Command(sql, args))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new SimpleDataRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            row.values[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        }
                        table.rows.Add(row);
                    }
                }
            }
            catch (SqliteException e)
            {
                UnityEngine.Debug.Log("SimpleSQL: " + e.Message);
            }
            return table;
        }

        /// <summary>The rows changed, or -1 when the statement fails.</summary>
        public int Execute(string sql, params object[] args)
        {
            try
            {
                using (SqliteCommand command = Command(sql, args))
                {
                    return command.ExecuteNonQuery();
                }
            }
            catch (SqliteException e)
            {
                UnityEngine.Debug.Log("SimpleSQL: " + e.Message);
                return -1;
            }
        }

        // Microsoft.Data.Sqlite binds by name, so each `?` outside a quoted string becomes $pN.
        SqliteCommand Command(string sql, object[] args)
        {
            var text = new StringBuilder();
            int n = 0;
            char quote = '\0';
            foreach (char c in sql)
            {
                if (quote != '\0') { if (c == quote) quote = '\0'; text.Append(c); }
                else if (c == '\'' || c == '"') { quote = c; text.Append(c); }
                else if (c == '?') text.Append("$p" + n++);
                else text.Append(c);
            }
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = text.ToString();
            for (int i = 0; i < args.Length; i++)
            {
                command.Parameters.AddWithValue("$p" + i, args[i] ?? DBNull.Value);
            }
            return command;
        }
    }

    public class SimpleDataTable
    {
        public List<SimpleDataRow> rows = new List<SimpleDataRow>();
    }

    public class SimpleDataRow
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string columnName] { get { return values.TryGetValue(columnName, out object v) ? v : null; } }
    }
}
