/*
 * The shared state the other parts of Sqlite read and write: paths of the open files, the loaded
 * settings, the work queue, the filter sets, the regexes and the JavaScript snippets that the tabs
 * paste into pages, and the row classes that the lists bind to. SetIQ and ClearSmart write the
 * learned field mappings and forget saved forms. Nothing here holds a WPF type, so the data layer
 * loads without a window.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace GetManySubmits
{
    public static partial class Sqlite
    {
        /// <summary>
        /// Folder of the program, without a trailing separator: license.dat, setting.db, db\ and
        /// projects\ lie there.
        /// </summary>
        public static string CurrentDirector = AppContext.BaseDirectory.TrimEnd('\\', '/');
        /// <summary>
        /// Full paths of the open site base (.asd) and project (.asp), set by GetSetting.
        /// </summary>
        public static string CurrentDirectorDb = "";
        public static string CurrentDirectorProject = "";
        public static bool DemoVersion = false;
        /// <summary>
        /// Set when the program closes itself, so the exit question is not asked.
        /// </summary>
        public static bool SystemRestart = false;

        public static Dictionary<string, string> GlobalSettings = new();
        public static Dictionary<string, string> ProjectSettings = new();
        public static Dictionary<string, Qproject> ProjectData = new();
        /// <summary>
        /// Defaults of setting-def.db for the lists the user can restore, filled by
        /// CheckCountSettings.
        /// </summary>
        public static string MailBoxDefList = "";
        public static string ButtonIdDefList = "";
        public static string ButtonClassDefList = "";
        public static int dropfiles_count = 0;
        /// <summary>
        /// Raised by UpdateGlobalFilters; a tab empties its filter caches when its own copy lags.
        /// </summary>
        public static int GlobalFilterHash = 0;
        /// <summary>
        /// When set, GetDBAll and GetUrls keep only the sites whose urlreg contains one of the
        /// fragments of GlobalQFilterList.
        /// </summary>
        public static bool GlobalQFilter = false;
        public static List<string> GlobalQFilterList = new();

        /// <summary>
        /// The project's text lists (data rows and tables of the same name) with their labels, in
        /// the order the lists show them.
        /// </summary>
        public static readonly Dictionary<string, string> Dlist = new()
        {
            { "url", "Адрес сайта" },
            { "titles", "Заголовок" },
            { "descriptions", "Описание" },
            { "descriptions_short", "Краткое описание" },
            { "keywords", "Ключевые слова" },
            { "keywords_space", "Ключевые слова через пробел" },
            { "companyname", "Название компании" },
            { "firstname", "Имя" },
            { "lastname", "Фамилия" },
            { "email", "E-mail" },
            { "login", "Логин" },
            { "password", "Пароль" },
            { "tel", "Телефон" },
            { "fax", "Факс" },
            { "country", "Страна" },
            { "state", "Регион" },
            { "city", "Город" },
            { "address", "Адрес" },
            { "zip", "Почтовый индекс" },
            { "backurl", "Обратная ссылка" },
            { "dropfiles", "Файлы" }
        };
        public static Dictionary<string, string> Dlisteasy = new();
        public static Dictionary<string, string> Dlistzero = new();
        /// <summary>
        /// Filter types and their labels; "" stands for all types.
        /// </summary>
        public static readonly Dictionary<string, string> Flist = new()
        {
            { "", "Все" },
            { "replace", "Замена" },
            { "block", "Блокировка" },
            { "skip", "Пропуск" },
            { "js", "JavaScript" }
        };

        public static HashSet<string> GlobalHelpOk = new();
        public static List<string> GlobalTagsList = new();
        /// <summary>
        /// Saved forms of all sites by the path and query of the page they were sent from.
        /// </summary>
        public static Dictionary<string, HashSet<string>> GlobalSmartDB = new();
        /// <summary>
        /// Work queue of dbtable ids.
        /// </summary>
        public static Queue<int> Urls = new();
        /// <summary>
        /// Site counts by host status 0-3, and the report rows under 999.
        /// </summary>
        public static Dictionary<int, int> CountStatusUrls = new();
        public static HashSet<string> GlobalFiltersSkip = new();
        public static HashSet<string> GlobalFiltersBlock = new();
        public static List<DBfilters> GlobalFiltersReplace = new();
        public static List<DBfilters> GlobalFiltersJS = new();
        /// <summary>
        /// Activation links from the mail, waiting for the tab that shows their site.
        /// </summary>
        public static HashSet<string> OkMailUrls = new();

        public static readonly char[] delimiterChars = { '[', ']', '_', '-', '.', ':', ' ' };
        public static readonly char[] delimiterCharsForm = { '|' };
        /// <summary>
        /// Body of the answer a blocked request gets.
        /// </summary>
        public static readonly Stream BlockMS = new MemoryStream(Encoding.UTF8.GetBytes("Blocked"));
        public static readonly IdnMapping idn = new();

        public static readonly Regex rgxwww = new(@"^www\.", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// A host that needs both its Unicode and its ASCII spelling: non-ASCII letters or xn--.
        /// </summary>
        public static readonly Regex rgxhost = new(@"[^\x00-\x7F]|(^|\.)xn--", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public static readonly Regex rgxonlynumber = new(@"[0-9]+", RegexOptions.Compiled);
        /// <summary>
        /// A query in double quotes is searched as the whole entry.
        /// </summary>
        public static readonly Regex rgxeqsearch = new(@"^""(.+)""$", RegexOptions.Compiled);
        /// <summary>
        /// Checkbox, radio and submit names in the form hash: CHKS name CHKE.
        /// </summary>
        public static readonly Regex rgxchk = new(@"CHKS(.*?)CHKE", RegexOptions.Compiled);
        public static readonly Regex Md5Regex = new(@"[0-9a-f]{32}", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public static readonly Regex CaptchaRegex = new(@"capt?cha|turnstile|keystring", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// The frame prefix F:index: of a field name.
        /// </summary>
        public static readonly Regex IframeRegex = new(@"F:(\d+):", RegexOptions.Compiled);
        /// <summary>
        /// Line breaks and | in sent field names would break the saved form lines.
        /// </summary>
        public static readonly Regex FormEasyPostDataReplaceRegex = new(@"[\r\n|]", RegexOptions.Compiled);
        /// <summary>
        /// Field names of multipart data (name='X', not filename=).
        /// </summary>
        public static readonly Regex FormPostDataReplaceRegex = new(@"(?<!file)name='([^']*)'", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public static readonly Regex JSRegex = new(@"<script[^>]*>[\s\S]*?</script>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public static readonly Regex CSSRegex = new(@"<style[^>]*>[\s\S]*?</style>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public static readonly Regex htmlRegex = new(@"<[^>]*>", RegexOptions.Compiled);
        public static readonly Regex FindCharsetRegex = new(@"charset\s*=\s*[""']?([\w\-]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// A link: group 2 the address, group 4 the text.
        /// </summary>
        public static readonly Regex rgxahref = new(@"<a([^>]*?)href=[""']?([^""' >]+)[""']?([^>]*)>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public static readonly Regex rgxremoveimg = new(@"<img[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Category scripts built by MainWindow from the project's catlist settings.
        /// </summary>
        public static string JSforCatlist = "";
        public static string JSforCatlistFrame = "";
        /// <summary>
        /// Pasted before every fill script: base64ToBytes turns base64 into UTF-8 text,
        /// bytesToBase64 the other way round (undefined gives "").
        /// </summary>
        public static readonly string jsbase64func = "function base64ToBytes(b64){return new TextDecoder().decode(Uint8Array.from(atob(b64),function(c){return c.charCodeAt(0);}));}function bytesToBase64(s){return btoa(Array.from(new TextEncoder().encode(s===undefined||s===null?'':String(s)),function(b){return String.fromCharCode(b);}).join(''));}";
        /// <summary>
        /// Events that tell the page's scripts a field was filled, written after "el.".
        /// </summary>
        public static readonly string jseventkeyup = "dispatchEvent(new KeyboardEvent('keyup',{bubbles:true}))";
        public static readonly string jseventinput = "dispatchEvent(new Event('input',{bubbles:true}))";
        /// <summary>
        /// Inline styles of the data list put beside each field: no quotes, no line breaks.
        /// </summary>
        public static readonly string select_style_global = "max-width:300px;margin:2px;padding:1px;font:13px Arial;color:#000;background:#ffffe0;border:1px solid #d00;";
        public static readonly string option_style_global = "color:#000;background:#fff;";

        /// <summary>
        /// Counts the learned field mappings in setting.db: each field name (lowercased and
        /// URL-decoded, as GetIQ looks it up) with the data key chosen for it.
        /// </summary>
        public static void SetIQ(Dictionary<string, string> postiq)
        {
            using SQLiteConnection con = new("Data Source=" + CurrentDirector + "\\setting.db; ");
            con.Open();
            using (SQLiteTransaction transaction = con.BeginTransaction())
            {
                foreach (KeyValuePair<string, string> item in postiq)
                {
                    using SQLiteCommand cmd = new("INSERT INTO iq (input, fields, count) VALUES (@input, @fields, 1) ON CONFLICT (input, fields) DO UPDATE SET count = count + 1;", con);
                    _ = cmd.Parameters.AddWithValue("@input", System.Web.HttpUtility.UrlDecode(item.Key.ToLower()));
                    _ = cmd.Parameters.AddWithValue("@fields", item.Value);
                    _ = cmd.ExecuteNonQuery();
                }
                transaction.Commit();
            }
            con.Close();
        }

        /// <summary>
        /// Forgets the saved forms (xmldsc) of the given dbtable rows.
        /// </summary>
        public static void ClearSmart(List<int> idlist)
        {
            using SQLiteConnection con = new("Data Source=" + CurrentDirectorDb + "; ");
            con.Open();
            using (SQLiteTransaction transaction = con.BeginTransaction())
            {
                foreach (int id in idlist)
                {
                    using SQLiteCommand cmd = new("UPDATE dbtable SET xmldsc='' WHERE id = @id;", con);
                    _ = cmd.Parameters.AddWithValue("@id", id);
                    _ = cmd.ExecuteNonQuery();
                }
                transaction.Commit();
            }
            con.Close();
        }

        /// <summary>
        /// A row of dbtable as the site lists show it. needsmart and idcatalog hold the labels,
        /// intneedsmart and intidcatalog the stored numbers.
        /// </summary>
        public class DBData
        {
            public int id { get; set; }
            public string urlreg { get; set; }
            public string title { get; set; }
            public string host { get; set; }
            public string dateadd { get; set; }
            public string xmldsc { get; set; }
            public string smartdataresult { get; set; }
            public string login { get; set; }
            public string password { get; set; }
            public string tags { get; set; }
            public string email { get; set; }
            public string urlsug { get; set; }
            public string needsmart { get; set; }
            public string idcatalog { get; set; }
            public int intneedsmart { get; set; }
            public int intidcatalog { get; set; }
            public int form_pause { get; set; }
            public int freemouse { get; set; }
            public int needcapcha { get; set; }
        }

        /// <summary>
        /// A filter rule of setting.db with its labels for the list.
        /// </summary>
        public class DBfilters
        {
            public int id { get; set; }
            public string name { get; set; }
            public string find { get; set; }
            public string replace { get; set; }
            public string urls { get; set; }
            public int count { get; set; }
            public string type { get; set; }
            public int status { get; set; }
            public string type_string { get; set; }
            public string status_string { get; set; }
            public string urls_string { get; set; }
        }

        /// <summary>
        /// A value of the project's data table and whether it is shown.
        /// </summary>
        public class Qproject
        {
            public string value { get; set; }
            public int view { get; set; }
        }

        /// <summary>
        /// A file the project attaches to forms: body is base64, path is set while a new file
        /// waits to be read ("DEL" marks a removed one).
        /// </summary>
        public class DBdropfiles2
        {
            public int id { get; set; }
            public string filename { get; set; }
            public string body { get; set; }
            public string type { get; set; }
            public string path { get; set; }
            public int count { get; set; }
        }

        /// <summary>
        /// A text entry of the project and its length.
        /// </summary>
        public class DBdesc
        {
            public int id { get; set; }
            public string text { get; set; }
            public int count { get; set; }
        }

        public class DBtags
        {
            public string tag { get; set; }
            public string logic { get; set; }
        }

        public class DBReport
        {
            public int id { get; set; }
            public string url { get; set; }
            public string date { get; set; }
        }

        /// <summary>
        /// A learned mapping of a field name to data keys and how often it was seen.
        /// </summary>
        public class DBIQ
        {
            public int id { get; set; }
            public string input { get; set; }
            public string fields { get; set; }
            public int count { get; set; }
        }

        /// <summary>
        /// A found address with the query and search system that gave it.
        /// </summary>
        public class UrlLog
        {
            public string Url { get; set; }
            public string Keyword { get; set; }
            public string SearchSystem { get; set; }
        }

        /// <summary>
        /// A downloaded mail; the list has no columns, so it shows ToString: the start of the text
        /// without tags, styles and scripts.
        /// </summary>
        public class DBMail
        {
            public string text { get; set; }

            public override string ToString()
            {
                string plain = Regex.Replace(htmlRegex.Replace(CSSRegex.Replace(JSRegex.Replace(text ?? "", " "), " "), " "), @"\s+", " ").Trim();
                return plain.Length > 120 ? plain.Substring(0, 120) + "..." : plain;
            }
        }
    }
}
