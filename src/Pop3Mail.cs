/*
 * Checks the project's POP3 mailbox and activates the links found in new mail. DownloadNewMessages
 * runs on the main window's BackgroundWorker, so nothing here touches the UI: it signs in with the
 * project's pop3_* settings, downloads the messages it has not seen yet (deleting them on the
 * server when pop3_clear is "1"), keeps them in mails and picks out the links that contain a line
 * of mail_check_urls. With mail_check_type "4" the links go to Sqlite.OkMailUrls, where the tab
 * showing their site opens them; otherwise a background task requests each link, and activation
 * stays true until it has finished them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MailKit.Net.Pop3;

namespace GetManySubmits
{
    public static class Pop3Mail
    {
        /// <summary>
        /// Links found by the last check: -1 after a failure, 0 when there were none.
        /// </summary>
        public static int count_url = 0;
        /// <summary>
        /// Messages downloaded by the last check.
        /// </summary>
        public static int newmail = 0;
        /// <summary>
        /// The links of the last check that contain a line of mail_check_urls.
        /// </summary>
        public static List<string> ok_urls = new List<string>();
        /// <summary>
        /// True while the links of the last check are being requested; the main window starts no
        /// new check until then.
        /// </summary>
        public static bool activation = false;
        /// <summary>
        /// How many links of ok_urls the running activation has finished, tried as often as
        /// mail_count_trends allows.
        /// </summary>
        public static int finished_urls = 0;
        /// <summary>
        /// Every message downloaded since the program started, oldest first (the Mailbox window
        /// shows it reversed).
        /// </summary>
        public static List<Sqlite.DBMail> mails = new List<Sqlite.DBMail>();
        /// <summary>
        /// Messages already downloaded, as "login@server:uid", so that mail left on the server
        /// counts only once.
        /// </summary>
        private static readonly HashSet<string> seen = new HashSet<string>();
        /// <summary>
        /// A link in a href or in plain text.
        /// </summary>
        private static readonly Regex rgxurl = new Regex(@"https?://[^\s""'<>]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Downloads the new mail and hands its activation links on. Sets newmail, ok_urls and
        /// count_url; count_url is -1 when anything failed.
        /// </summary>
        public static void DownloadNewMessages()
        {
            newmail = 0;
            count_url = 0;
            ok_urls = new List<string>();
            try
            {
                var marks = Sqlite.GlobalSettings["mail_check_urls"].Split("\r\n").Where(x => !String.IsNullOrWhiteSpace(x)).ToArray();
                string box = Sqlite.ProjectSettings["pop3_login"] + "@" + Sqlite.ProjectSettings["pop3_server"] + ":";
                using (var client = new Pop3Client())
                {
                    client.Connect(Sqlite.ProjectSettings["pop3_server"], Convert.ToInt32(Sqlite.ProjectSettings["pop3_port"]), Sqlite.ProjectSettings["pop3_ssl"] == "1");
                    client.Authenticate(Sqlite.ProjectSettings["pop3_login"], Sqlite.ProjectSettings["pop3_password"]);
                    var uids = client.GetMessageUids();
                    for (int i = 0; i < uids.Count; i++)
                    {
                        if (!seen.Contains(box + uids[i]))
                        {
                            var message = client.GetMessage(i);
                            string text = message.Subject + "\r\n" + (message.HtmlBody ?? message.TextBody);
                            mails.Add(new Sqlite.DBMail { text = text });
                            _ = seen.Add(box + uids[i]);
                            newmail++;
                            foreach (Match m in rgxurl.Matches(text))
                            {
                                // Plain text may end a link with a full stop, a comma or a bracket.
                                string url = WebUtility.HtmlDecode(m.Value).TrimEnd('.', ',', ')');
                                if (!ok_urls.Contains(url) && marks.Any(x => url.Contains(x, StringComparison.OrdinalIgnoreCase)))
                                    ok_urls.Add(url);
                            }
                        }
                        if (Sqlite.ProjectSettings["pop3_clear"] == "1")
                            client.DeleteMessage(i);
                    }
                    client.Disconnect(true);
                }

                count_url = ok_urls.Count;
                if (count_url == 0)
                    return;
                if (Sqlite.GlobalSettings["mail_check_type"] == "4")
                {
                    foreach (string url in ok_urls)
                        _ = Sqlite.OkMailUrls.Add(url);
                    return;
                }

                // mail_count_check links are requested at once, each up to mail_count_trends times
                // with mail_delay_trends seconds between the tries.
                var options = new ParallelOptions { MaxDegreeOfParallelism = Convert.ToInt32(Sqlite.GlobalSettings["mail_count_check"]) };
                int tries = Convert.ToInt32(Sqlite.GlobalSettings["mail_count_trends"]);
                int delay = Convert.ToInt32(Sqlite.GlobalSettings["mail_delay_trends"]);
                var urls = ok_urls;
                finished_urls = 0;
                activation = true;
                _ = Task.Run(() =>
                {
                    try
                    {
                        using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
                        Parallel.ForEach(urls, options, url =>
                        {
                            for (int t = 0; t < tries; t++)
                            {
                                if (t > 0)
                                    Thread.Sleep(delay * 1000);
                                try
                                {
                                    using var response = http.GetAsync(url).GetAwaiter().GetResult();
                                    if (response.IsSuccessStatusCode)
                                        break;
                                }
                                catch { }
                            }
                            _ = Interlocked.Increment(ref finished_urls);
                        });
                    }
                    finally { activation = false; }
                });
            }
            catch
            {
                count_url = -1;
            }
        }
    }
}
