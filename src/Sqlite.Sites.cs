/*
 * Screens lists of web addresses against a blacklist and against stored sites, and reads and
 * writes site, catalog, filter and settings rows in SQLite files. Each method opens its own
 * connection from CurrentDirector, CurrentDirectorDb or CurrentDirectorProject, does one job and
 * closes it, so the methods share no open connection and can be called in any order. The screening
 * methods load a whole column into a HashSet once and then test each input against it in memory.
 * GlobalSettings["queue"] decides whether duplicates are judged by host or by urlreg.
 * UpdateGlobalSmartDB fills the shared GlobalSmartDB map from stored xmldsc logs.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO.Compression;
using System.Text.Json;


namespace GetManySubmits
{
    static public partial class Sqlite
    {
        //Clear List
        static public List<string> CheckBlackList(List<string> urls)
        {
            // The capacity is the input size, because at most every address survives.
            List<string> ValidList = new(urls.Count);
            string tmpurl;
            string tmpununicode;
            string tmpunascii;
            // The blacklist is held in a set so each test in the loop below is a hash lookup
            // instead of a query; entries are compared exactly as stored, with no case folding.
            HashSet<string> BlacklineDB = new HashSet<string>();

            using (SQLiteConnection connection = new("Data Source=" + CurrentDirector + "\\setting.db; mode=ReadOnly;"))
            {
                connection.Open();
                // The blacklist comes from setting.db, not from the site database that the other
                // screening methods read.
                SQLiteDataReader reader = new SQLiteCommand { Connection = connection, CommandText = "SELECT urls FROM blacklist" }.ExecuteReader();

                while (reader.Read())
                {
                    BlacklineDB.Add((string)reader["urls"]);
                }
                connection.Close();
            }



            foreach (string url in urls)
            {
                try
                {

                    // Uri throws on text it cannot parse, such as a bare example.com with no
                    // scheme, and the catch below then drops that address, so unparsable lines
                    // never reach the result.
                    tmpurl = new Uri(url).Host.ToLower();
                    tmpurl = rgxwww.Replace(tmpurl, ""); //host

                    // The idn forms are tested only when rgxhost matches, so a blacklist entry
                    // stored in either its Unicode or its ASCII spelling catches the host; an
                    // exception from idn also lands in the catch and drops the address.
                    if (rgxhost.IsMatch(tmpurl))
                    {
                        tmpununicode = idn.GetUnicode(tmpurl);
                        tmpunascii = idn.GetAscii(tmpurl);
                        if (BlacklineDB.Contains(tmpununicode) || BlacklineDB.Contains(tmpunascii))
                        {
                            continue;
                        }
                    }

                }
                catch { continue; }


                // The stripped host is always tested here as well; addresses that pass keep their
                // original text and their input order.
                if (!BlacklineDB.Contains(tmpurl)) { ValidList.Add(url); }
            }

            return ValidList;
        }

        /// <summary>
        /// Drops addresses already stored in dbtable and, in host mode, repeats within the list
        /// itself. Each host that is kept is added to HostDB, so a later address with the same host
        /// is dropped. In any other mode the loop keeps every address as given.
        /// </summary>
        static public List<string> CheckHostList(List<string> urls)
        {
            string tmpurl;
            string tmpununicode;
            string tmpunascii;
            List<string> ValidList = new(urls.Count);
            HashSet<string> HostDB = new HashSet<string>();
            HashSet<string> UrlRegDB = new HashSet<string>();


            using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorDb + "; mode=ReadOnly;"))
            {
                connection.Open();
                // The column name comes straight from GlobalSettings["queue"], and the cast below
                // expects blob values in that column, which are decoded as UTF-8.
                SQLiteDataReader reader = new SQLiteCommand { Connection = connection, CommandText = "SELECT " + GlobalSettings["queue"] + " FROM dbtable" }.ExecuteReader();

                while (reader.Read())
                {
                    UrlRegDB.Add(Encoding.UTF8.GetString((byte[])reader[GlobalSettings["queue"]]));
                }
                connection.Close();

            }


            foreach (string url in urls)
            {
                if (GlobalSettings["queue"] == "host")
                {
                    try
                    {

                        tmpurl = new Uri(url).Host.ToLower();
                        tmpurl = rgxwww.Replace(tmpurl, ""); //host

                        if (rgxhost.IsMatch(tmpurl))
                        {
                            tmpununicode = idn.GetUnicode(tmpurl);
                            tmpunascii = idn.GetAscii(tmpurl);
                            if (UrlRegDB.Contains(tmpununicode) || UrlRegDB.Contains(tmpunascii) || HostDB.Contains(tmpununicode) || HostDB.Contains(tmpunascii))
                            {
                                continue;
                            }
                        }

                    }
                    catch { continue; }

                    if (HostDB.Contains(tmpurl) || UrlRegDB.Contains(tmpurl)) { continue; }
                    HostDB.Add(tmpurl);
                }

                ValidList.Add(url);

            }

            return ValidList;
        }

        /// <summary>
        /// Returns 0 when no other row holds this address, 1 when a row with an id other than idnow
        /// already holds it, and 2 when the address cannot be parsed. An empty url or an idnow of 0
        /// or less returns 0 without touching the database.
        /// </summary>
        static public int CheckUrl(string url, int idnow)
        {
            int idold = 0;

            if (url.Length > 0 && idnow > 0)
            {
                // Both copies start as the given address; in urlreg mode the host inside them is
                // swapped for its Unicode form in one copy and its ASCII form in the other.
                string tmpurl = url;
                string tmpunurl = url;
                string tmpun;
                string tmpasc;
                try
                {
                    string tmphost = new Uri(url).Host.ToLower();
                    tmphost = rgxwww.Replace(tmphost, ""); //Удалить www из начала хоста

                    tmpun = tmphost;
                    tmpasc = tmphost;
                    if (rgxhost.IsMatch(tmphost))//если есть киррилица делаем подмену и для ununicode
                    {
                        tmpun = idn.GetUnicode(tmphost);
                        tmpasc = idn.GetAscii(tmphost);
                        if (GlobalSettings["queue"] == "urlreg")
                        {
                            // Replace swaps every occurrence of the stripped host text, so the
                            // full address can match urlreg whichever spelling it was stored in.
                            tmpurl = tmpurl.Replace(tmphost, tmpun);
                            tmpunurl = tmpunurl.Replace(tmphost, tmpasc);
                        }
                    }
                }
                catch { return 2; }

                using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorDb + "; "))
                {
                    connection.Open();

                    string sql;
                    if (GlobalSettings["queue"] == "host")
                    {
                        // id!=@idnow stops the row being edited from matching itself. Both
                        // statements receive all five parameters below, and each one uses only the
                        // names that appear in its text.
                        sql = "SELECT id FROM dbtable WHERE (host=@uhost OR host=@ahost) AND id!=@idnow LIMIT 1";
                    }
                    else
                    {
                        sql = "SELECT id FROM dbtable WHERE (urlreg=@uurl OR urlreg=@aurl) AND id!=@idnow LIMIT 1";
                    }
                    SQLiteCommand cmd = new(sql, connection);
                    cmd.Parameters.AddWithValue("@uhost", tmpun);
                    cmd.Parameters.AddWithValue("@ahost", tmpasc);
                    cmd.Parameters.AddWithValue("@uurl", tmpurl);
                    cmd.Parameters.AddWithValue("@aurl", tmpunurl);
                    cmd.Parameters.AddWithValue("@idnow", idnow);
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // SQLite returns integers as long, hence the cast in two steps; LIMIT 1
                        // means at most one row is read.
                        idold = (int)(long)reader["id"];
                    }
                    connection.Close();
                }
                if (idold != 0) { return 1; }
            }

            return 0;
        }

        /// <summary>
        /// Removes addresses whose exact text is already in dbtable.urlreg. The comparison is
        /// ordinal and case-sensitive, with no host or idn normalizing.
        /// </summary>
        static public List<string> CheckUrlList(List<string> urls)
        {
            HashSet<string> UrlRegDB = new();
            List<string> ValidList = new(urls);


            using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorDb + "; mode=ReadOnly;"))
            {
                connection.Open();
                SQLiteDataReader reader = new SQLiteCommand { Connection = connection, CommandText = "SELECT urlreg FROM dbtable" }.ExecuteReader();

                while (reader.Read())
                {
                    UrlRegDB.Add(Encoding.UTF8.GetString((byte[])reader["urlreg"]));
                }
                connection.Close();

            }


            foreach (string url in urls)
            {
                if (UrlRegDB.Contains(url))
                {
                    // Remove deletes only the first equal entry, but it runs once for every input
                    // item, so all copies of a stored address go. For example, [u, u] with u
                    // stored leads to two Remove calls and an empty result.
                    ValidList.Remove(url);
                }
            }

            return ValidList;
        }

        //Создает файл txt и csv с свойой кодировкой
        static public void WriteFile(List<string> text,string newfilename = "Список сайтов", bool csv = false)
        {
            // Shows a save dialog and writes one line per item; if the dialog is cancelled,
            // nothing is written. The csv flag changes only the suggested extension, the filter
            // and the encoding.
            SaveFileDialog savedialog = new();
            savedialog.FileName = newfilename; // Default file name
            savedialog.DefaultExt = ".txt"; // Default file extension
            savedialog.Filter = "Текстовый файл UTF-8 (.txt)|*.txt";

            if (csv)
            {
                // Default file extension
                savedialog.DefaultExt = ".csv";
                savedialog.Filter = "Текстовый файл UTF-8 (.csv)|*.csv";
            }

            // Show save file dialog box
            bool? result = savedialog.ShowDialog();

            // Set file name if ok
            if (result == true)
            {
                // Save document
                string filename = savedialog.FileName;

                if (csv)
                {
                    // UnicodeEncoding(false, true) writes UTF-16 little-endian with a byte order
                    // mark; the other branch uses the default of WriteAllLines, UTF-8 without a
                    // BOM.
                    File.WriteAllLines(filename, text, new UnicodeEncoding(false, true));
                }
                else
                {
                    File.WriteAllLines(filename, text);
                }
            }

        }

        //Сторака БД

        static public string CheckHaveHttp(string url) { if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("about:", StringComparison.OrdinalIgnoreCase)) { return "http://" + url; } return url; }

        /// <summary>
        /// Returns a collection holding the row with the given id, or an empty collection when no
        /// such row exists. UpdateOneUrl writes back item 0 of a collection of this shape.
        /// </summary>
        static public ObservableCollection<DBData> GetOneUrl(int id)
        {
            ObservableCollection<DBData> list = new();

            using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorDb + "; mode=ReadOnly;"))
            {
                connection.Open();
                SQLiteDataReader reader = new SQLiteCommand { Connection = connection, CommandText = "SELECT * FROM dbtable WHERE id ='" + id.ToString() + "'" }.ExecuteReader();
                string xmldsc = "";
                while (reader.Read())
                {
                    // A null xmldsc becomes empty, and text that starts with <?xml is also
                    // blanked, so only the line-based log form that UpdateGlobalSmartDB reads
                    // reaches the DBData.
                    xmldsc = reader.IsDBNull(reader.GetOrdinal("xmldsc")) == true ? "" : Encoding.UTF8.GetString((byte[])reader["xmldsc"]);
                    if (xmldsc.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase))
                    {
                        xmldsc = "";
                    }
                    // Several properties come from columns with other names: login from backinfo,
                    // password from comments, tags from cash_data, email from urlsubmit,
                    // form_pause from pimp and freemouse from webalta_wr. UpdateOneUrl writes them
                    // back through the same mapping. Blob columns are decoded as UTF-8, while
                    // dateadd, smartdataresult and url_sug are read as text.
                    list.Add(new DBData
                    {
                        id = (int)(long)reader["id"],
                        urlreg = Encoding.UTF8.GetString((byte[])reader["urlreg"]),
                        title = reader.IsDBNull(reader.GetOrdinal("title")) == true ? "" : Encoding.UTF8.GetString((byte[])reader["title"]),
                        intneedsmart = (int)(long)reader["needsmart"],
                        intidcatalog = (int)(long)reader["idcatalog"],
                        form_pause = (int)(long)reader["pimp"],
                        freemouse = (int)(long)reader["webalta_wr"],
                        dateadd = (string)reader["dateadd"],
                        host = Encoding.UTF8.GetString((byte[])reader["host"]),
                        needcapcha = (int)(long)reader["needcapcha"],
                        xmldsc = xmldsc,
                        smartdataresult = reader.IsDBNull(reader.GetOrdinal("smartdataresult")) == true ? "" : (string)reader["smartdataresult"],
                        login = reader.IsDBNull(reader.GetOrdinal("backinfo")) == true ? "" : Encoding.UTF8.GetString((byte[])reader["backinfo"]),
                        password = reader.IsDBNull(reader.GetOrdinal("comments")) == true ? "" : Encoding.UTF8.GetString((byte[])reader["comments"]),
                        tags = reader.IsDBNull(reader.GetOrdinal("cash_data")) == true ? "" : Encoding.UTF8.GetString((byte[])reader["cash_data"]),
                        email = reader.IsDBNull(reader.GetOrdinal("urlsubmit")) == true ? "" : Encoding.UTF8.GetString((byte[])reader["urlsubmit"]),
                        urlsug = reader.IsDBNull(reader.GetOrdinal("url_sug")) == true ? "" : (string)reader["url_sug"]
                    });
                }
                connection.Close();
            }

            return list;
        }

        /// <summary>
        /// Merges stored xmldsc logs into GlobalSmartDB, reading the newest rows first. For each
        /// path-and-query key it keeps the set of values that followed that address in the logs.
        /// Each log is split on \r\n. A line counts only if it starts with http, ends with } and
        /// holds a &gt;. Each counted line is split on &gt;; the first part gives the key and the
        /// second part is added to that key's set.
        /// </summary>
        static public void UpdateGlobalSmartDB()
        {
            using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorDb + "; mode=ReadOnly;"))
            {
                connection.Open();
                SQLiteDataReader reader = new SQLiteCommand { Connection = connection, CommandText = "SELECT xmldsc FROM dbtable WHERE xmldsc!='' AND xmldsc NOT LIKE '<?xml%' ORDER BY id DESC" }.ExecuteReader();
                string xmldsc;
                string path;
                string[] lines;
                string[] pair;
                HashSet<string> last = new HashSet<string>();
                while (reader.Read())
                {
                    xmldsc = reader.IsDBNull(reader.GetOrdinal("xmldsc")) == true ? "" : Encoding.UTF8.GetString((byte[])reader["xmldsc"]);
                    if (xmldsc != "")
                    {
                        string[] separatingStrings = { "\r\n" };
                        lines = xmldsc.Split(separatingStrings, System.StringSplitOptions.None);
                        // A log of 50 or more lines is skipped whole.
                        if (lines.Length != 0 && lines.Length < 50)
                        {
                            // Reversing makes the last line of each log the first one processed.
                            Array.Reverse(lines);
                            foreach (string item in lines)
                            {
                                if (item != "" && item.StartsWith("http", StringComparison.OrdinalIgnoreCase) && item.EndsWith("}", StringComparison.OrdinalIgnoreCase))
                                {
                                    path = "";
                                    last.Clear();
                                    // The separator array is reused here for >. It is declared
                                    // again with \r\n for every row, so the row split above always
                                    // uses \r\n.
                                    separatingStrings[0] = ">";
                                    pair = item.Split(separatingStrings, System.StringSplitOptions.None);
                                    if (pair.Length > 1 && pair[0].Length > 0)
                                    {
                                        try
                                        {
                                            path = new Uri(pair[0]).PathAndQuery;
                                        }
                                        catch 
                                        {
                                            path = "";
                                        }
                                        if (path.Length > 0 && path != "/")
                                        {
                                            
                                            // pair[1] is the text between the first and second >.
                                            last.Add(pair[1]);//добавили host который нужно добавить
                                            if (!GlobalSmartDB.TryGetValue(path, out HashSet<string> hashSet))
                                            {
                                                // ToHashSet stores a copy, because last is cleared
                                                // and reused for the next line.
                                                GlobalSmartDB.Add(path, last.ToHashSet()); //если не было скачали что есть на сайте добавили

                                            }
                                            else if (hashSet.Count < 20)
                                            {
                                                // The merge runs only while the existing set has
                                                // fewer than 20 values, and last adds at most one,
                                                // so a set built here never grows past 20.
                                                last.UnionWith(hashSet); //если был то обьеденили
                                                GlobalSmartDB[path] = last.ToHashSet();

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Finds the filter by _rowid_ in setting.db but fills id from the id column; returns an
        /// empty collection when no row has that rowid.
        /// </summary>
        static public ObservableCollection<DBfilters> GetOneFilter(int id)
        {
            ObservableCollection<DBfilters> list = new();

            using (SQLiteConnection connection = new("Data Source=" + CurrentDirector + "\\setting.db; mode=ReadOnly;"))
            {
                connection.Open();
                SQLiteDataReader reader = new SQLiteCommand { Connection = connection, CommandText = "SELECT * FROM filters WHERE _rowid_ =" + id.ToString() }.ExecuteReader();

                while (reader.Read())
                {
                    list.Add(new DBfilters
                    {
                        id = (int)(long)reader["id"],
                        name = reader.IsDBNull(reader.GetOrdinal("name")) == true ? "" : (string)reader["name"],
                        find = reader.IsDBNull(reader.GetOrdinal("find")) == true ? "" : (string)reader["find"],
                        replace = reader.IsDBNull(reader.GetOrdinal("replace")) == true ? "" : (string)reader["replace"],
                        urls = reader.IsDBNull(reader.GetOrdinal("urls")) == true ? "" : (string)reader["urls"],
                        count = (int)(long)reader["count"],
                    });
                }
                connection.Close();
            }

            return list;
        }

        static public void UpdateStatusFilter(List<int> idlist, int status)
        {
            // An empty list returns at once, so the IN clause below is never empty. The ids and
            // status are ints, so the joined text holds only digits and commas.
            if (idlist.Count > 0)
            {

                using (SQLiteConnection connection = new("Data Source=" + CurrentDirector + "\\setting.db;"))
                {
                    SQLiteCommand cmd = new()
                    {
                        Connection = connection,
                    };

                    cmd.CommandText = "UPDATE filters SET status='" + status + "' WHERE rowid IN (" + string.Join(",", idlist) + ")";
                    connection.Open();
                    cmd.ExecuteNonQuery();
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Writes back only list[0], so an empty collection throws. The host is lowercased,
        /// matching the lowercased parsed hosts it is compared with elsewhere. dateadd, xmldsc,
        /// needcapcha and url_sug are not written.
        /// </summary>
        static public void UpdateOneUrl(ObservableCollection<DBData> list)
        {
            using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorDb + "; "))
            {
                SQLiteCommand cmd = new("UPDATE dbtable SET pimp=@pimp,urlreg=@urlreg,title=@title,needsmart=@needsmart,idcatalog=@intidcatalog,host=@host,smartdataresult=@smartdataresult,backinfo=@login,comments=@password,cash_data=@cash_data,urlsubmit=@email,webalta_wr=@freemouse WHERE id=@id", connection);
                cmd.Parameters.AddWithValue("@urlreg", list[0].urlreg);
                cmd.Parameters.AddWithValue("@title", list[0].title);
                cmd.Parameters.AddWithValue("@needsmart", list[0].intneedsmart);
                cmd.Parameters.AddWithValue("@intidcatalog", list[0].intidcatalog);
                cmd.Parameters.AddWithValue("@host", list[0].host.ToLower());
                cmd.Parameters.AddWithValue("@smartdataresult", list[0].smartdataresult);
                cmd.Parameters.AddWithValue("@id", list[0].id); //Компоновка новой командной строки
                cmd.Parameters.AddWithValue("@login", list[0].login);
                cmd.Parameters.AddWithValue("@password", list[0].password);
                cmd.Parameters.AddWithValue("@pimp", list[0].form_pause);
                cmd.Parameters.AddWithValue("@cash_data", list[0].tags);
                cmd.Parameters.AddWithValue("@email", list[0].email);
                cmd.Parameters.AddWithValue("@freemouse", list[0].freemouse);

                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }
        }

        /// <summary>
        /// Replaces the whole cash_data value, which GetOneUrl exposes as tags, rather than
        /// appending to it; an unknown id changes no row.
        /// </summary>
        static public void AddOneTag(int id, string tag)
        {
            using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorDb + "; "))
            {
                SQLiteCommand cmd = new("UPDATE dbtable SET cash_data=@cash_data WHERE id=@id", connection);
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Parameters.AddWithValue("@cash_data", tag);

                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }
        }

        static public void UpdateFilters(ObservableCollection<DBfilters> list)
        {

            using (SQLiteConnection connection = new("Data Source=" + CurrentDirector + "\\setting.db; "))
            {
                string cmdline;
                // An id above 0 updates that rowid; an id of 0 or less inserts a new row, and the
                // bound @id is then not used by the statement.
                if (list[0].id > 0)
                {
                    cmdline = "UPDATE filters SET name=@name,find=@find,replace=@replace,urls=@urls,count=@count,status=@status,type=@type WHERE _rowid_=@id";
                }
                else
                {
                    cmdline = "INSERT INTO filters ('name','find','replace','urls','count','status','type') VALUES(@name,@find,@replace,@urls,@count,@status, @type)";
                }

                SQLiteCommand cmd = new(cmdline, connection);
                cmd.Parameters.AddWithValue("@id", list[0].id);
                cmd.Parameters.AddWithValue("@name", list[0].name);
                cmd.Parameters.AddWithValue("@find", list[0].find);
                cmd.Parameters.AddWithValue("@replace", list[0].replace);
                cmd.Parameters.AddWithValue("@urls", list[0].urls);
                cmd.Parameters.AddWithValue("@count", list[0].count);
                cmd.Parameters.AddWithValue("@status", list[0].status);
                cmd.Parameters.AddWithValue("@type", list[0].type); //Компоновка новой командной строки

                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }
        }

        static public void SetSetting(string Name, string Value)
        {
            using (SQLiteConnection connection = new("Data Source=" + CurrentDirector + "\\setting.db; "))
            {
                SQLiteCommand cmd = new("UPDATE Mains SET pvalue=@Value WHERE pname=@Name", connection);
                // The file gets the trimmed value while GlobalSettings gets Value as passed. The
                // cache is set only after ExecuteNonQuery returns, so a failed write leaves it
                // unchanged. A name with no Mains row changes nothing in the file but is still
                // cached.
                cmd.Parameters.AddWithValue("@Value", Value.Trim());
                cmd.Parameters.AddWithValue("@Name", Name);

                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
                GlobalSettings[Name] = Value;
            }
        }

        static public void SetDataProject(Dictionary<string, Qproject> ProjectData)
        {
            if (ProjectData.Count != 0)
            {
                // One connection serves every update in the loop. Each key updates the data row of
                // the same name, and keys with no row are passed over without error. No
                // transaction wraps the loop, so each UPDATE commits on its own.
                using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorProject + "; "))
                {
                    connection.Open();
                    foreach (KeyValuePair<string, Qproject> kvp in ProjectData)
                    {
                        SQLiteCommand cmd = new("UPDATE data SET value=@Value,view=@View WHERE name=@Name", connection);
                        cmd.Parameters.AddWithValue("@Value", ProjectData[kvp.Key].value);
                        cmd.Parameters.AddWithValue("@Name", kvp.Key);
                        cmd.Parameters.AddWithValue("@View", ProjectData[kvp.Key].view);

                        cmd.ExecuteNonQuery();
                    }
                    connection.Close();
                }
            }
        }

        static public void SetSettingsProject(Dictionary<string, string> newdata)
        {
            if (newdata.Count != 0)
            {
                // Works like SetDataProject, but against the settings table, and writes only the
                // value.
                using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorProject + "; "))
                {
                    connection.Open();
                    foreach (KeyValuePair<string, string> kvp in newdata)
                    {
                        SQLiteCommand cmd = new("UPDATE settings SET value=@Value WHERE name=@Name", connection);
                        cmd.Parameters.AddWithValue("@Name", kvp.Key);
                        cmd.Parameters.AddWithValue("@Value", kvp.Value);

                        cmd.ExecuteNonQuery();
                    }
                    connection.Close();
                }
            }
        }

        static public void UpdateIdSmart(List<int> idlist, int NewId)
        {

            using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorDb + "; "))
            {
                SQLiteCommand cmd = new()
                {
                    Connection = connection
                };
                // Ids are quoted and joined: [3,7] gives IN ('3','7'), and SQLite converts the
                // quoted digits when it compares them with an integer id. An empty list gives IN
                // (''), which matches no row.
                cmd.CommandText = "UPDATE dbtable SET needsmart='" + NewId + "' WHERE id IN ('" + string.Join("','", idlist) + "')";

                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }

        }

        static public void UpdateIdCatalog(List<int> idlist, int NewId)
        {
            // -1 is stored as 0, the same catalog value DeleteCatalog gives to rows whose catalog
            // is removed.
            if (NewId == -1) { NewId = 0; }
            using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorDb + "; "))
            {
                SQLiteCommand cmd = new();
                cmd.Connection = connection;
                cmd.CommandText = "UPDATE dbtable SET idcatalog='" + NewId + "' WHERE id IN ('" + string.Join("','", idlist) + "')";

                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }

        }

        static public void UpdateIdIQ(List<int> idlist, string fields)
        {
            using (SQLiteConnection connection = new("Data Source=" + CurrentDirector + "\\setting.db; pragma synchronous = off;pragma journal_mode = off;"))
            {
                SQLiteCommand cmd = new();
                cmd.Connection = connection;
                cmd.CommandText = "UPDATE iq SET fields=@fields WHERE _rowid_ IN ('" + string.Join("','", idlist) + "')";
                cmd.Parameters.AddWithValue("@fields", fields);

                connection.Open();
                // A failed update shows an error and is then swallowed: the duplicate-field
                // message when the (input, fields) pair is already taken, else the error's own
                // text. Callers reload the list, which then shows the rows unchanged.
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex is SQLiteException { ResultCode: SQLiteErrorCode.Constraint } ? "Данные с таким полем уже есть в базе" : "Не удалось изменить поле:\n" + ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                connection.Close();
            }

        }

        static public void UpdateNameCatalog(int id, string NewName)
        {
            using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorDb + "; "))
            {

                connection.Open();
                SQLiteCommand cmd = new("UPDATE catalog SET name=@NewName WHERE id=@id", connection);
                cmd.Parameters.AddWithValue("@id", id); //Компоновка новой командной строки
                cmd.Parameters.AddWithValue("@NewName", NewName);

                cmd.ExecuteNonQuery();
                connection.Close();
            }
        }

        static public void DeleteCatalog(int id)
        {
            using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorDb + "; "))
            {
                // The catalog row is deleted first, then every dbtable row that pointed to it is
                // moved to catalog 0 on the same connection. No transaction joins the two steps,
                // so a failure between them leaves rows with the old id.
                connection.Open();
                SQLiteCommand cmd = new()
                {
                    Connection = connection,
                    CommandText = "DELETE FROM catalog WHERE id =" + id.ToString()
                };
                cmd.ExecuteNonQuery();
                cmd = new SQLiteCommand()
                {
                    Connection = connection,
                    CommandText = "UPDATE dbtable SET idcatalog=0 WHERE idcatalog=" + id.ToString()
                };
                cmd.ExecuteNonQuery();
                connection.Close();
            }
        }

        static public void InsertCatalog(string NewName)
        {
            using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorDb + "; "))
            {
                SQLiteCommand cmd = new("INSERT INTO catalog ('name') VALUES(@NewName)", connection);
                cmd.Parameters.AddWithValue("@NewName", NewName); //Компоновка новой командной строки

                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }
        }

        /// <summary>
        /// Builds one INSERT with a row for each item; an empty list would yield VALUES (), which
        /// SQLite rejects. dateadd is taken from the clock for each item, so the rows may differ
        /// slightly in time.
        /// </summary>
        static public void InsertUrl(ObservableCollection<DBData> list)
        {
            List<string> value = new();
            string tmphost;
            foreach (DBData item in list)
            {
                tmphost = rgxwww.Replace(item.host, "").ToLower().Replace("'", "''");
                value.Add("'" + item.urlreg.Replace("'", "''") + "','" + tmphost + "','" + item.intidcatalog + "','" + System.DateTime.Now.ToString("yyyy\\/MM\\/dd HH:mm:ss") + "','" + item.intneedsmart + "'");
            }

            using (SQLiteConnection connection = new("Data Source=" + CurrentDirectorDb + "; pragma synchronous = off;pragma journal_mode = off;"))
            {
                SQLiteCommand cmd = new("INSERT INTO dbtable ('urlreg','host','idcatalog','dateadd','needsmart') VALUES (" + string.Join("),(", value) + ")", connection);

                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();

            }
        }
    }
}
