/*
 * Reads and edits the SQLite stores the tool works from: the main site table in the database file,
 * the host queue in the project file, and the blacklist, question-answer (iq) and filter tables in
 * setting.db. Every method opens its own short-lived connection from a path held in shared static
 * state (CurrentDirectorDb, CurrentDirectorProject, CurrentDirector). It builds its SQL by
 * appending filter fragments to a 'WHERE 1=1' base and maps each row into a display object.
 * GetDBAll is the central reader: it can load the project host queue first, then use it to
 * restrict and reorder the main table, with GetCategors, GetSmartAll and CheckBlackList supplying
 * lookups. UpdateGlobalFilters rebuilds the shared Global* filter sets from GetDBFilters, and
 * WinEOF normalises line endings before rule lists are split.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace GetManySubmits
{
    public static partial class Sqlite
    {
        /// <summary>
        /// Основная таблица
        /// </summary>
        /// <param name="search_url"></param>
        /// <param name="catid"></param>
        /// <param name="need_phost">Нужно ли учитывать postcodeinhost</param>
        /// <param name="status">0 - основная таблица, 1 - лента, 2 - завершен, 3 - ошибка, 4 - в главной, но нет в postcodeinhost</param>
        /// <param name="only_count">Только считать счётчики URL - тестовая функция которая ни где не используется :)</param>
        /// <returns></returns>
        public static ObservableCollection<DBData> GetDBAll(string search_url = "", int catid = -1, bool need_phost = false, int status = 0, bool only_count = false, string need_tag = "0", ObservableCollection<DBtags> tags_list = null)
        {
            string sqlAdd = "";
            string queryLogic = "";
            // Picks which rows of the project host table form the queue by their typehost value;
            // status 4 clears this clause below, so every host row is read.
            string sqlRowHost = "WHERE typehost=" + status.ToString() + " ORDER BY id DESC";
            string xmldscflag = "Нет данных";
            string QFilter = "";

            Dictionary<int, string> catlist = new();
            Dictionary<int, string> smartlist = new();
            List<string> blacklist = new();
            ObservableCollection<DBData> DBcoll = new();
            // Keyed by host or URL, depending on the queue setting, so that rows can later be
            // emitted in queue order; of main-table rows that share a key only the first is kept.
            Dictionary<string, DBData> DBqueuecoll = new();

            // Status 4 asks for main-table rows that are absent from the queue, so the queue must
            // hold all host rows, not one typehost group.
            if (status == 4)
            {
                sqlRowHost = "";
            }

            List<string> queuelist = new();
            // With need_phost the project's host values are read first; they filter the main query
            // and, except for status 4, also set the order of the result.
            if (need_phost)
            {                
                using (SQLiteConnection c = new("Data Source=" + CurrentDirectorProject + "; mode=ReadOnly;"))
                {
                    c.Open();
                    SQLiteCommand q = new()
                    {
                        Connection = c,
                        CommandText = "SELECT * FROM host " + sqlRowHost,
                    };
                    SQLiteDataReader r = q.ExecuteReader();
                    while (r.Read())
                    {
                        // Host values are stored as blobs and decoded as UTF-8; matches of the
                        // rgxwww pattern are stripped before the value is queued.
                        string hostval = System.Text.Encoding.UTF8.GetString((byte[])r["host"]);
                        hostval = rgxwww.Replace(hostval, "");

                        //нужны двойные проверки чтобы корректно работал список из GmsCore.GetRVlist
                        if (rgxhost.IsMatch(hostval))
                        {
                            // Both the Unicode and the ASCII form returned by idn are queued so
                            // the IN list matches whichever form the main table holds; if either
                            // conversion throws, the value is queued as read.
                            try
                            {
                                queuelist.Add(idn.GetUnicode(hostval));
                                queuelist.Add(idn.GetAscii(hostval));
                            }
                            catch
                            {
                                queuelist.Add(hostval);
                            }                            
                        }
                        else
                        {
                            queuelist.Add(hostval);
                        }
                    }
                    c.Close();
                }

                // An empty queue returns an empty collection at once, except for status 4, where
                // an empty list gives NOT IN ('') and so keeps every row whose key column is not
                // an empty string.
                if (queuelist.Count > 0 || status == 4)
                {
                    string vnot = "";
                    if (status == 4)
                    {
                        vnot = "NOT";
                    }
                    // The compared column comes from the 'queue' setting; single quotes in hosts
                    // are doubled so each value stays one SQL string literal.
                    sqlAdd = "AND " + GlobalSettings["queue"] + " " + vnot + " IN ('" + string.Join("','", queuelist.Select(h => h.Replace("'", "''"))) + "') ";
                }
                else
                {
                    return DBcoll;
                }
            }

            using (SQLiteConnection c = new("Data Source=" + CurrentDirectorDb + "; mode=ReadOnly;"))
            {
                c.Open();

                if (search_url != "")
                {
                    // Quotes and percent signs are removed, not escaped, so a search for it's
                    // becomes its; the result is a substring match on urlreg.
                    search_url = " AND (urlreg LIKE '%" + search_url.Replace("'", "").Replace("%", "") + "%')";
                }

                //Q-проект  - фильтры объединились
                if (GlobalQFilter && GlobalQFilterList.Count > 0)
                {
                    // Each Q-filter rule is a substring match on urlreg; the rules are ORed, so a
                    // row passes if it contains any one of them, and the group is ANDed with the
                    // other filters.
                    List<string> QFilterlist = new();
                    foreach (string rule in GlobalQFilterList)
                    {
                        QFilterlist.Add("(urlreg LIKE '%" + rule.Replace("'", "").Replace("%", "") + "%')");
                    }
                    QFilter = "AND (" + string.Join(" OR ", QFilterlist) + ")";
                }
                //Q-проект - фильтры объединились - конец

                string sqlCatId = "";
                // The default -1 means no category filter; -2 also adds no SQL clause and instead
                // turns on blacklist filtering after the read.
                if (catid >= 0) //фильтр категории
                {
                    sqlCatId = " AND idcatalog = " + catid;
                }

                // The sort column is taken straight from the dbsort setting and dbsortdesc '1'
                // adds DESC; when need_phost is set and status isn't 4, queue order replaces this
                // order in the result.
                string sqlsortdesc = " ORDER BY " + GlobalSettings["dbsort"];
                if (GlobalSettings["dbsortdesc"] == "1")
                {
                    sqlsortdesc += " DESC";
                }

                if (need_tag == "1" && tags_list != null)
                {
                    HashSet<string> taglist = new();
                    foreach (DBtags rule in tags_list)
                    {
                        string logic = TagsLogic(rule.logic);
                        // CRLF on both sides inside the pattern makes each tag match a whole line
                        // of cash_data, e.g. tag seo gives cash_data <operator from TagsLogic>
                        // '%\r\nseo\r\n%'; tag clauses are ORed, and the HashSet drops identical
                        // ones.
                        taglist.Add("cash_data " + logic + " '%" + "\r\n" + rule.tag?.Replace("'", "''") + "\r\n" + "%'");
                    }
                    if (taglist.Count > 0)
                    {
                        queryLogic = " AND (" + string.Join(" OR ", taglist) + ") ";
                    }
                }

                // These dictionaries map stored ids to display names; a needsmart or idcatalog
                // value missing from them makes row building throw KeyNotFoundException.
                catlist = GetCategors(false, true, false);
                smartlist = GetSmartAll(false);

                int catalogid = 0;

                // Traces exactly the text assigned to CommandText below.
                System.Diagnostics.Trace.WriteLine("GetDBAll >>> " + "SELECT * FROM dbtable WHERE 1=1 " + QFilter + sqlAdd + search_url + sqlCatId + queryLogic + sqlsortdesc);
                SQLiteCommand s = new SQLiteCommand();
                s.Connection = c;
                s.CommandText = "SELECT * FROM dbtable WHERE 1=1 " + QFilter + sqlAdd + search_url + sqlCatId + queryLogic + sqlsortdesc;
                SQLiteDataReader r = s.ExecuteReader();
                while (r.Read())
                {
                    // xmldsc is reduced to a yes/no flag: NULL, empty, or text starting with an
                    // XML declaration shows as 'Нет', anything else as 'Да'.
                    xmldscflag = r.IsDBNull(r.GetOrdinal("xmldsc")) ? "" : System.Text.Encoding.UTF8.GetString((byte[])r["xmldsc"]);
                    if (xmldscflag.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase) || xmldscflag == "")
                    {
                        xmldscflag = "Нет";
                    }
                    else
                    {
                        xmldscflag = "Да";
                    }
                    
                    // SQLite returns integer columns as long, hence the double cast here and in
                    // the row mappings.
                    catalogid = (int)(long)r["idcatalog"];
                    if (catalogid == -1)
                    {
                        catalogid = 0;//защита если нет каталогов в списке каталогов а часть урлов код определил в несуществующий id
                    }
                    // With catid -2 every urlreg is collected so that CheckBlackList can be called
                    // once after the read.
                    if (catid == -2)//для блока
                    {
                        blacklist.Add(System.Text.Encoding.UTF8.GetString((byte[])r["urlreg"]));
                    }

                    // Without a queue, or for status 4 where order doesn't come from the queue,
                    // rows go into the result directly in SQL order.
                    if (!need_phost || status == 4)
                    {
                        DBcoll.Add(new DBData
                        {
                            id = (int)(long)r["id"],
                            urlreg = System.Text.Encoding.UTF8.GetString((byte[])r["urlreg"]),
                            title = r.IsDBNull(r.GetOrdinal("title")) ? "" : System.Text.Encoding.UTF8.GetString((byte[])r["title"]),
                            needsmart = smartlist[(int)(long)r["needsmart"]],
                            idcatalog = catlist[catalogid],
                            form_pause = (int)(long)r["pimp"],
                            dateadd = (string)r["dateadd"],
                            host = System.Text.Encoding.UTF8.GetString((byte[])r["host"]),
                            needcapcha = (int)(long)r["needcapcha"],
                            xmldsc = xmldscflag,
                            login = r.IsDBNull(r.GetOrdinal("backinfo")) ? "" : System.Text.Encoding.UTF8.GetString((byte[])r["backinfo"]),//backinfo
                            password = r.IsDBNull(r.GetOrdinal("comments")) ? "" : System.Text.Encoding.UTF8.GetString((byte[])r["comments"]),//comments
                            email = r.IsDBNull(r.GetOrdinal("urlsubmit")) ? "" : System.Text.Encoding.UTF8.GetString((byte[])r["urlsubmit"])//urlsubmit                            
                        });
                        continue;
                    }
                    string queryHost;
                    // The key is taken from the same column the IN clause compared, so queue
                    // values can find their rows.
                    if (GlobalSettings["queue"] == "host")
                    {
                        queryHost = System.Text.Encoding.UTF8.GetString((byte[])r["host"]);
                    }
                    else
                    {
                        queryHost = System.Text.Encoding.UTF8.GetString((byte[])r["urlreg"]);
                    }
                    DBqueuecoll.TryAdd(queryHost, new DBData
                    {
                        id = (int)(long)r["id"],
                        urlreg = System.Text.Encoding.UTF8.GetString((byte[])r["urlreg"]),
                        title = r.IsDBNull(r.GetOrdinal("title")) ? "" : System.Text.Encoding.UTF8.GetString((byte[])r["title"]),
                        needsmart = smartlist[(int)(long)r["needsmart"]],
                        idcatalog = catlist[catalogid],
                        form_pause = (int)(long)r["pimp"],
                        dateadd = (string)r["dateadd"],
                        host = System.Text.Encoding.UTF8.GetString((byte[])r["host"]),
                        needcapcha = (int)(long)r["needcapcha"],
                        xmldsc = xmldscflag,
                        login = r.IsDBNull(r.GetOrdinal("backinfo")) ? "" : System.Text.Encoding.UTF8.GetString((byte[])r["backinfo"]),//backinfo
                        password = r.IsDBNull(r.GetOrdinal("comments")) ? "" : System.Text.Encoding.UTF8.GetString((byte[])r["comments"]),//comments
                        email = r.IsDBNull(r.GetOrdinal("urlsubmit")) ? "" : System.Text.Encoding.UTF8.GetString((byte[])r["urlsubmit"])//urlsubmit                        
                    });
                    continue;
                }
                c.Close();

                // Walking queuelist rather than the dictionary gives results in host-table order;
                // queue values with no matching row are skipped.
                if (need_phost && status != 4)
                {
                    foreach (string key in queuelist)
                    {
                        if (DBqueuecoll.TryGetValue(key, out DBData val))
                        {
                            DBcoll.Add(val);
                        }
                    }
                }
                if (catid == -2)//blacklis fix
                {
                    ObservableCollection<DBData> DBcollfix = new();
                    // CheckBlackList gets every collected urlreg and returns a list; any row whose
                    // urlreg is in it is dropped, and the kept rows stay in their original order.
                    List<string> passed = CheckBlackList(blacklist);
                    foreach (DBData item in DBcoll)
                    {
                        if (!passed.Contains(item.urlreg))
                        {
                            DBcollfix.Add(item);                            
                        }
                    }
                    return DBcollfix;
                }
                return DBcoll;
            }
        }

        /// <summary>
        /// Получение блэклиста urlname через black-project
        /// </summary>
        /// <param name="search_url"></param>
        /// <returns></returns>
        public static HashSet<string> GetDBBlack(string search_url = "")
        {
            HashSet<string> blacklist = new();
            // The connection string points at setting.db under CurrentDirector and opens it
            // read-only.
            using (SQLiteConnection c = new("Data Source=" + CurrentDirector + @"\setting.db; mode=ReadOnly;PRAGMA case_sensitive_like = 1;"))
            {
                c.Open();

                if (search_url != "")
                {
                    // Quotes and percent signs are stripped from the search text, which then
                    // becomes a substring filter on urls.
                    search_url = " AND urls LIKE '%" + search_url.Replace("'", "").Replace("%", "") + "%'";
                }

                SQLiteCommand q = new()
                {
                    Connection = c,
                    CommandText = "SELECT * FROM blacklist WHERE 1=1 " + search_url,
                };
                SQLiteDataReader r = q.ExecuteReader();
                while (r.Read())
                {
                    // The HashSet drops repeated urls values; the column is read as text, so a
                    // NULL value throws on the cast.
                    blacklist.Add((string)r["urls"]);
                }
                c.Close();
            }
            return blacklist;
        }

        /// <summary>
        /// Таблица inputquestion
        /// </summary>
        /// <param name="search_url"></param>
        /// <param name="top"></param>
        /// <returns></returns>
        public static ObservableCollection<DBIQ> GetDBIQ(string search_url = "", bool top = false)
        {
            ObservableCollection<DBIQ> DBcoll = new();
            using (SQLiteConnection c = new("Data Source=" + CurrentDirector + @"\setting.db; mode=ReadOnly; PRAGMA case_sensitive_like = 1;"))
            {
                c.Open();

                if (search_url != "")
                {
                    search_url = " AND input LIKE '%" + search_url.Replace("'", "").Replace("%", "") + "%'";
                }

                // With top, rows are grouped by input and sorted by count descending; since SELECT
                // * is used with GROUP BY, the other columns of each group come from whichever row
                // SQLite picks.
                if (top)
                {
                    search_url += " GROUP BY input ORDER BY count DESC";
                }

                SQLiteCommand q = new()
                {
                    Connection = c,
                    CommandText = "SELECT *,rowid FROM iq WHERE 1=1 " + search_url,
                };
                SQLiteDataReader r = q.ExecuteReader();
                while (r.Read())
                {

                    DBcoll.Add(new DBIQ
                    {
                        input = (string)r["input"],
                        fields = (string)r["fields"],
                        count = (int)(long)r["count"],
                        id = (int)(long)r["rowid"]
                    });
                    continue;
                }
                c.Close();
                return DBcoll;
            }
        }

        /// <summary>
        /// Чтение фильтров и формирование глобальных фильтров и записи в Global*
        /// </summary>
        public static void UpdateGlobalFilters()
        {
            // All four shared sets are emptied before refilling, so rules that were removed or
            // disabled stop applying.
            GlobalFiltersSkip.Clear();
            GlobalFiltersBlock.Clear();
            GlobalFiltersReplace.Clear();
            GlobalFiltersJS.Clear();
            List<string> urls = new();
            // GlobalFilterHash increases by one on every call, whether or not any rule changed.
            GlobalFilterHash = GlobalFilterHash + 1;
            // Only enabled rules (status 1) of every type are read.
            foreach (DBfilters rule in GetDBFilters("", 0, 1))
            {
                switch (rule.type)
                {
                    case "skip":
                        // A skip or block rule's urls text is normalised by WinEOF and split into
                        // trimmed non-empty lines, which join the shared set; e.g.
                        // 'a.com\nb.com\n' adds a.com and b.com, already lowercased by
                        // GetDBFilters.
                        urls = new List<string>(WinEOF(rule.urls).Split("\r\n", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList<string>());
                        GlobalFiltersSkip.UnionWith(urls);
                        break;
                    case "block":
                        urls = new List<string>(WinEOF(rule.urls).Split("\r\n", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList<string>());
                        GlobalFiltersBlock.UnionWith(urls);
                        break;
                    // replace and js rules are kept whole; rows of any other type are ignored.
                    case "replace":
                        GlobalFiltersReplace.Add(rule);
                        break;
                    case "js":
                        GlobalFiltersJS.Add(rule);
                        break;
                }
            }
        }

        /// <summary>
        /// Таблица фильтров
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <param name="vstatus">-1 не учитывать, 0 - отключённые, 1 - включённые</param>
        /// <returns></returns>
        public static ObservableCollection<DBfilters> GetDBFilters(string type = "", int id = 0, int vstatus = -1)
        {
            ObservableCollection<DBfilters> DBcoll = new();
            using (SQLiteConnection c = new("Data Source=" + CurrentDirector + @"\setting.db; mode=ReadOnly;"))
            {
                c.Open();

                string sqlType = "";

                if (type != "")
                {
                    // Single quotes in the type are doubled so it stays one SQL string literal.
                    sqlType = sqlType + " AND type ='" + type.Replace("'", "''") + "'";
                }

                // id 0 means no rowid filter.
                if (id != 0)
                {
                    sqlType = sqlType + " AND rowid ='" + id.ToString() + "'";
                }

                // Any negative vstatus, such as the default -1, skips the status filter.
                if (vstatus >= 0)
                {
                    sqlType = sqlType + " AND status ='" + vstatus.ToString() + "'";
                }

                SQLiteCommand q = new()
                {
                    Connection = c,
                    CommandText = "SELECT *,rowid FROM filters WHERE 1=1 " + sqlType,
                };
                SQLiteDataReader r = q.ExecuteReader();
                while (r.Read())
                {
                    string StatusString = "Активный";
                    string UrlsString;
                    string urls;
                    int status = (int)(long)r["status"];
                    if (status == 0)
                    {
                        StatusString = "Отключён";
                    }

                    // The type parameter is reused to hold each row's type; Flist must contain
                    // that value, including "" for a NULL type, or the lookup below throws.
                    type = ((r.IsDBNull(r.GetOrdinal("type"))) ? "" : (string)r["type"]);

                    // urls is lowercased here, and an empty value is shown as 'На всех'.
                    urls = ((r.IsDBNull(r.GetOrdinal("urls"))) ? "" : ((string)r["urls"]).ToLower());
                    UrlsString = "На всех";
                    if (urls.Length > 0)
                    {
                        UrlsString = urls;
                    }

                    DBcoll.Add(new DBfilters
                    {
                        id = (int)(long)r["rowid"],
                        name = (r.IsDBNull(r.GetOrdinal("name"))) ? "" : (string)r["name"],
                        find = (r.IsDBNull(r.GetOrdinal("find"))) ? "" : (string)r["find"],
                        replace = (r.IsDBNull(r.GetOrdinal("replace"))) ? "" : (string)r["replace"],
                        urls = urls,
                        count = (int)(long)r["count"],
                        type_string = Flist[type],
                        type = type,
                        status = status,
                        status_string = StatusString,
                        urls_string = UrlsString,
                    });
                    continue;
                }
                c.Close();
                return DBcoll;
            }
        }

        /// <summary>
        /// Функция удаления URL
        /// </summary>
        /// <param name="idlist"></param>
        /// <param name="blacklist"></param>
        public static void DelUrl(List<int>? idlist = null, List<string>? blacklist = null)
        {
            // The two parts run independently; a null or empty list skips its part.
            if (idlist != null && idlist.Count > 0)
            {
                using (SQLiteConnection c = new("Data Source=" + CurrentDirectorDb + @"; pragma synchronous = off;pragma journal_mode = off;"))
                {
                    SQLiteCommand s = new();
                    s.Connection = c;
                    // The ids are integers, so they are joined straight into the IN list.
                    s.CommandText = "DELETE FROM dbtable WHERE id IN (" + String.Join(",", idlist) + ")";
                    c.Open();
                    s.ExecuteNonQuery();
                    c.Close();
                }
            }

            if (blacklist != null && blacklist.Count > 0)
            {
                using (SQLiteConnection c = new("Data Source=" + CurrentDirector + @"\setting.db; pragma synchronous = off;pragma journal_mode = off;"))
                {
                    SQLiteCommand s = new();
                    s.Connection = c;
                    // Each URL becomes its own VALUES row, e.g. [a, b'c] gives VALUES
                    // ('a'),('b''c'); the whole text is lowercased after joining, a null entry
                    // becomes '', and OR IGNORE skips rows that would break a constraint instead
                    // of failing the statement.
                    s.CommandText = "INSERT OR IGNORE INTO blacklist VALUES ('" + String.Join("'),('", blacklist.Select(u => u?.Replace("'", "''"))).ToLower() + "')";
                    c.Open();
                    s.ExecuteNonQuery();
                    c.Close();
                }
            }
        }

        /// <summary>
        /// Deletes blacklist rows whose urls equals one of the given values; an empty set does
        /// nothing.
        /// </summary>
        public static void DelUrlBlack(HashSet<string> blacklist)
        {
            if (blacklist.Count != 0)
            {
                using (SQLiteConnection c = new("Data Source=" + CurrentDirector + @"\setting.db; pragma synchronous = off;pragma journal_mode = off;"))
                {
                    SQLiteCommand s = new();
                    s.Connection = c;
                    // Matching is exact, and DelUrl stores lowercase values, so entries added
                    // through it are found only by their lowercase form.
                    s.CommandText = "DELETE FROM blacklist WHERE urls IN ('" + String.Join("','", blacklist.Select(u => u?.Replace("'", "''"))) + "')";
                    c.Open();
                    s.ExecuteNonQuery();
                    c.Close();
                }
            }
        }

        /// <summary>
        /// Deletes filter rows by the ids GetDBFilters returned; an empty list does nothing.
        /// </summary>
        public static void DelFilter(List<int> ids)
        {
            if (ids.Count != 0)
            {
                using (SQLiteConnection c = new("Data Source=" + CurrentDirector + @"\setting.db; pragma synchronous = off;pragma journal_mode = off;"))
                {
                    SQLiteCommand s = new();
                    s.Connection = c;
                    // _rowid_ is SQLite's alias for rowid, the value GetDBFilters reads into id.
                    s.CommandText = "DELETE FROM filters WHERE _rowid_ IN (" + String.Join(",", ids) + ")";
                    c.Open();
                    s.ExecuteNonQuery();
                    c.Close();
                }
            }
        }

        /// <summary>
        /// Deletes iq rows by the ids GetDBIQ returned; an empty list does nothing.
        /// </summary>
        public static void DelIq(List<int> ids)
        {
            if (ids.Count != 0)
            {
                using (SQLiteConnection c = new("Data Source=" + CurrentDirector + @"\setting.db; pragma synchronous = off;pragma journal_mode = off;"))
                {
                    SQLiteCommand s = new();
                    s.Connection = c;
                    // _rowid_ matches the rowid column GetDBIQ selects into id.
                    s.CommandText = "DELETE FROM iq WHERE _rowid_ IN (" + String.Join(",", ids) + ")";
                    c.Open();
                    s.ExecuteNonQuery();
                    c.Close();
                }
            }
        }

        /// <summary>
        /// Нормализация окончани строк для винды (в поле задач перенос на следующую строку не работает так)
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        public static string WinEOF(string txt)
        {
            if (txt.Length != 0)
            {
                // CRLF, lone CR and lone LF are each turned into a marker first and the marker
                // into CRLF afterwards, so existing CRLF pairs aren't doubled; e.g. 'a\nb\r\nc'
                // becomes 'a\r\nb\r\nc'.
                return txt.Replace("\r\n", "GMSWinEOF").Replace("\r", "GMSWinEOF").Replace("\n", "GMSWinEOF").Replace("GMSWinEOF", "\r\n");
            }
            return txt;
        }
        
        /// <summary>
        /// Поиск точного совпадени слова - работает из переданного списка
        /// </summary>
        /// <param name="list"></param>
        /// <param name="sb"></param>
        /// <returns></returns>
        public static List<string> AsParSearch(List<string> list, string sb)
        {
            List<string> result = new();
            List<string> matches = null;
            bool exact = false;
            // An empty query returns the input list itself, not a copy.
            if (sb.Length == 0)
            {
                return list;
            }
            try
            {
                // If sb parses as an absolute URI, it is reduced to its lowercased host with
                // rgxwww matches removed; otherwise the exception is swallowed and sb is used as
                // typed.
                Uri myUri = new(sb);
                string hostval = myUri.Host.ToLower();
                sb = rgxwww.Replace(hostval, "");
            }
            catch
            { }

            // If rgxeqsearch matches, the query becomes group 1 of the last match and exact
            // comparison is switched on.
            foreach (Match m in rgxeqsearch.Matches(sb).Cast<Match>())
            {
                sb = m.Groups[1].ToString();
                exact = true;
            }

            // Exact mode keeps entries equal to the query and the other mode keeps entries
            // containing it, both ignoring case.
            if (exact)
            {
                // AsParallel without AsOrdered may return matches in a different order from the
                // input list.
                matches = list.AsParallel().Where(p => p.Equals(sb, StringComparison.CurrentCultureIgnoreCase)).ToList<string>();
            }
            else
            {
                matches = list.AsParallel().Where(p => p.Contains(sb, StringComparison.CurrentCultureIgnoreCase)).ToList<string>();
            }
            foreach (string match in matches)
            {
                result.Add(match);
            }
            return result;
        }

        /// <summary>
        /// Простая функция удаления строк в таблице проекта
        /// </summary>
        /// <param name="table"></param>
        public static void ClearTableProject(string table)
        {
            // Writes to the project database; the table name is inserted into the SQL as given.
            using (SQLiteConnection c = new("Data Source=" + CurrentDirectorProject + @"; "))
            {
                c.Open();
                SQLiteCommand command = new()
                {
                    Connection = c,
                    CommandText = "DELETE FROM " + table,
                };
                command.ExecuteNonQuery();
                c.Close();
            }
        }

        /// <summary>
        /// Подсчёт числа строк в таблице проекта
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static int CountTableProject(string table)
        {
            int count = 0;
            using (SQLiteConnection c = new("Data Source=" + CurrentDirectorProject + @"; mode=ReadOnly;"))
            {
                c.Open();
                SQLiteCommand q = new()
                {
                    Connection = c,
                    CommandText = "SELECT COUNT(*) as cnt FROM " + table,
                };
                SQLiteDataReader r = q.ExecuteReader();
                while (r.Read())
                {
                    count = (int)(long)r["cnt"];
                }
                c.Close();
            }
            return count;
        }

        /// <summary>
        /// Функция выбора файла для перемещения из родительского проекта при вызове из монитора
        /// </summary>
        /// <param name="mouse"></param>
        /// <returns></returns>
        public static string GetDropFiles(bool mouse = false)
        {
            string strfilename;

            // At most dropfiles_count attempts are made; each one takes a value from
            // GetOneDesc("dropfiles") and the first path that exists on disk is returned, e.g.
            // with a count of 3 and the first two missing, the third is returned.
            int attempts = 0;
            while (true)
            {

                // After all attempts fail, or at once when dropfiles_count is 0, an empty string
                // is returned; the warning box is shown only when mouse is true.
                if (attempts == dropfiles_count)
                {
                    if (mouse)
                    {
                        MessageBox.Show("Нет физически существующих файлов для перемещения. Проверьте список файлов в проекте.", "Система вставки файлов", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    return "";
                }
                
                    attempts = attempts + 1;
                    strfilename = GetOneDesc("dropfiles");
                    if (File.Exists(strfilename))
                    {
                        break;
                    }
                    continue;
            }

            return strfilename;
        }

        /// <summary>
        /// Base64 кодирование текста
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        public static string Base64Encode(string plainText)
        {
            // The text is UTF-8 encoded first, matching Base64Decode; e.g. 'hi' gives 'aGk='.
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Base64 декодирование текста
        /// </summary>
        /// <param name="base64EncodedData"></param>
        /// <returns></returns>
        public static string Base64Decode(string base64EncodedData)
        {
            // Input that isn't valid Base64 throws FormatException; bytes that aren't valid UTF-8
            // decode to replacement characters.
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
