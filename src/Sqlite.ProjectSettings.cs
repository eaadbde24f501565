/*
 * Brings a project's SQLite database up to the expected schema and then rebuilds shared lookup
 * collections from it, all within GetProjectSettings on one connection. Every call first empties
 * ProjectSettings, ProjectData, Dlisteasy and Dlistzero, so nothing from an earlier project
 * survives. If the number of named indexes is not the expected total, the method scans data and
 * queues deletes and resets. It then creates any missing tables and indexes, runs the queue in one
 * transaction and passes the removed legacy values to SetSettingsProject. Finally it reads
 * settings and data and builds the label lists in a fixed order: Dlist keys, then fields entries,
 * then the capcha entry.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Windows;

namespace GetManySubmits
{
    public static partial class Sqlite
    {
		/// <summary>
		/// Проверка, обновление и загрузка настроек проекта
		/// </summary>
		public static void GetProjectSettings()
		{
			// The four collections are shared statics and are cleared before anything is read. A
			// call that throws part way through therefore leaves them empty or partly rebuilt,
			// never holding the previous project's contents.
			ProjectSettings.Clear();
			// ProjectData maps each data row name to its label and view flag. The loops at the end
			// index into it by key, so it has to be completely filled before Dlisteasy and
			// Dlistzero are built.
			ProjectData.Clear();
			// Dlisteasy ends up with every label regardless of visibility. Dlistzero ends up with
			// only the visible ones plus a few fixed extras.
			Dlisteasy.Clear();
			Dlistzero.Clear();
			// Dlistzero always begins with these two fixed entries, ahead of anything loaded from
			// the database: a placeholder keyed "default" and an entry keyed "0". Because they are
			// already present, a later Dlistzero.Add with either key would throw
			// ArgumentException. For example, this would happen if Dlist held a key "0" whose data
			// row has view 1.
			Dlistzero.Add("default", "-------");
			Dlistzero.Add("0", "Очистить");
			// CurrentDirectorProject is used directly as the SQLite Data Source, so it must be the
			// path of the project database file. The using block disposes the connection on every
			// exit, including the rethrow from the upgrade transaction.
			using (var connectionProject = new SQLiteConnection("Data Source=" + CurrentDirectorProject + "; "))
			{
				// The connection must be open before any command below runs. All readers, the
				// schema statements and the transaction share this single connection.
				connectionProject.Open();
				// The UPDATE and DELETE statements decided while scanning data are collected here
				// instead of being executed at once. They run later inside the transaction, after
				// all CREATE statements. When the upgrade branch is skipped the list stays empty
				// and is never used.
				List<string> queries = new();

				// One command object serves every schema statement and every queued query by
				// swapping CommandText. Each ExecuteNonQuery runs exactly the text assigned just
				// before it, so the order of the assignments is the order of execution.
				using (var commandProject = new SQLiteCommand(connectionProject))
				{
					int count_index = 0;
					// The query counts the indexes listed in sqlite_master but leaves out the
					// sqlite_autoindex_ ones. SQLite generates those by itself for PRIMARY KEY and
					// UNIQUE constraints on non-integer keys, such as the text name key of
					// settings. Only explicitly created indexes take part in the check below.
					using SQLiteCommand indexCommand = new()
					{
						Connection = connectionProject,
						CommandText = $"SELECT count(*) as cnt FROM sqlite_master WHERE type = 'index' AND name NOT LIKE 'sqlite_autoindex%'"
					};
					using (SQLiteDataReader whIndexCommand = indexCommand.ExecuteReader())
					{
						// count(*) always returns exactly one row, so the loop body runs once. The
						// value comes back boxed as a 64-bit integer, so it is unboxed as long first;
						// a direct (int) cast of the boxed value would throw InvalidCastException.
						while (whIndexCommand.Read()) { count_index = (int)((long)whIndexCommand["cnt"]); }
					}

					// The whole upgrade is keyed on the exact number of named indexes. A count of
					// 129 skips it, and any other count, lower or higher, runs every step below,
					// including the value resets in data. For example, a file holding 128 such
					// indexes is upgraded, while one holding 129 goes straight to loading. Adding
					// or dropping any CREATE INDEX in the project schema changes this total, so
					// the constant has to follow it, or the upgrade would run on every load.
					if (count_index != 129)
					{
						// tempValues holds the name and value of each legacy row that is about to
						// be deleted from data, so the value can still reach SetSettingsProject
						// after the commit. Dictionary.Add throws ArgumentException if data
						// contains two rows with the same such name.
						Dictionary<string, string> tempValues = new();
					// The scan only happens on the upgrade path and reads data before any table is
					// created or any transaction begins. A file without a data table therefore
					// fails at this SELECT and leaves the database untouched.
					using SQLiteCommand selectCommand = new()
						{
							Connection = connectionProject,
							CommandText = $"SELECT * FROM data"
						};
						// Each row of data is examined to decide whether it is deleted, moved to
						// settings, reset or kept. The reader stays open while the list is built,
						// which is why no row is modified until the loop has finished.
						using (SQLiteDataReader wh = selectCommand.ExecuteReader())
						{
							while (wh.Read())
							{
								// name is cast straight to string, so a NULL name would throw
								// InvalidCastException here and end the call before anything has
								// changed.
								string name = (string)wh["name"];
								// A NULL value is read as an empty string, so NULL and '' take the
								// same branches below. A NULL value therefore never counts as
								// non-empty for the reset rule.
								string value = (wh.IsDBNull(wh.GetOrdinal("value"))) ? "" : (string)wh["value"];
								// view is unboxed through long just like count_index. A NULL view
								// throws here because DBNull cannot be unboxed.
								int view = (int)((long)wh["view"]);
								// Single quotes are doubled because the name is inserted into a
								// single-quoted SQL literal. For example, a name it's becomes it''s,
								// and the queued statement still matches the original row.
								string safeName = name.Replace("'", "''");

								// A url_short row is deleted outright and its value is not kept. The
								// visible label list instead gets a generated url_short entry, added
								// right after url in the Dlist loop whenever url has view 1.
								if (name == "url_short")
								{
									queries.Add($"DELETE FROM data WHERE name='{safeName}'");
								}
								else if (name == "report" || name == "catlist" || name == "catlist2" || name == "stopwords" || name.StartsWith("pop3_", StringComparison.OrdinalIgnoreCase) || name.StartsWith("tags_", StringComparison.OrdinalIgnoreCase))
								{
									// This branch catches rows named report, catlist, catlist2 or
									// stopwords, and any name beginning with pop3_ or tags_ in any
									// letter case, so POP3_host also matches. Their value is saved
									// before the row is queued for deletion. Once the queue has run,
									// the only copy is the one handed to SetSettingsProject.
									tempValues.Add(name, value);
									queries.Add($"DELETE FROM data WHERE name='{safeName}'");
								}
								else if (value.Length > 0 && !(name.StartsWith("fields", StringComparison.OrdinalIgnoreCase)))
									queries.Add($"UPDATE data SET value='',view=1 WHERE name='{safeName}'");
							}
						}
                        // The preceding branch resets every other row that has a non-empty value,
                        // unless its name starts with fields, to an empty value with view 1; empty
                        // rows are left as they are. For example, email = 'x' becomes '' with view
                        // 1, while fields12 = 'Phone' keeps its label. titles, descriptions and
                        // descriptions_short are reset unconditionally, even when already empty,
                        // so they always end with view 1. This statement is queued last, so it
                        // runs after any per-row update to those names.
                        queries.Add($"UPDATE data SET value='',view=1 WHERE name='titles' OR name='descriptions' OR name='descriptions_short'");

						// Every CREATE statement and every queued query runs in this one
						// transaction. Either the whole schema and all data changes are stored
						// together, or a failure rolls all of it back, including the new tables
						// and indexes.
						using (SQLiteTransaction transaction = connectionProject.BeginTransaction())
						{
							try
							{
								// report stores url, date and com as text, and each column gets
								// its own index. IF NOT EXISTS turns each statement into a no-op
								// for an object that already exists, so rerunning the block on a
								// partly upgraded file only adds what is missing.
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'report' ( 'url' TEXT, 'date' TEXT, 'com' TEXT );";
								commandProject.ExecuteNonQuery();
								// CREATE INDEX IF NOT EXISTS compares only the index name. An
								// existing index with the same name but on other columns is left
								// exactly as it is and still counts toward the total checked at
								// the top.
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'report_url' ON 'report' ( 'url' );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'report_date' ON 'report' ( 'date' );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'report_com' ON 'report' ( 'com' );";
								commandProject.ExecuteNonQuery();
								// taglist pairs a tag with a logic text, and both columns are
								// indexed separately.
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'taglist' ( 'tag' TEXT, 'logic' TEXT );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'taglist_tag' ON 'taglist' ( 'tag' );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'taglist_logic' ON 'taglist' ( 'logic' );";
								commandProject.ExecuteNonQuery();
								// fields11 through fields100 all share one layout: an
								// AUTOINCREMENT id, a text value and an integer count, plus an
								// ascending index on count. AUTOINCREMENT makes SQLite track the
								// highest id in sqlite_sequence, so ids of deleted rows are never
								// handed out again. The numbered run starts at fields11 and ends
								// at fields100, ninety table and index pairs.
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields11' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields11_count' ON 'fields11' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields12' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields12_count' ON 'fields12' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields13' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields13_count' ON 'fields13' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields14' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields14_count' ON 'fields14' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields15' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields15_count' ON 'fields15' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields16' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields16_count' ON 'fields16' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields17' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields17_count' ON 'fields17' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields18' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields18_count' ON 'fields18' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields19' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields19_count' ON 'fields19' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields20' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields20_count' ON 'fields20' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields21' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields21_count' ON 'fields21' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields22' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields22_count' ON 'fields22' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields23' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields23_count' ON 'fields23' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields24' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields24_count' ON 'fields24' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields25' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields25_count' ON 'fields25' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields26' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields26_count' ON 'fields26' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields27' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields27_count' ON 'fields27' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields28' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields28_count' ON 'fields28' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields29' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields29_count' ON 'fields29' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields30' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields30_count' ON 'fields30' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields31' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields31_count' ON 'fields31' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields32' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields32_count' ON 'fields32' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields33' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields33_count' ON 'fields33' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields34' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields34_count' ON 'fields34' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields35' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields35_count' ON 'fields35' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields36' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields36_count' ON 'fields36' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields37' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields37_count' ON 'fields37' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields38' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields38_count' ON 'fields38' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields39' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields39_count' ON 'fields39' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields40' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields40_count' ON 'fields40' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields41' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields41_count' ON 'fields41' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields42' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields42_count' ON 'fields42' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields43' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields43_count' ON 'fields43' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields44' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields44_count' ON 'fields44' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields45' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields45_count' ON 'fields45' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields46' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields46_count' ON 'fields46' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields47' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields47_count' ON 'fields47' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields48' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields48_count' ON 'fields48' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields49' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields49_count' ON 'fields49' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields50' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields50_count' ON 'fields50' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields51' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields51_count' ON 'fields51' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields52' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields52_count' ON 'fields52' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields53' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields53_count' ON 'fields53' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields54' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields54_count' ON 'fields54' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields55' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields55_count' ON 'fields55' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields56' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields56_count' ON 'fields56' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields57' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields57_count' ON 'fields57' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields58' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields58_count' ON 'fields58' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields59' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields59_count' ON 'fields59' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields60' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields60_count' ON 'fields60' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields61' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields61_count' ON 'fields61' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields62' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields62_count' ON 'fields62' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields63' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields63_count' ON 'fields63' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields64' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields64_count' ON 'fields64' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields65' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields65_count' ON 'fields65' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields66' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields66_count' ON 'fields66' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields67' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields67_count' ON 'fields67' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields68' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields68_count' ON 'fields68' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields69' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields69_count' ON 'fields69' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields70' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields70_count' ON 'fields70' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields71' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields71_count' ON 'fields71' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields72' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields72_count' ON 'fields72' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields73' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields73_count' ON 'fields73' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields74' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields74_count' ON 'fields74' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields75' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields75_count' ON 'fields75' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields76' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields76_count' ON 'fields76' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields77' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields77_count' ON 'fields77' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields78' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields78_count' ON 'fields78' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields79' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields79_count' ON 'fields79' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields80' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields80_count' ON 'fields80' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields81' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields81_count' ON 'fields81' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields82' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields82_count' ON 'fields82' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields83' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields83_count' ON 'fields83' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields84' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields84_count' ON 'fields84' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields85' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields85_count' ON 'fields85' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields86' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields86_count' ON 'fields86' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields87' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields87_count' ON 'fields87' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields88' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields88_count' ON 'fields88' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields89' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields89_count' ON 'fields89' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields90' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields90_count' ON 'fields90' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields91' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields91_count' ON 'fields91' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields92' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields92_count' ON 'fields92' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields93' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields93_count' ON 'fields93' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields94' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields94_count' ON 'fields94' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields95' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields95_count' ON 'fields95' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields96' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields96_count' ON 'fields96' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields97' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields97_count' ON 'fields97' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields98' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields98_count' ON 'fields98' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields99' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields99_count' ON 'fields99' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fields100' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fields100_count' ON 'fields100' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								// url, keywords, keywords_space and the contact tables from
								// companyname down to dropfiles use the same id, text and count
								// layout and the same count index as the numbered fields tables.
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'url' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'url_count' ON 'url' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'keywords' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'keywords_count' ON 'keywords' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'keywords_space' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'keywords_space_count' ON 'keywords_space' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'companyname' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'companyname_count' ON 'companyname' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'firstname' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'firstname_count' ON 'firstname' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'lastname' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'lastname_count' ON 'lastname' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'country' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'country_count' ON 'country' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'city' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'city_count' ON 'city' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'state' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'state_count' ON 'state' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'address' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'address_count' ON 'address' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'zip' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'zip_count' ON 'zip' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'tel' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'tel_count' ON 'tel' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'fax' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'fax_count' ON 'fax' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'email' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'email_count' ON 'email' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'login' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'login_count' ON 'login' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'password' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'password_count' ON 'password' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'backurl' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'backurl_count' ON 'backurl' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'dropfiles' ( 'id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT) );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'dropfiles_count' ON 'dropfiles' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								// dropfiles2 has a different shape from the tables above:
								// filename, count, body and type, with no id column and no primary
								// key, and each column gets its own index. An earlier upgrade put
								// dropfiles2_count on dropfiles, so it is dropped and built again.
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'dropfiles2' ('filename' TEXT,  'count' INTEGER,  'body' TEXT, 'type' TEXT );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "DROP INDEX IF EXISTS 'dropfiles2_count';";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'dropfiles2_count' ON 'dropfiles2' ( 'count' ASC );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'dropfiles2_filename' ON 'dropfiles2' ( 'filename' );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'dropfiles2_body' ON 'dropfiles2' ( 'body' );";
								commandProject.ExecuteNonQuery();
								commandProject.CommandText = "CREATE INDEX IF NOT EXISTS 'dropfiles2_type' ON 'dropfiles2' ( 'type' );";
								commandProject.ExecuteNonQuery();
								// settings keeps one value per name, with name as the PRIMARY KEY,
								// so reading it into a dictionary cannot meet a duplicate key. The
								// \t sequences only put tab characters between column names and
								// types in the SQL text. The table is created only on the upgrade
								// path; when the index check is satisfied, the SELECT from
								// settings below relies on it already being there.
								commandProject.CommandText = "CREATE TABLE IF NOT EXISTS 'settings' ('name'\tTEXT,'value'\tTEXT,PRIMARY KEY('name'));";
								commandProject.ExecuteNonQuery();

								// The queued statements run only after every table exists, in the
								// order they were queued: per-row statements in the order data
								// returned the rows, then the titles and descriptions reset. An
								// empty queue simply skips the loop.
								foreach (string query in queries)
								{
									// Each statement is written to the trace listeners before it
									// runs. After a failure, the last traced line therefore shows
									// the statement that raised it.
									Trace.WriteLine($"Обновление проекта SQL: {query}");
									commandProject.CommandText = query;
									commandProject.ExecuteNonQuery();
								}
							}
							catch (Exception ex)
							{
								// Any failing CREATE or queued statement rolls back the entire
								// transaction, is traced with its message and is rethrown with a
								// bare throw, which keeps the original stack trace. Because the
								// rollback also removes any indexes just created, the index count
								// stays unchanged and the whole upgrade runs again on the next
								// load.
								transaction.Rollback();
								Trace.WriteLine($"Не возможно обновить проект по таблицам: " + ex.Message);
								throw;
							}
							// Commit is reached only when every statement succeeded, because the
							// catch path always leaves by rethrowing.
							transaction.Commit();
						}
						// Both calls run only on the upgrade path and only after the commit, so
						// they see the committed tables and the cleaned data rows.
						CheckCountSettings();
                        // tempValues carries the values of the legacy rows deleted above. It may
                        // be an empty dictionary when none of those names existed in data.
                        SetSettingsProject(tempValues);
                    }
				}

				// From this point the method runs on every call, whether or not an upgrade
				// happened. Each settings row becomes a ProjectSettings entry, and a NULL value is
				// stored as an empty string.
				using SQLiteCommand selectCommandSettings = new()
				{
					Connection = connectionProject,
					CommandText = $"SELECT * FROM settings"
				};
				using SQLiteDataReader whSettings = selectCommandSettings.ExecuteReader();
				while (whSettings.Read()) { ProjectSettings.Add((string)whSettings["name"], (whSettings.IsDBNull(whSettings.GetOrdinal("value"))) ? "" : (string)whSettings["value"]); }

				// data is read a second time, now after any upgrade changes. Deleted names are
				// gone and reset rows come back with empty values and view 1.
				using SQLiteCommand selectCommandData = new()
				{
					Connection = connectionProject,
					CommandText = $"SELECT * FROM data"
				};
				using SQLiteDataReader whData = selectCommandData.ExecuteReader();
				while (whData.Read())
				{
					string name = (string)whData["name"];
					string value;
					// Dlist supplies fixed labels for known names. When a row's name is a Dlist
					// key, the Dlist text becomes the label and the stored value is ignored.
					if (Dlist.TryGetValue(name, out string label))
					{
						value = label;
					}
					else
					{
						// Any other row uses its own value as the label, and an empty or NULL
						// value falls back to the name itself. For example, fields12 with '' gets
						// the label fields12, and fields12 with 'Phone' gets Phone.
						value = (whData.IsDBNull(whData.GetOrdinal("value"))) ? "" : (string)whData["value"];
						if (value == "")
							value = name;
					}
					// view is stored next to the label and later decides whether the entry reaches
					// Dlistzero. ProjectData.Add throws if data holds the same name twice.
					int view = (int)((long)whData["view"]);
					ProjectData.Add(name, new Qproject() { value = value, view = view });
				}

				// Dlist drives the first group of label entries, in the order Dlist enumerates.
				// Every Dlist key must have a matching row in data, or the ProjectData indexer
				// throws KeyNotFoundException. The value read here is the Dlist text already
				// placed into ProjectData above.
				foreach (var entry in Dlist)
				{
					string value = ProjectData[entry.Key].value;
					int view = ProjectData[entry.Key].view;
					string name = entry.Key;

					// Dlisteasy receives every Dlist name whatever its view. Dlistzero gets only
					// the names whose view is exactly 1; any other number keeps them out.
					Dlisteasy.Add(name, value);
					if (view == 1)
					{
						Dlistzero.Add(name, value);
					}
					// When url is visible, a url_short entry labelled "Домен" is added right after
					// it. No data row backs this entry, since the upgrade deletes url_short from
					// data.
					if (view == 1 && name == "url") { Dlistzero.Add("url_short", "Домен"); }
				}

				// The second group takes every data row whose name starts with fields, compared
				// without regard to letter case, and appends it after all Dlist entries. A key
				// that is both in Dlist and starts with fields would reach Dlisteasy.Add a second
				// time and throw, so Dlist keys must not use that prefix.
				foreach (var entry in ProjectData)
				{
					string name = entry.Key;
					if (name.StartsWith("fields", StringComparison.OrdinalIgnoreCase))
					{
						// These labels were settled when ProjectData was filled: the stored value
						// or, when empty, the name itself. For example, FIELDS20 with no value
						// appears as FIELDS20.
						string value = ProjectData[entry.Key].value;
						int view = ProjectData[entry.Key].view;

						Dlisteasy.Add(name, value);
						// As in the Dlist loop, visibility only decides membership in Dlistzero.
						// Every fields entry still goes into Dlisteasy.
						if (view == 1)
						{
							Dlistzero.Add(name, value);
						}
					}
				}

				// capcha is always the last Dlistzero entry and never goes into Dlisteasy, and no
				// data row lies behind it. A Dlist key capcha with view 1 would already be in
				// Dlistzero, and this Add would then throw.
				Dlistzero.Add("capcha", "Капча");

				// Close runs only on the success path. When an exception escapes, the using block
				// disposes the connection instead.
				connectionProject.Close();
			}
		}
    }
}
