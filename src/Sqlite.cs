/*
 * Shared static helpers for the main window: they load settings from the SQLite settings file into
 * GlobalSettings and fill in missing values from the default files. Other helpers read that state
 * to build WebView2 options, work on the sites database and project file, and build the window
 * title. CheckFileSettings has to run first, because it creates setting.db from setting-def.db
 * when that file is missing. GetSetting must then run before CheckCountSettings, which compares
 * defaults against the loaded GlobalSettings and writes into the CurrentDirectorDb and
 * CurrentDirectorProject paths that GetSetting sets. Check_license sets DemoVersion, which later
 * changes what DemoChink and UpdateTitle return.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Diagnostics;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using System.Net.Http;
using System.Linq;
using System.Net.Http.Headers;
using System.Web;
using System.IO;

namespace GetManySubmits
{
    public static partial class Sqlite
    {
        /// <summary>
        /// Returns true when a mouse event came from inside a ListViewItem. It walks up the visual
        /// tree from the original source and stops at the first Control, so clicks on plain content
        /// such as text inside an item reach the item. A click on a nested Control inside the item,
        /// such as a button, stops the walk at that control and returns false.
        /// </summary>
        public static bool IsListViewItem(MouseEventArgs e)
        {
            var dep = (DependencyObject)e.OriginalSource;
            while (dep is not Control)
                dep = VisualTreeHelper.GetParent(dep);
            // Compares by type name prefix, ignoring case, so subclasses whose names begin with
            // ListViewItem also match.
            if (dep.GetType().Name.StartsWith("ListViewItem", StringComparison.CurrentCultureIgnoreCase))
                return true;
            return false;
        }

        /// <summary>
        /// Returns true if Encoding.GetEncoding accepts the name. Any exception, such as an unknown
        /// name, turns into false. On .NET 8, code-page names resolve only if an encoding provider
        /// has been registered.
        /// </summary>
        public static bool CanBeEncoded(string codepage)
        {
            try
            {
                _ = Encoding.GetEncoding(codepage);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sorts the characters by their numeric value, so "cab" becomes "abc" and uppercase comes
        /// before lowercase ("bA" becomes "Ab").
        /// </summary>
        public static string SortString(string input)
        {
            char[] characters = input.ToArray();
            Array.Sort(characters);
            return new string(characters);
        }

        /// <summary>
        /// Edit distance that keeps only two rows of the dynamic-programming table, sized by
        /// target. For example, "kitten" against "sitting" gives 3.
        /// </summary>
        public static int LevenshteinDistance(string source, string target)
        {
            int[] first = new int[target.Length + 1];
            int[] second = new int[target.Length + 1];
            // The first row is the cost of building each target prefix from an empty source: 0, 1,
            // 2 and so on.
            for (int i = 0; i < first.Length; i++)
                first[i] = i;
            for (int x = 0; x < source.Length; x++)
            {
                // Column zero of the new row is the cost of deleting the first x+1 source
                // characters.
                second[0] = x + 1;
                for (int y = 0; y < target.Length; y++)
                {
                    int cost = source[x] == target[y] ? 0 : 1;
                    // Takes the cheapest of an insertion (left cell + 1), a deletion (cell above +
                    // 1) and a substitution or match (diagonal + cost).
                    second[y + 1] = Math.Min(Math.Min(second[y] + 1, first[y + 1] + 1), first[y] + cost);
                }
                // Copies the finished row into first so the next source character builds on it.
                for (int z = 0; z < first.Length; z++)
                    first[z] = second[z];
            }
            return first[target.Length];
        }

        /// <summary>
        /// Turns the edit distance into a score where 1 means identical. For example, "abc" against
        /// "abd" has distance 1 over a length of 3, which gives about 0.667.
        /// </summary>
        public static double CalculateSimilarity(string source, string target)
        {
            int levenshteinDistance = LevenshteinDistance(source, target);
            return levenshteinDistance == 0 ? 1.0 : 1.0 - ((double)levenshteinDistance / Math.Max(source.Length, target.Length));
        }
        internal static bool CheckNumber(string text)
        {
            return rgxonlynumber.IsMatch(text);
        }

        /// <summary>
        /// Returns the SHA-256 of the UTF-8 bytes as 64 lowercase hex characters. The licence check
        /// compares these strings with text from a file.
        /// </summary>
        public static string Sha256_hash(string value)
        {
            StringBuilder Sb = new();

            foreach (byte b in SHA256.HashData(Encoding.UTF8.GetBytes(value)))
            {
                _ = Sb.Append(b.ToString("x2"));
            }

            return Sb.ToString();
        }

        /// <summary>
        /// Builds a password whose first three characters are fixed in kind: an uppercase letter, a
        /// symbol from !@#$, and a digit. The rest are drawn from the full set. Every draw uses the
        /// cryptographic RandomNumberGenerator. length must be at least 3, or the fixed slots fall
        /// outside the array.
        /// </summary>
        public static string CreateRandomPassword(int length = 15)
        {
            string validChars =
                "ABCDEFGHJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!@#$";
            string spChars = "!@#$";
            string drChars = "ABCDEFGHJKLMNOPQRSTUVWXYZ";

            char[] result = new char[length];
            result[0] = drChars[RandomNumberGenerator.GetInt32(0, drChars.Length)];
            result[1] = spChars[RandomNumberGenerator.GetInt32(0, spChars.Length)];
            // GetInt32 has an exclusive upper bound, so this slot holds a digit from 0 through 8.
            result[2] = char.Parse(RandomNumberGenerator.GetInt32(0, 9).ToString());

            for (int i = 3; i < length; i++)
            {
                result[i] = validChars[RandomNumberGenerator.GetInt32(0, validChars.Length)];
            }

            return new string(result);
        }

        /// <summary>
        /// Builds WebView2 environment options from GlobalSettings. The arguments are joined with
        /// spaces into one AdditionalBrowserArguments string.
        /// </summary>
        public static CoreWebView2EnvironmentOptions OptionsWeb()
        {

            var options = new CoreWebView2EnvironmentOptions();
            List<string> browserArguments = new()
            {
                "--disable-features=msSmartScreenProtection"
            };

            if (GlobalSettings["notifications"] == "1")
            {
                browserArguments.Add("--disable-notifications");
            }

            if (GlobalSettings["referrers"] == "1")
            {
                browserArguments.Add("--no-referrers");
            }

            // A direct connection is used when no proxy is stored or when proxy_enable is "0".
            if (string.IsNullOrEmpty(GlobalSettings["proxy"]) || GlobalSettings["proxy_enable"] == "0")
            {
                browserArguments.Add("--no-proxy-server");
            }
            else
            {
                // Only the part before the first "@" is passed as the proxy server address.
                string[] plist = GlobalSettings["proxy"].Split("@");

                // This single list entry carries both the bypass list and the proxy server switch;
                // the join below separates them with a space.
                browserArguments.Add("--proxy-bypass-list=\"0.0.0.0;<-loopback>\"" + " --proxy-server=" + plist[0]);

            }

            options.AdditionalBrowserArguments = string.Join(" ", browserArguments);

            return options;
        }

        /// <summary>
        /// Tells whether a basic-auth challenge comes from the proxy itself: WebView2 gives the
        /// proxy's address as the challenge's Uri, so its host and port must be those of the part
        /// of the proxy setting before "@". A website's own challenge gets no proxy login.
        /// </summary>
        public static bool IsProxyChallenge(string uri)
        {
            string proxyhost = GlobalSettings["proxy"].Split("@")[0];
            return Uri.TryCreate(uri, UriKind.Absolute, out Uri authuri) && Uri.TryCreate(proxyhost.Contains("://") ? proxyhost : "http://" + proxyhost, UriKind.Absolute, out Uri proxyuri)
                && authuri.Host == proxyuri.Host && authuri.Port == proxyuri.Port;
        }

        /// <summary>
        /// Answers every WebView2 permission request with the state chosen by the permissionstate
        /// setting. Any value other than "1" or "2" leaves the browser default.
        /// </summary>
        public static void CoreWebView2_PermissionRequested(object sender, CoreWebView2PermissionRequestedEventArgs e)
        {
            e.State = GlobalSettings["permissionstate"] switch
            {
                "0" => CoreWebView2PermissionState.Default,
                "1" => CoreWebView2PermissionState.Allow,
                "2" => CoreWebView2PermissionState.Deny,
                _ => CoreWebView2PermissionState.Default,
            };
        }

        /// <summary>
        /// Returns the browser profile folder from the user setting. An empty setting is returned
        /// as the empty string. A folder that no longer exists produces a warning, clears the
        /// setting in memory only, and returns null so the default location is used.
        /// </summary>
        public static string PathWeb()
        {
            string dirPath = GlobalSettings["user"];

            if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath))
            {
                _ = MessageBox.Show("Директория профиля браузера не доступна:\n " + GlobalSettings["user"] + " \nПо-умолчанию будет выбрана системная директория.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);

                GlobalSettings["user"] = "";
                dirPath = null;
            }

            return dirPath;
        }

        /// <summary>
        /// Builds a pronounceable name from alternating consonant and vowel entries, starting with
        /// a capitalised consonant and a vowel. The loop adds one more pair for every two units of
        /// len. For len 6, pairs are added at i = 2 and i = 4, giving three pairs in all. Entries
        /// such as "sh" and "ae" make the result longer than len characters. For len 2 or less,
        /// only the first pair is returned.
        /// </summary>
        public static string GenerateName(int len)
        {
            Random r = new();

            string[] consonants =
            {
            "b", "c", "d", "f", "g", "h", "j", "k", "l", "m", "l", "n", "p", "q", "r", "s", "sh", "zh", "t", "v", "w", "x"
            };

            string[] vowels =
            {
            "a", "e", "i", "o", "u", "ae", "y"
            };
            string Name = "";

            Name += consonants[r.Next(consonants.Length)].ToUpper();

            Name += vowels[r.Next(vowels.Length)];

            for (int i = 2; i < len; i++)
            {
                Name += consonants[r.Next(consonants.Length)];
                // This second increment, together with the loop's own, advances i by two for each
                // consonant and vowel added.
                i++;
                Name += vowels[r.Next(vowels.Length)];
            }
            return Name;
        }

        /// <summary>
        /// Formats the status bar text. An empty or "0" total is shown as 0, and the selected count
        /// is added only when it is non-empty and not "0". For example, ("25", "3") gives the total
        /// 25 followed by the selected count 3.
        /// </summary>
        public static string UpdateStatusBar(string dbc = "", string sc = "")
        {
            string ds_count = "0";

            if (dbc.Length > 0 && dbc != "0")
            {
                ds_count = dbc;
            }

            string statusstr = "Всего: " + ds_count;

            if (sc.Length > 0 && sc != "0")
            {
                statusstr += " | Выделенных элементов: " + sc;
            }

            return statusstr;
        }

        /// <summary>
        /// Reads the volume serial number of drive C: through WMI as a hardware key. If this fails,
        /// the method shows a warning, sets SystemRestart, closes the main window and returns an
        /// empty string.
        /// </summary>
        public static string VolumeSerialNumber()
        {
            try
            {
                ManagementObject disk = new("Win32_LogicalDisk.DeviceID='C:'");

                return disk.GetPropertyValue("VolumeSerialNumber").ToString();
            }
            catch (Exception e)
            {
                _ = MessageBox.Show("Не возможно сформировать ключ компьютера. Ошибка:\n\r" + e.Message, "Ошибка лицензии", MessageBoxButton.OK, MessageBoxImage.Warning);
                SystemRestart = true;
                Application.Current.MainWindow.Close();
                return "";
            }
        }

        /// <summary>
        /// Returns the SHA-256 hex of the first physical disk that reports a SerialNumber. If no
        /// disk reports one, the volume serial of C: is used instead.
        /// </summary>
        public static string HddID()
        {

            try
            {
                ManagementObjectSearcher searcher = new("SELECT * FROM Win32_DiskDrive");

                string hddid = "";
                foreach (ManagementObject wmi_HD in searcher.Get().Cast<ManagementObject>())
                {
                    if (wmi_HD["SerialNumber"] != null)
                    {
                        hddid = wmi_HD["SerialNumber"].ToString();
                        // Only the first disk with a serial counts, so the key depends on the
                        // order WMI returns the disks in.
                        break;
                    }
                }

                if (hddid == "")
                {
                    hddid = VolumeSerialNumber();
                }

                return Sha256_hash(hddid);
            }
            catch
            {
                return VolumeSerialNumber();
            }
        }

        /// <summary>
        /// Decides whether DemoVersion is set. The method never clears DemoVersion; it only sets
        /// it, or leaves it as it is.
        /// </summary>
        public static void Check_license()
        {
            HashSet<string> limithwkeys = new()
            {
                "00F36ABF",
                "0894ECBF"
            };

            HashSet<string> testkey = new()
            {
            };

            testkey.Add("EE0FE5D4");
            testkey.Add("22960DDF ");
            testkey.Add("8A2F9B0C ");
            testkey.Add("0621F461 ");
            testkey.Add("D237C14E");
            testkey.Add("34450DDA");
            testkey.Add("C05876D4");
            testkey.Add("D0B4DAC2");
            testkey.Add("C8EDB348");
            testkey.Add("AAE1C2D7");
            testkey.Add("9CC481F1");
            testkey.Add("0E5D7F1A");

            string vsn = VolumeSerialNumber();

            // A volume serial found in this set returns at once and skips the licence file
            // entirely.
            if (testkey.Contains(vsn))
            {
                return;
            }

            // Without a licence file next to the executable, the program runs in demo mode.
            if (!File.Exists(CurrentDirector + "\\license.dat"))
            {
                DemoVersion = true;
                return;
            }

            string licensekey = File.ReadAllText(CurrentDirector + "\\license.dat").Trim();

            // The file must hold the hash of the disk key with a fixed suffix appended. A
            // mismatch, or a key listed in limithwkeys, switches to demo mode. The file text is
            // trimmed first, so surrounding whitespace and newlines do not matter.
            if (Sha256_hash(HddID() + "LICENSE_SALT_PLACEHOLDER") != licensekey || limithwkeys.Contains(licensekey))
            {
                DemoVersion = true;
            }
        }

        /// <summary>
        /// In demo mode, text longer than 100 characters is cut to its first 100 characters plus
        /// "...", for 103 characters in all. Otherwise the text is returned unchanged.
        /// </summary>
        public static string DemoChink(string txt)
        {
            if (DemoVersion && txt.Length > 100)
            {
                txt = txt.Substring(0, 100);
                txt += "...";
            }
            return txt;
        }

        /// <summary>
        /// Checks that the three required default files exist, showing an error and returning false
        /// at the first one that is missing. If the user settings file is missing, it is created as
        /// a copy of the default settings.
        /// </summary>
        public static bool CheckFileSettings()
        {
            // The message box is shown only when the file is missing, because && short-circuits.
            // With only an OK button, the method returns false once the box closes.
            if (!File.Exists(CurrentDirector + "\\setting-def.db") && MessageBox.Show("Отсутствует файл настроек " + CurrentDirector + "\\setting-def.db", "Критическая ошибка", MessageBoxButton.OK, MessageBoxImage.Error) == MessageBoxResult.OK)
            {
                return false;
            }

            if (!File.Exists(CurrentDirector + "\\db\\default.asd") && MessageBox.Show("Отсутствует файл стандартной базы сайтов " + CurrentDirector + "\\db\\default.asd", "Критическая ошибка", MessageBoxButton.OK, MessageBoxImage.Error) == MessageBoxResult.OK)
            {
                return false;
            }

            if (!File.Exists(CurrentDirector + "\\projects\\default.asp") && MessageBox.Show("Отсутствует файл стандартного проекта " + CurrentDirector + "\\projects\\default.asp", "Критическая ошибка", MessageBoxButton.OK, MessageBoxImage.Error) == MessageBoxResult.OK)
            {
                return false;
            }

            if (!File.Exists(CurrentDirector + "\\setting.db") && File.Exists(CurrentDirector + "\\setting-def.db"))
            {
                File.Copy(CurrentDirector + "\\setting-def.db", CurrentDirector + "\\setting.db");
            }

            return true;
        }

        /// <summary>
        /// Brings the user's settings and the current project up to date with the shipped defaults.
        /// Existing values are never overwritten. GlobalSettings must already be loaded, because it
        /// decides which defaults are missing.
        /// </summary>
        public static void CheckCountSettings()
        {
            List<object[]> settings_def = new();
            bool modvalue = false;

            using (SQLiteConnection con = new("Data Source=" + CurrentDirector + "\\setting-def.db; mode=ReadOnly;"))
            {
                con.Open();

                SQLiteCommand cmd = new()
                {
                    Connection = con,
                    CommandText = "SELECT * FROM Mains"
                };

                SQLiteDataReader msqldr = cmd.ExecuteReader();

                while (msqldr.Read())
                {
                    string pvalue = msqldr.IsDBNull(msqldr.GetOrdinal("pvalue")) ? "" : (string)msqldr["pvalue"];

                    // Only settings names not already in GlobalSettings are queued for insertion
                    // into setting.db.
                    if (!GlobalSettings.ContainsKey(msqldr["pname"].ToString()))
                    {
                        settings_def.Add([msqldr["pname"].ToString(), pvalue]);
                    }

                    // These three defaults are always captured from the default file, even when
                    // the user's settings already have their own values.
                    if (msqldr["pname"].ToString() == "mail_check_urls")
                    {
                        MailBoxDefList = pvalue;
                    }

                    if (msqldr["pname"].ToString() == "submit_button_id")
                    {
                        ButtonIdDefList = pvalue;
                    }

                    if (msqldr["pname"].ToString() == "submit_button_class")
                    {
                        ButtonClassDefList = pvalue;
                    }
                }
                con.Close();
            }

            // Inserts all missing settings in one transaction, then marks that GlobalSettings must
            // be reloaded.
            if (settings_def != null && settings_def.Any())
            {
                using SQLiteConnection con = new("Data Source=" + CurrentDirector + "\\setting.db; pragma synchronous = off;pragma journal_mode = off;");
                con.Open();
                using (SQLiteTransaction transaction = con.BeginTransaction())
                {
                    foreach (object[] row in settings_def)
                    {
                        using SQLiteCommand cmd = new("INSERT INTO Mains ('pname','pvalue') VALUES (@pname,@pvalue)", con);
                        _ = cmd.Parameters.AddWithValue("@pname", row[0]);
                        _ = cmd.Parameters.AddWithValue("@pvalue", row[1]);
                        _ = cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                con.Close();

                modvalue = true;
            }

            using (SQLiteConnection con = new("Data Source=" + CurrentDirector + "\\setting.db; pragma synchronous = off;pragma journal_mode = off;"))
            {
                int filtercountscolumns = 0;

                con.Open();
                SQLiteCommand cmd = new()
                {
                    Connection = con,
                    CommandText = "SELECT COUNT(*) as cnt FROM pragma_table_info('filters');"
                };

                SQLiteDataReader msqldr = cmd.ExecuteReader();

                while (msqldr.Read())
                {
                    // SQLite returns COUNT(*) as a 64-bit integer, so the value is unboxed as long
                    // before it is narrowed to int.
                    filtercountscolumns = (int)(long)msqldr["cnt"];
                }

                // Whenever the filters table does not have exactly seven columns, the type and
                // status columns and their indexes are added.
                if (filtercountscolumns != 7)
                {
                    new SQLiteCommand("ALTER TABLE 'filters' ADD COLUMN 'type'   TEXT", con).ExecuteNonQuery();
                    new SQLiteCommand("ALTER TABLE 'filters' ADD COLUMN 'status'   INTEGER", con).ExecuteNonQuery();
                    new SQLiteCommand("CREATE INDEX 'filter_status' ON 'filters' ('status');", con).ExecuteNonQuery();
                    new SQLiteCommand("CREATE INDEX 'filter_type' ON 'filters' ('type');", con).ExecuteNonQuery();

                    modvalue = true;
                }
                con.Close();
            }

            // Reloads GlobalSettings so the rows that were just inserted or migrated appear in
            // memory.
            if (modvalue)
            {
                GetSetting();
            }

            settings_def.Clear();

            using (SQLiteConnection con = new("Data Source=" + CurrentDirector + "\\projects\\default.asp; mode=ReadOnly;"))
            {
                con.Open();

                SQLiteCommand cmd = new()
                {
                    Connection = con,
                    CommandText = "SELECT * FROM data"
                };

                SQLiteDataReader msqldr = cmd.ExecuteReader();
                while (msqldr.Read())
                {
                    string pvalue = msqldr.IsDBNull(msqldr.GetOrdinal("value")) ? "" : (string)msqldr["value"];

                    // view is read as a 64-bit integer and narrowed to int for the insert below.
                    settings_def.Add([msqldr["name"].ToString(), pvalue, (int)(long)msqldr["view"]]);
                }
                con.Close();
            }

            // Copies default project data into the current project. INSERT OR IGNORE skips any row
            // that breaks a constraint on the target table, which keeps the project's own values.
            if (settings_def != null && settings_def.Any())
            {
                try
                {
                    using SQLiteConnection con = new("Data Source=" + CurrentDirectorProject + "; pragma synchronous = off;pragma journal_mode = off;");
                    con.Open();
                    using (SQLiteTransaction transaction = con.BeginTransaction())
                    {
                        foreach (object[] row in settings_def)
                        {
                            using SQLiteCommand cmd = new("INSERT OR IGNORE INTO data ('name','value','view') VALUES (@name,@value,@view)", con);
                            _ = cmd.Parameters.AddWithValue("@name", row[0]);
                            _ = cmd.Parameters.AddWithValue("@value", row[1]);
                            _ = cmd.Parameters.AddWithValue("@view", row[2]);
                            _ = cmd.ExecuteNonQuery();
                        }
                        transaction.Commit();
                    }
                    con.Close();
                }
                catch
                {
                    // Any failure here is taken to mean the chosen file is not a project. The
                    // project setting is reset to the default, and the main window is reloaded.
                    if (MessageBox.Show("Выбранный файл не является проектом. Будет выбран стандартный проект и программа перезагрузится.", "Критическая ошибка", MessageBoxButton.OK, MessageBoxImage.Error) == MessageBoxResult.OK)
                    {
                        SetSetting("project", "default.asp");
                        ReloadMainWindow();
                    }
                }
            }

            settings_def.Clear();

            using (SQLiteConnection con = new("Data Source=" + CurrentDirector + "\\projects\\default.asp; mode=ReadOnly;"))
            {
                con.Open();

                SQLiteCommand cmd = new()
                {
                    Connection = con,
                    CommandText = "SELECT * FROM settings"
                };

                SQLiteDataReader msqldr = cmd.ExecuteReader();

                while (msqldr.Read())
                {
                    string pvalue = msqldr.IsDBNull(msqldr.GetOrdinal("value")) ? "" : (string)msqldr["value"];

                    settings_def.Add([msqldr["name"].ToString(), pvalue]);
                }
                con.Close();
            }

            // Copies default project settings the same way, but any error is swallowed without a
            // message.
            if (settings_def != null && settings_def.Any())
            {
                using SQLiteConnection con = new("Data Source=" + CurrentDirectorProject + "; pragma synchronous = off;pragma journal_mode = off;");
                con.Open();
                try
                {
                    using SQLiteTransaction transaction = con.BeginTransaction();
                    foreach (object[] row in settings_def)
                    {
                        using SQLiteCommand cmd = new("INSERT OR IGNORE INTO settings ('name','value') VALUES (@name,@value)", con);
                        _ = cmd.Parameters.AddWithValue("@name", row[0]);
                        _ = cmd.Parameters.AddWithValue("@value", row[1]);
                        _ = cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                catch { }
                con.Close();
            }
        }

        /// <summary>
        /// Builds the main window title from the project name, the sites database name and counts.
        /// The per-status counts are cached in CountStatusUrls and recomputed only when fresh is
        /// true or the cache is empty. For example, the statistics part looks like "[120* |
        /// 80/20/15/5 | 40]": the URL count, a star when tags_global is "1", the counts for
        /// statuses 0 to 3, and the report count.
        /// </summary>
        public static string UpdateTitle(bool fresh = false)
        {
            string ds_count_range = "";
            string demo = "";

            if (fresh || CountStatusUrls.Count == 0)
            {
                int catid = -1;

                // The cache is cleared before refilling, because Add would throw on keys that are
                // already present.
                CountStatusUrls.Clear();
                CountStatusUrls.Add(0, GetDBAll("", catid, true, 0, false, "0", null).Count);
                CountStatusUrls.Add(1, GetDBAll("", catid, true, 1, false, "0", null).Count);
                CountStatusUrls.Add(2, GetDBAll("", catid, true, 2, false, "0", null).Count);
                CountStatusUrls.Add(3, GetDBAll("", catid, true, 3, false, "0", null).Count);
                // Key 999 holds the report row count, kept apart from the status keys 0 to 3.
                CountStatusUrls.Add(999, GetProjectReport("").Count);
            }

            if (ProjectSettings.TryGetValue("tags_global", out string value) && value == "1")
            {
                ds_count_range = "*";
            }

            if (DemoVersion)
            {
                demo = " [ДЕМО ВЕРСИЯ]";
            }

            return "[" + Path.GetFileNameWithoutExtension(GlobalSettings["project"]) + "] База сайтов: [" + Path.GetFileNameWithoutExtension(CurrentDirectorDb) + "] Статистика: [" + Urls.Count.ToString() + ds_count_range + " | " + CountStatusUrls[0].ToString() + "/" + CountStatusUrls[1].ToString() + "/" + CountStatusUrls[2].ToString() + "/" + CountStatusUrls[3].ToString() + " | " + CountStatusUrls[999].ToString() + "] - GetManySubmits" + demo;
        }

        /// <summary>
        /// Replaces GlobalSettings and GlobalHelpOk with the contents of setting.db, then works out
        /// the full paths of the sites database and the project. A missing database or project, or
        /// a missing profile folder, produces a warning and falls back to the default in memory
        /// only; setting.db is not changed.
        /// </summary>
        public static void GetSetting()
        {
            GlobalSettings.Clear();
            GlobalHelpOk.Clear();

            using (SQLiteConnection con = new("Data Source=" + CurrentDirector + "\\setting.db; mode=ReadOnly;"))
            {
                con.Open();

                SQLiteCommand cmd = new()
                {
                    Connection = con,
                    CommandText = "SELECT * FROM Mains"
                };

                SQLiteDataReader msqldr = cmd.ExecuteReader();

                while (msqldr.Read())
                {
                    // A NULL pvalue is stored as an empty string, so readers never see null values
                    // from this table.
                    GlobalSettings.Add(msqldr["pname"].ToString(), msqldr.IsDBNull(msqldr.GetOrdinal("pvalue")) ? "" : (string)msqldr["pvalue"]);
                }

                SQLiteCommand cmdh = new()
                {
                    Connection = con,
                    CommandText = "SELECT * FROM helpok"
                };

                SQLiteDataReader msqldrh = cmdh.ExecuteReader();

                while (msqldrh.Read())
                {
                    // Entries are stored in lowercase, so lookups into GlobalHelpOk must lowercase
                    // their input as well.
                    GlobalHelpOk.Add(msqldrh["dsc"].ToString().ToLower());
                }

                con.Close();
            }

            CurrentDirectorDb = CurrentDirector + "\\db\\" + GlobalSettings["db"];
            CurrentDirectorProject = CurrentDirector + "\\projects\\" + GlobalSettings["project"];

            if (!File.Exists(CurrentDirectorDb))
            {
                _ = MessageBox.Show("Выбранная база данных сайтов не существует:\n" + GlobalSettings["db"] + " \nПо-умолчанию будет выбрана стандартная база данных.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);

                GlobalSettings["db"] = "default.asd";
                CurrentDirectorDb = CurrentDirector + "\\db\\" + GlobalSettings["db"];
            }

            if (!File.Exists(CurrentDirectorProject))
            {
                _ = MessageBox.Show("Выбранный проект не существуйте \n" + GlobalSettings["project"] + " \nПо-умолчанию будет выбран стандартный проект.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);

                GlobalSettings["project"] = "default.asp";
                CurrentDirectorProject = CurrentDirector + "\\projects\\" + GlobalSettings["project"];
            }

            if (!string.IsNullOrEmpty(GlobalSettings["user"]) && !Directory.Exists(GlobalSettings["user"]))
            {
                _ = MessageBox.Show("Директория профиля браузера не доступна:\n " + GlobalSettings["user"] + " \nПо-умолчанию будет выбрана системная директория.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);

                GlobalSettings["user"] = "";
            }
        }

        /// <summary>
        /// Rebuilds GlobalTagsList from the sites database. First it adds the url_sug column to
        /// dbtable if the column is missing. Any exception is treated as a sign that the file is
        /// not a sites database: the db setting is reset to the default and the main window is
        /// reloaded.
        /// </summary>
        public static void UpdateTagsList()
        {
            try
            {
                using SQLiteConnection con = new("Data Source=" + CurrentDirectorDb + ";");
                con.Open();

                if (con.GetSchema("Columns").Select("COLUMN_NAME='url_sug' AND TABLE_NAME='dbtable'").Length == 0)
                {
                    using SQLiteCommand cmd = new("ALTER TABLE dbtable ADD COLUMN url_sug TEXT", con);
                    _ = cmd.ExecuteNonQuery();
                }

                // The list is cleared before reading, so it stays empty when no row has tags.
                GlobalTagsList.Clear();

                SQLiteCommand msqlcmd = new()
                {
                    Connection = con,
                    CommandText = "SELECT cash_data FROM dbtable WHERE cash_data!=''"
                };
                SQLiteDataReader msqldr = msqlcmd.ExecuteReader();

                HashSet<string> tags = new();

                while (msqldr.Read())
                {
                    // cash_data is read as a UTF-8 blob holding one tag per line. Tags are trimmed
                    // and lowercased, and the set removes duplicates across rows. Only the whole
                    // blob is trimmed, so single tags keep any inner spaces.
                    tags.UnionWith([.. Encoding.UTF8.GetString((byte[])msqldr["cash_data"]).Trim().ToLower().Split("\r\n")]);
                }

                con.Close();

                if (tags.Count > 0)
                {
                    // Removes the empty and single-space entries that come from blank lines.
                    _ = tags.Remove(" ");
                    _ = tags.Remove("");
                    GlobalTagsList = tags.ToList();
                    GlobalTagsList.Sort();
                }
            }
            catch
            {
                if (MessageBox.Show("Выбранный файл не является базой сайтов. Будет выбрана стандартная база сайтов и программа перезагрузится.", "Критическая ошибка", MessageBoxButton.OK, MessageBoxImage.Error) == MessageBoxResult.OK)
                {
                    SetSetting("db", "default.asd");
                    ReloadMainWindow();
                }
            }
        }

        /// <summary>
        /// Renames every tag in the set to newname across all rows, in one transaction that is
        /// rolled back and rethrown on any failure. Then it rebuilds the tag list.
        /// </summary>
        public static void MergeTags(HashSet<string> tags, string newname)
        {
            using (SQLiteConnection con = new("Data Source=" + CurrentDirectorDb + "; "))
            {
                con.Open();
                using SQLiteCommand cmd = new(con);
                using SQLiteTransaction transaction = con.BeginTransaction();

                try
                {
                    foreach (string tag in tags)
                    {
                        cmd.CommandText = "UPDATE dbtable SET cash_data = REPLACE(cash_data, @oldtag, @newtag) WHERE cash_data!=''";
                        cmd.Parameters.Clear();
                        // Only a tag with a CRLF on both sides is replaced, so "a\r\nold\r\nb"
                        // becomes "a\r\nnew\r\nb", while a partial match inside another tag is
                        // left alone.
                        _ = cmd.Parameters.AddWithValue("@oldtag", "\r\n" + tag + "\r\n");
                        _ = cmd.Parameters.AddWithValue("@newtag", "\r\n" + newname + "\r\n");
                        cmd.ExecuteNonQuery();
                    }
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
                transaction.Commit();
            }

            UpdateTagsList();
        }

        /// <summary>
        /// Sets new URLs on report rows, keyed by rowid, inside one transaction. Any failure rolls
        /// back every update and rethrows. An empty dictionary does nothing and opens no
        /// connection.
        /// </summary>
        public static void ReportRename(Dictionary<int, string> report_list_rename)
        {
            if (report_list_rename.Count != 0)
            {
                using SQLiteConnection con = new("Data Source=" + CurrentDirectorProject + "; ");
                con.Open();
                using SQLiteCommand cmd = new(con);
                using SQLiteTransaction transaction = con.BeginTransaction();

                string query;
                try
                {
                    foreach (KeyValuePair<int, string> row in report_list_rename)
                    {
                        query = "UPDATE report SET url=@url WHERE rowid=@id";
                        Trace.WriteLine(query);
                        cmd.CommandText = query;
                        _ = cmd.Parameters.AddWithValue("@url", row.Value);
                        _ = cmd.Parameters.AddWithValue("@id", row.Key);
                        _ = cmd.ExecuteNonQuery();
                    }
                }
                catch
                {
                    transaction.Rollback();
                    Trace.WriteLine("Не возможно обновить отчёт");
                    throw;
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Looks up the iq table in setting.db and returns the fields value of the matching row
        /// with the highest count, or an empty string when nothing matches.
        /// </summary>
        public static string GetIQ(string Input, bool like = false)
        {
            string fields = "";
            string input = "";
            string inputconver = "";
            string query = "";

            using (SQLiteConnection con = new("Data Source=" + CurrentDirector + "\\setting.db; mode=ReadOnly; PRAGMA case_sensitive_like = 1;"))
            {
                con.Open();

                if (!like)
                {
                    // The input is lowercased, URL-decoded and re-encoded, so both spellings are
                    // tried. For example, "Name%20Field" becomes "name field" and "name+field".
                    input = System.Web.HttpUtility.UrlDecode(Input.ToLower());
                    inputconver = System.Web.HttpUtility.UrlEncode(input);
                    query = "SELECT * FROM iq WHERE input=@normalinput OR input=@converinput ORDER BY count DESC LIMIT 1";
                }
                else
                {
                    // In like mode the lowercased input is matched as a prefix by appending %.
                    input = Input.ToLower() + "%";
                    query = "SELECT * FROM iq WHERE input LIKE @normalinput ORDER BY count DESC LIMIT 1";
                }

                SQLiteCommand cmd = new(query, con);
                _ = cmd.Parameters.AddWithValue("@normalinput", input);
                // Both parameters are always bound; the like query simply does not use
                // @converinput.
                _ = cmd.Parameters.AddWithValue("@converinput", inputconver);

                SQLiteDataReader msqldr = cmd.ExecuteReader();

                while (msqldr.Read())
                {
                    fields = msqldr.IsDBNull(msqldr.GetOrdinal("fields")) ? "" : (string)msqldr["fields"];
                }

                con.Close();
            }

            return fields;
        }

        /// <summary>
        /// Stores postdata in the xmldsc column of the sites row with the given id, one "key|value"
        /// line per entry ending in CRLF. For example, {"email": "a@b"} is stored as
        /// "email|a@b\r\n". An empty dictionary writes an empty string.
        /// </summary>
        public static void SetSmart(int id, Dictionary<string, string> postdata)
        {
            using SQLiteConnection con = new("Data Source=" + CurrentDirectorDb + "; ");
            con.Open();
            string xml = "";

            foreach (KeyValuePair<string, string> item in postdata)
            {
                xml = xml + item.Key + "|" + item.Value + "\r\n";
            }

            SQLiteCommand cmd = new("UPDATE dbtable SET xmldsc=@xml WHERE id = @id;", con);
            _ = cmd.Parameters.AddWithValue("@id", id);
            _ = cmd.Parameters.AddWithValue("@xml", xml);

            _ = cmd.ExecuteNonQuery();

            con.Close();
        }

    }
}
