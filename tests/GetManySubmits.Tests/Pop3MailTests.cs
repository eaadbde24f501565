/*
 * Pop3Mail.DownloadNewMessages against the dovecot that tests/pop3/start.sh starts on 127.0.0.1
 * (it writes PORT, USER, PASSWORD and MAILDIR to /tmp/gms-pop3/env). Each test drops its messages
 * into the maildir; the activation links point at an HttpListener of the test on 127.0.0.1.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GetManySubmits;
using Xunit;

namespace GetManySubmits.Tests
{
    public class Pop3MailTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentQueue<string> requested = new ConcurrentQueue<string>();
        private readonly string site;
        private readonly string maildir;

        public Pop3MailTests()
        {
            var env = File.ReadAllLines("/tmp/gms-pop3/env").Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);
            maildir = env["MAILDIR"];
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            site = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            listener.Prefixes.Add(site);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var c = listener.GetContext();
                        requested.Enqueue(c.Request.RawUrl);
                        c.Response.StatusCode = 200;
                        c.Response.Close();
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();

            Sqlite.DemoVersion = true;
            Sqlite.ProjectSettings = new() { ["pop3_server"] = "127.0.0.1", ["pop3_port"] = env["PORT"], ["pop3_ssl"] = "0",
                ["pop3_login"] = env["USER"], ["pop3_password"] = env["PASSWORD"], ["pop3_clear"] = "1" };
            Sqlite.GlobalSettings = new() { ["mail_check_urls"] = "\r\n/activate?key=", ["mail_check_type"] = "1",
                ["mail_count_check"] = "2", ["mail_count_trends"] = "2", ["mail_delay_trends"] = "0" };
        }

        public void Dispose() => listener.Close();

        private void Put(string subject, string type, string body)
        {
            File.WriteAllText(Path.Combine(maildir, "new", Guid.NewGuid().ToString("N")),
                "From: site@localhost\nTo: gms@localhost\nSubject: " + subject + "\nContent-Type: " + type + "; charset=utf-8\n\n" + body + "\n");
        }

        [Fact]
        public void RequestsTheActivationLink()
        {
            Put("Регистрация", "text/html", "<html><body><a href=\"" + site + "activate?key=1&amp;u=2\">Активировать</a> <a href=\"" + site + "unsubscribe\">x</a></body></html>");
            Put("Новости", "text/plain", "Без ссылок.");

            Pop3Mail.DownloadNewMessages();

            Assert.Equal(2, Pop3Mail.newmail);
            Assert.Equal(1, Pop3Mail.count_url);
            Assert.Equal(new[] { site + "activate?key=1&u=2" }, Pop3Mail.ok_urls);
            Assert.Contains(Pop3Mail.mails, m => m.text.Contains("Без ссылок."));
            for (int i = 0; i < 100 && Pop3Mail.activation; i++) Thread.Sleep(100);
            Assert.False(Pop3Mail.activation);
            Assert.Equal(1, Pop3Mail.finished_urls);
            Assert.Equal(new[] { "/activate?key=1&u=2" }, requested);
            Assert.Empty(Directory.GetFiles(Path.Combine(maildir, "cur")).Concat(Directory.GetFiles(Path.Combine(maildir, "new"))));
        }

        [Fact]
        public void LiveTypeQueuesLinksForTheTabs()
        {
            Sqlite.GlobalSettings["mail_check_type"] = "4";
            Put("Подтверждение", "text/plain", "Откройте " + site + "activate?key=7.");

            Pop3Mail.DownloadNewMessages();

            Assert.Equal(1, Pop3Mail.count_url);
            Assert.Contains(site + "activate?key=7", Sqlite.OkMailUrls);
            Assert.False(Pop3Mail.activation);
            Thread.Sleep(300);
            Assert.Empty(requested);
        }

        [Fact]
        public void WrongPasswordIsAFailure()
        {
            Sqlite.ProjectSettings["pop3_password"] = "wrong";

            Pop3Mail.DownloadNewMessages();

            Assert.Equal(-1, Pop3Mail.count_url);
        }
    }
}
