/*
 * Keeps the project and site databases for the queue: text snippets, attachment files, project
 * tags, a report of processed URLs, host statuses and help entries, plus the loader that fills the
 * work queue of site ids. Every method opens its own short-lived SQLite connection to either the
 * project file (CurrentDirectorProject), the site file (CurrentDirectorDb) or setting.db, so no
 * connection is held between calls. Several writes also keep shared in-memory state in step with
 * the tables: CountStatusUrls, GlobalHelpOk and the Urls queue. Snippets and files are handed out
 * least-used first, each fetch raising a per-row count.
 */
using HeyRed.Mime;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace GetManySubmits
{
	public static partial class Sqlite
	{
        #region Смена Базы данных для базы данных по фильтрации
		/// <summary>
		/// Appends each string as a new row in one multi-row INSERT, with a NULL id so SQLite
		/// assigns it, and a usage count starting at 0.
		/// </summary>
		public static void InsertTextData(List<string> list, string table)
		{
			// Returns without touching the database on an empty list or an empty table name.
			if (list.Count == 0 || table.Length == 0) return;
			List<string> rows = new();
			// Each text passes through DemoChink before its single quotes are doubled, so the
			// stored text is DemoChink's output, not the raw item.
			foreach (var item in list) rows.Add("NULL,'" + DemoChink(item).Replace("'", "''") + "',0");

			// Rows are joined with "),(" inside one VALUES(...), so for two items the statement
			// becomes VALUES (NULL,'a',0),(NULL,'b',0).
			string sql = "INSERT INTO " + table + " ('id','text','count') "
			+ "VALUES (" + string.Join("),(", rows) + ")";

			using SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; pragma synchronous = off;pragma journal_mode = off;");
			SQLiteCommand command = new(sql, m_dbConnection);

			m_dbConnection.Open();
			command.ExecuteNonQuery();
			m_dbConnection.Close();
		}
		#endregion

		#region Список вырезок для дочсек
		/// <summary>
		/// Удаление записей вырезок для дочек
		/// </summary>
		/// <param name="list">Список удаляемых элементов</param>
		public static void RemoveDropFile2(HashSet<int> list)
		{
			// An empty set does nothing; otherwise every listed rowid is deleted in a single
			// statement.
			if (list.Count != 0)
			{
				using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; "))
				{
					SQLiteCommand command = new("DELETE FROM dropfiles2 WHERE _rowid_ IN ('" + string.Join("','", list) + "')", m_dbConnection);
					m_dbConnection.Open();
					command.ExecuteNonQuery();
					m_dbConnection.Close();
				}
			}
		}

		//Вырезки для дочек
		public static void InsertDropFile2(ObservableCollection<DBdropfiles2> list)
		{
			List<string> rows = new();

			foreach (var item in list)
			{
				// Skips empty paths, the "DEL" marker and files that no longer exist; only the
				// file name is stored, with the content as Base64 text and a MIME type chosen by
				// MimeTypesMap from the path.
				if (item.path != "" && item.path != "DEL" && File.Exists(item.path)) rows.Add("'" + Path.GetFileName(item.path).Replace("'", "''") + "',0,'" + Convert.ToBase64String(File.ReadAllBytes(item.path)) + "','" + MimeTypesMap.GetMimeType(item.path) + "'");
			}
			// If no file qualified, no statement is built or run.
			if (rows.Count != 0)
			{
				string sql = "INSERT INTO dropfiles2 ('filename','count','body','type') "
				+ "VALUES (" + string.Join("),(", rows) + ")";

				using SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; pragma synchronous = off;pragma journal_mode = off;");
				SQLiteCommand command = new(sql, m_dbConnection);

				m_dbConnection.Open();
				command.ExecuteNonQuery();
				m_dbConnection.Close();
			}
		}
		
		#endregion

		#region сниппеты из базы
		public static ObservableCollection<DBdesc> GetAllDesc(string table)
		{
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; mode=ReadOnly;"))
			{
				ObservableCollection<DBdesc> priemnik = new();
				m_dbConnection.Open();
				SQLiteDataReader reader = new SQLiteCommand { Connection = m_dbConnection, CommandText = "SELECT * FROM " + table }.ExecuteReader();
				while (reader.Read())
				{
					// The count handed back is the length of the text, not the stored usage count.
					string text = (string)reader["text"];
					priemnik.Add(new DBdesc { id = (int)(long)reader["id"], text = text, count = text.Length });
				}
				m_dbConnection.Close();
				return priemnik;
			}
		}

		public static ObservableCollection<DBdropfiles2> GetAllDropFiles2()
		{
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; mode=ReadOnly;"))
			{
				ObservableCollection<DBdropfiles2> priemnik = new();
				m_dbConnection.Open();
				// Only rowid and file name are read here; the Base64 body is loaded only through
				// GetOneDropFiles2.
				SQLiteDataReader reader = new SQLiteCommand { Connection = m_dbConnection, CommandText = "SELECT _rowid_,filename FROM dropfiles2" }.ExecuteReader();
				while (reader.Read())
				{
					priemnik.Add(new DBdropfiles2 { id = (int)(long)reader["rowid"], filename = (string)reader["filename"] });
				}
				m_dbConnection.Close();
				return priemnik;
			}
		}

		/// <summary>
		/// Returns the least-used text of a table and raises its count, so repeated calls rotate
		/// through rows in order of use.
		/// </summary>
		public static string GetOneDesc(string table)
		{
			string priemnik = "";
			int id = 0;
			string readtable = table;
			// "url_short" is not a table: it reads the url table and later reduces the result to a
			// bare host.
			if (table == "url_short") readtable = "url";
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; "))
			{
				m_dbConnection.Open();
				Trace.WriteLine("Запрос данных из таблицы " + table);
				
					// With LIMIT 1 the loop runs at most once; on an empty table the text stays
					// empty and id stays 0.
					SQLiteDataReader reader = new SQLiteCommand { Connection = m_dbConnection, CommandText = "SELECT * FROM " + readtable + " ORDER BY count ASC LIMIT 1" }.ExecuteReader();
									
					while (reader.Read())
					{
					priemnik = (string)reader["text"];
					id = (int)(long)reader["id"];
					}
				

				// The row just read is marked as used; on an empty table this targets id 0.
				SQLiteCommand command = new("UPDATE " + readtable + " SET count=count+1 WHERE id=@id", m_dbConnection);
				command.Parameters.AddWithValue("@id", id);
				command.ExecuteNonQuery();

				m_dbConnection.Close();
			}
			if (table == "url_short" && priemnik != "")
			{
				priemnik = CheckHaveHttp(priemnik);
				return new Uri(priemnik).Host.Replace("www.", "");
			}
			return priemnik;
		}

		/// <summary>
		/// With needid 0 it returns the least-used attachment and raises its count; with a rowid it
		/// returns that row and leaves the count alone.
		/// </summary>
		public static List<DBdropfiles2> GetOneDropFiles2(int needid = 0)
		{
			int rowid = 0;
			List<DBdropfiles2> priemnik = [];
			string order = "ORDER BY count ASC";
			// The WHERE clause takes the place of the ORDER BY, and both are followed by LIMIT 1.
			if (needid != 0) order = "WHERE _rowid_= '" + needid.ToString() + "'";
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; "))
			{
				m_dbConnection.Open();
				SQLiteDataReader reader = new SQLiteCommand { Connection = m_dbConnection, CommandText = "SELECT _rowid_,* FROM dropfiles2 " + order + " LIMIT 1" }.ExecuteReader();
				while (reader.Read())
				{
					rowid = (int)(long)reader["rowid"];
					priemnik.Add(new DBdropfiles2 { filename = (string)reader["filename"], body = (string)reader["body"], type = (string)reader["type"], id = rowid });
				}
				// This early return skips the count update; the using block still disposes the
				// connection.
				if (needid != 0) return priemnik;

				SQLiteCommand command = new("UPDATE dropfiles2 SET count=count+1 WHERE _rowid_=@id", m_dbConnection);
				command.Parameters.AddWithValue("@id", rowid);
				command.ExecuteNonQuery();

				m_dbConnection.Close();
			}
			return priemnik;
		}
		#endregion

		#region Теги для проекта
		public static ObservableCollection<DBtags> GetProjectTags()
		{
			ObservableCollection<DBtags> priemnik = new();
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; mode=ReadOnly;"))
			{
				m_dbConnection.Open();
				SQLiteDataReader reader = new SQLiteCommand { Connection = m_dbConnection, CommandText = "SELECT * FROM taglist ORDER BY tag" }.ExecuteReader();
				while (reader.Read())
				{
					// Tags are trimmed and lowercased, and logic is trimmed, which also drops the
					// trailing space SetProjectTags stores after each logic value.
					priemnik.Add(new DBtags
					{
						tag = reader["tag"].ToString().Trim().ToLower(),
						logic = reader["logic"].ToString().Trim()
					});
				}
				m_dbConnection.Close();
				return priemnik;
			}
		}
		/// <summary>
		///	Установить url для обработки
		/// </summary>
		/// <param name="newurls">Родное множество</param>
		/// <param name="id">id в БД урла</param>
		public static void SetDbUrlSug(HashSet<string> newurls, int id)
		{
			// Writes to the site database, not the project file, replacing url_sug of one dbtable
			// row.
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorDb + "; "))
			{
				m_dbConnection.Open();

				string urlsug = "";
				// An empty set stores an empty string; otherwise the URLs are stored one per
				// CRLF-separated line.
				if (newurls.Count > 0) urlsug = string.Join("\r\n", newurls);

				string sql = "UPDATE dbtable SET url_sug=@text WHERE id=@id";
				SQLiteCommand command = new(sql, m_dbConnection);

				command.Parameters.AddWithValue("@id", id);
				command.Parameters.AddWithValue("@text", urlsug);
				command.ExecuteNonQuery();
				m_dbConnection.Close();
			}
		}

		public static void SetProjectTags(ObservableCollection<DBtags> tags_list)
		{
			// Replaces the whole tag list: all rows are deleted first and the new list is inserted
			// after.
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; "))
			{
				m_dbConnection.Open();

				SQLiteCommand command = new()
				{
					Connection = m_dbConnection,
					CommandText = "DELETE FROM taglist"
				};
				command.ExecuteNonQuery();
				// An empty list leaves the table empty; the using block disposes the connection on
				// this return.
				if (tags_list.Count == 0) return;

				List<string> list = new();
				// Each entry holds "tag', 'logic " and gets its outer quotes from the join below,
				// giving rows like ('seo', 'СОДЕРЖИТ '); a null tag or logic becomes an empty
				// string.
				foreach (var item in tags_list) list.Add(item.tag?.Replace("'", "''") + "', '" + item.logic?.Replace("'", "''") + " ");


				command.CommandText = "INSERT INTO taglist (tag,logic) VALUES ('" + string.Join("'),('", list) + "')";
				command.ExecuteNonQuery();
				m_dbConnection.Close();
			}
		}
		#endregion

		#region Проектный отчёт
		public static ObservableCollection<DBReport> GetProjectReport(string fdate = "")
		{
			ObservableCollection<DBReport> priemnik = new();

			string dw = "";
			// The filter is a prefix match on the stored date, so a "yyyy/MM" value selects one
			// month in the format InsertReport writes.
			if (fdate.Length > 0) dw = "WHERE date LIKE '" + fdate.Replace("'", "''") + "%'";

			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; mode=ReadOnly; PRAGMA case_sensitive_like = 1;"))
			{
				m_dbConnection.Open();
				// Newest entries come first because rows are sorted by rowid in descending order.
				SQLiteDataReader reader = new SQLiteCommand { Connection = m_dbConnection, CommandText = "SELECT _rowid_,* FROM report " + dw + " ORDER BY _rowid_ DESC" }.ExecuteReader();
				while (reader.Read())
				{
					priemnik.Add(new DBReport { id = (int)(long)reader["rowid"], url = reader["url"].ToString(), date = reader["date"].ToString() });
				}
				m_dbConnection.Close();
				return priemnik;
			}
		}

		public static void DeleteProjectReport(HashSet<int> id)
		{
			if (id.Count != 0)
			{
				using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; "))
				{
					SQLiteCommand command = new("DELETE FROM report WHERE _rowid_ IN ('" + string.Join("','", id) + "')", m_dbConnection);

					m_dbConnection.Open();
					command.ExecuteNonQuery();


					m_dbConnection.Close();
				}
				// The counter at key 999 is lowered by the number of ids passed, whatever number
				// of rows the DELETE removed.
				CountStatusUrls[999] -= id.Count;
			}
		}

		public static void ClearProjectReport()
		{
			using (SQLiteConnection m_dbConnection = new SQLiteConnection("Data Source=" + CurrentDirectorProject + "; "))
			{
				SQLiteCommand command = new("DELETE FROM report", m_dbConnection);
				m_dbConnection.Open();
				command.ExecuteNonQuery();

				m_dbConnection.Close();
			}
			CountStatusUrls[999] = 0;
		}

		public static void InsertReport(string url)
		{
			// A duplicate check runs only when the project's "report" setting is "1"; otherwise
			// the same URL can be recorded many times.
			if (ProjectSettings["report"] == "1")
			{

				//Проверка на дубль
				bool isdouble = false;
				using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; mode=ReadOnly;"))
				{
					m_dbConnection.Open();
					SQLiteCommand cmd = new() { Connection = m_dbConnection, CommandText = "SELECT url FROM report WHERE url = @url LIMIT 1" };
					cmd.Parameters.AddWithValue("@url", url);
					SQLiteDataReader reader = cmd.ExecuteReader();
					while (reader.Read())
					{
						isdouble = true;
					}
					m_dbConnection.Close();
				}
				// A URL already in the report is neither inserted nor counted.
				if (isdouble) return;

			}

			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; "))
			{
				m_dbConnection.Open();

				SQLiteCommand command = new("INSERT INTO report (url,date)  VALUES (@url,@date) ", m_dbConnection);
				command.Parameters.AddWithValue("@url", url);
				// The date text uses a yyyy/MM/dd HH:mm:ss form, with the escaped slashes kept as
				// literal slashes whatever the current culture is.
				command.Parameters.AddWithValue("@date", DateTime.Now.ToString(@"yyyy\/MM\/dd HH:mm:ss"));
				command.ExecuteNonQuery();

				m_dbConnection.Close();
			}
			//прибавляем счётчик
			CountStatusUrls[999]++;
		}
		#endregion

		#region Статусы
		public static void InsertHostStatus(List<string> list, int status)
		{
			List<string> rows = [];
			// Each entry holds host', status,'date and gets its outer quotes from the join below,
			// so a row reads ('host', 2,'date'); every host gets the same status and timestamp.
			foreach (var item in list) rows.Add(item?.Replace("'", "''") + "', " + status.ToString() + ",'" + DateTime.Now.ToString(@"yyyy\/MM\/dd HH:mm:ss"));
						
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; "))
			{
				SQLiteCommand command = new("INSERT INTO host (host,typehost,datereg) VALUES ('" + string.Join("'),('", rows) + "')", m_dbConnection);

				m_dbConnection.Open();
				// The status counter is raised by the list size before the INSERT runs.
				CountStatusUrls[status] += list.Count;
				command.ExecuteNonQuery();
				m_dbConnection.Close();
			}
		}
		#endregion

		#region HelpOk
		/// <summary>
		/// вставка
		/// </summary>
		/// <param name="helpok"></param>
		public static void InsertHelpOk(string helpok)
		{
			// Null or empty text is ignored; otherwise the row is written to setting.db and then
			// added to the in-memory GlobalHelpOk set.
			if (!string.IsNullOrEmpty(helpok))
			{
				using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirector + @"\setting.db; "))
				{
					m_dbConnection.Open();
					SQLiteCommand command = new("INSERT INTO helpok (dsc) VALUES (@helpok)", m_dbConnection);
					command.Parameters.AddWithValue("@helpok", helpok);
					command.ExecuteNonQuery();
					m_dbConnection.Close();
				}
				GlobalHelpOk.Add(helpok);
			}
		}
		/// <summary>
		///  Удаление-сравнение идёт по стрингу
		/// </summary>
		/// <param name="helpok">Массив url для удаления</param>
		public static void DelHelpOk(HashSet<string> helpok)
		{
			if (helpok.Count != 0)
			{
				using SQLiteConnection m_dbConnection = new SQLiteConnection("Data Source=" + CurrentDirector + @"\setting.db; ");
				m_dbConnection.Open();
				using (SQLiteCommand command = new SQLiteCommand(m_dbConnection))
				{
					// All deletes run in one transaction, so either every listed entry is removed
					// or none is.
					using var transaction = m_dbConnection.BeginTransaction();
					try
					{
						foreach (string entry in helpok)
						{
							string sql = "DELETE FROM helpok WHERE dsc=@helpok";
							Trace.WriteLine("DELETE FROM helpok WHERE dsc='"+entry+ "'");
							command.CommandText = sql;
							command.Parameters.AddWithValue("@helpok", entry);
							command.ExecuteNonQuery();
						}
					}
					catch
					{
						// On any failure the transaction is rolled back and the exception is
						// rethrown, leaving GlobalHelpOk unchanged.
						transaction.Rollback();
						Trace.WriteLine("Не возможно удалить helpOK");
						throw;
					}
					transaction.Commit();
					// The in-memory set is trimmed only after a successful commit, keeping it in
					// step with setting.db.
					GlobalHelpOk.ExceptWith(helpok);
					m_dbConnection.Close();
				}
			}
		}
		#endregion

		#region Все по host
		public static void DelHost(List<string> list)
		{
			List<string> variants = [];

			string hostval;
			foreach (string host in list)
			{
				// Each host is normalised with rgxwww, then expanded into the spellings that may
				// be stored, so a single entry removes all of them.
				hostval = rgxwww.Replace(host, "");
				if (rgxhost.IsMatch(hostval))
				{
					try
					{
						variants.Add(idn.GetUnicode(hostval));
						variants.Add(idn.GetAscii(hostval));
						variants.Add("www." + idn.GetUnicode(hostval));
						variants.Add("www." + idn.GetAscii(hostval));
					}
					catch
					{
						variants.Add(hostval);
						variants.Add("www." + hostval);
					}
				}
				else
				{
					variants.Add(hostval);
					variants.Add("www." + hostval);
				}
			}

			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; "))
			{
				m_dbConnection.Open();

				// Single quotes in every variant are doubled before the IN list is built.
				string sql = "DELETE FROM host WHERE host IN ('" + string.Join("','", variants.Select(h => h.Replace("'", "''"))) + "')";
				Trace.WriteLine(sql);
				
				SQLiteCommand command = new(sql, m_dbConnection);
				command.ExecuteNonQuery();

				m_dbConnection.Close();
			}
		}
		#endregion

		#region Все по desc
		public static void UpdateDesc(int id, string text, string table)
		{
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; "))
			{
				m_dbConnection.Open();

				// The table name is put into the SQL text, while id and text are passed as
				// parameters.
				SQLiteCommand command = new("UPDATE " + table + " SET text=@text WHERE id=@id", m_dbConnection);
				command.Parameters.AddWithValue("@id", id);
				command.Parameters.AddWithValue("@text", text);
				command.ExecuteNonQuery();


				m_dbConnection.Close();
			}
		}

		public static void DelDesc(List<int> idlist, string table)
		{
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; pragma synchronous = off;pragma journal_mode = off;"))
			{
				SQLiteCommand command = new()
				{
					Connection = m_dbConnection,
					CommandText = "DELETE FROM " + table + " WHERE id IN (" + string.Join(",", idlist) + ")"
				};
								
				m_dbConnection.Open();
				command.ExecuteNonQuery();
				m_dbConnection.Close();
			}
		}

		/// <summary>
		/// Удаляем дубли
		/// </summary>
		/// <returns>Количество удалённых совпадений</returns>
		public static int DistinctDesc(string table)
		{
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; pragma synchronous = off;pragma journal_mode = off;"))
			{
				m_dbConnection.Open();
				// Reads every text, removes exact (case-sensitive) duplicates in memory, and
				// returns how many rows were dropped; for rows a, a, a, b, c it returns 2.
				SQLiteDataReader reader = new SQLiteCommand { Connection = m_dbConnection, CommandText = "SELECT text FROM " + table }.ExecuteReader();
				List<string> list = new();
				while (reader.Read()) list.Add((string)reader["text"]);
				int total = list.Count;
				list = list.Distinct().ToList();
				int removed = total - list.Count;
				if (removed != 0)
				{
					// The table is emptied and the unique texts are inserted again through
					// InsertTextData, so the rows get new ids and their counts start over at 0.
					new SQLiteCommand { Connection = m_dbConnection, CommandText = "DELETE FROM " + table }.ExecuteNonQuery();
					InsertTextData(list, table);
				}

				m_dbConnection.Close();
				return removed;
			}
		}
		#endregion

		/// <summary>
		/// Перезапуск главного окна после загрузки
		/// </summary>
		public static void ReloadMainWindow()
		{
			// SystemRestart stays true while the windows are swapped, so code that checks it can
			// tell this close from a user's close.
			SystemRestart = true;
			MainWindow window = new();
			Window old = Application.Current.MainWindow;

			// The new window becomes MainWindow and is shown before the old one closes, so a
			// window stays open throughout the swap.
			Application.Current.MainWindow = window;
			window.Show();          
			old.Close();
			SystemRestart = false;
		}


		#region Get чего там
		public static Dictionary<int, string> GetSmartAll(bool ForMenu = false)
		{
			// Key -1000 is a header entry kept only for menus; the mode keys -1, 0 and 1 are the
			// values stored elsewhere.
			Dictionary<int, string> dic = new() {
				{ -1000, "Список режимов" },
				{ -1, "Ручной (Не заполнять и не регистрировать)" },
				{0,"Только заполнение"},
				{1,"Автоматический (заполнение, регистрация и подтверждение)"},
			};
			if (!ForMenu) dic.Remove(-1000);

			return dic;
		}

		public static string GetSmartAllIcons(int id = -1)
		{
			return id switch
			{
				-1 => "\xF271",
				0 => "\xEDC6",
				1 => "\xE99A",
				_ => "",
			};
		}

		/// <summary>
		/// Maps the stored setting values "0" and "1" to their display labels.
		/// </summary>
		public static Dictionary<string, string> Gsmart()
		{
			Dictionary<string, string> dic =  new()
			{
				{"0","Отключен"},
				{"1","Включен"}
			};
			return dic;
		}

		/// <summary>
		/// The optional entries use keys -1 (all), 0 (no category) and -2 (blacklist);
		/// Dictionary.Add throws if a catalog row uses one of these ids.
		/// </summary>
		public static Dictionary<int, string> GetCategors(bool all = false, bool nocat = false, bool blacklist = false)
		{
			Dictionary<int, string> priemnik = new();
			if (all) priemnik.Add(-1, "Все категории");
			if (nocat) priemnik.Add(0, "Нет категории");
			if (blacklist) priemnik.Add(-2, "В чёрном списке");
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorDb + "; mode=ReadOnly;"))
			{
				m_dbConnection.Open();
				SQLiteDataReader reader = new SQLiteCommand { Connection = m_dbConnection, CommandText = "SELECT * FROM catalog ORDER BY name" }.ExecuteReader();
				while (reader.Read())
				{
					// Category names are stored as bytes and decoded as UTF-8.
					priemnik.Add((int)(long)reader["id"], Encoding.UTF8.GetString((byte[])reader["name"]));
				}
				m_dbConnection.Close();
			}
			return priemnik;
		}

		public static string TagsLogic(string name)
		{
			// Turns the display logic of a tag into a SQL LIKE operator; any other value gives an
			// empty string, which GetUrls skips.
			return name switch
			{
				"СОДЕРЖИТ" => "LIKE",
				"НЕ СОДЕРЖИТ" => "NOT LIKE",
				_ => "",
			};
		}
		#endregion

		#region Обработка РАБОЧЕЙ очереди
		/// <summary>
		/// Rebuilds the Urls queue of dbtable ids from the site database, excluding hosts listed in
		/// the project host table; catid -1 means every category.
		/// </summary>
		public static void GetUrls(int catid = -1)
		{
			List<string> noturl = [];
			string priemnik = "";           //найденный дубль домена
			HashSet<string> notstrdouble = [];  //для нахождения дубля (не работает для сравнений десятичных дробей напрмер 131.0.0.1 и 131.0.0.01)

			//блок сравнения host чёрного списка, установка начала SQLite запроса
			string maxdemo = "";
			// In demo mode the queue holds at most 5 sites.
			if (DemoVersion) maxdemo = " LIMIT 5";      //демо версия имеет в очереди только 5 сайтов
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorProject + "; mode=ReadOnly;"))
			{
				m_dbConnection.Open();

				SQLiteDataReader reader = new SQLiteCommand { Connection = m_dbConnection, CommandText = "SELECT host FROM host" }.ExecuteReader();
				while (reader.Read())
				{
					// Each stored host is normalised with rgxwww and, when it matches rgxhost,
					// added in both GetUnicode and GetAscii forms so either spelling in dbtable is
					// excluded.
					string bl = Encoding.UTF8.GetString((byte[])reader["host"]);
					bl = rgxwww.Replace(bl, "");
					if (rgxhost.IsMatch(bl))
					{
						try
						{
							noturl.Add(idn.GetUnicode(bl));
							noturl.Add(idn.GetAscii(bl));
						}
						catch
						{
							noturl.Add(bl);
						}
					}
					else
					{
						noturl.Add(bl);
					}
				}
				m_dbConnection.Close();
			}
			using (SQLiteConnection m_dbConnection = new("Data Source=" + CurrentDirectorDb + "; mode=ReadOnly;PRAGMA case_sensitive_like = 1;"))    //регистрозависимый LIKE
			{
				
				// The queue is cleared before the query runs, so a failing query leaves it empty.
				Urls.Clear();
				m_dbConnection.Open();

				string categor = "";
				string tagsg = "";  //sql запрос соблюдения/несоблюдения тегов
				string qfil = "";   //sql для фильтра 
				// A catid of 0 restricts the queue to rows whose idcatalog is 0.
				if (catid >= 0) categor = " AND idcatalog = " + catid.ToString();

				//Фильтрация основной очереди
				//сортировка в sql
				string catqueue = " ORDER BY ";
				// Sorting uses the column named in the dbsort setting, descending when dbsortdesc
				// is "1", unless queue_rand asks for random order.
				if (GlobalSettings["queue_rand"] == "0")
				{
					catqueue += GlobalSettings["dbsort"];
					if (GlobalSettings["dbsortdesc"] == "1") catqueue += " DESC";
				}
				else catqueue += " RANDOM()";

				if (GlobalQFilter && GlobalQFilterList.Count > 0)
				{
					List<string> qfillist = [];
					// A row is kept if urlreg contains any filter word; quotes and percent signs
					// are stripped from each word first.
					foreach (var item in GlobalQFilterList) qfillist.Add("(urlreg LIKE '%" + item.Replace("'", "").Replace("%", "") + "%')");
					qfil = "AND (" + string.Join(" OR ", qfillist) + ")";
				}

				//Фильтрация тегов
				if (ProjectSettings.TryGetValue("tags_global", out string? value) && value == "1")
				{
					//список тегов проекта
					HashSet<string> tagsloval = [];
					string ok;
					foreach (DBtags dbitem in GetProjectTags())
					{
						ok = TagsLogic(dbitem.logic);
						// Tags are wrapped in CRLFs, so a tag matches only a whole line of
						// cash_data; conditions of different tags are joined with OR.
						if (ok != "") tagsloval.Add("cash_data " + ok + " '%\r\n" + dbitem.tag.Replace("'", "''") + "\r\n%'");
					}
					if (tagsloval.Count > 0) tagsg = " AND (" + string.Join(" OR ", tagsloval) + ") ";
				}

				Trace.WriteLine("GetUrls SQL >>> SELECT id FROM dbtable WHERE " + GlobalSettings["queue"] + " NOT IN('" + string.Join("','", noturl) + "')" + qfil + categor + tagsg + catqueue + maxdemo);
				SQLiteCommand cmd = new()
				{
					Connection = m_dbConnection,
					CommandText = "SELECT id,host FROM dbtable WHERE " + GlobalSettings["queue"] + " NOT IN('" + string.Join("','", noturl.Select(h => h.Replace("'", "''"))) + "')"
					+ qfil + categor + tagsg + catqueue + maxdemo
				};
				// GlobalSettings["queue"] names the column compared with the excluded hosts,
				// either host or another column.
				SQLiteDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					Urls.Enqueue((int)(long)reader["id"]);
					// In host mode the first host name that appears twice is kept for the warning
					// below; later duplicates are not checked.
					if (GlobalSettings["queue"] == "host" && priemnik == "")
					{
						string ident = Encoding.UTF8.GetString((byte[])reader["host"]);
						if (!notstrdouble.Add(ident)) priemnik = ident;
					}
				}
				m_dbConnection.Close();
			}
			// Only one duplicate host is reported, and the queue still keeps every duplicate row.
			if (priemnik != "") System.Windows.MessageBox.Show("При формировании очереди сайтов были выявлены дубли доменов: "
				+ priemnik + ".\r\nВозможно, стоит в настройках программы выбрать формировании очереди по URL ", "Система формировании очереди", MessageBoxButton.OK, MessageBoxImage.Warning);

			// The window title is refreshed after every rebuild, since it is built by UpdateTitle.
			Application.Current.MainWindow.Title = UpdateTitle(false);
		}
		#endregion
	}
}
