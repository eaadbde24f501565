/*
 * Tests of the project file (projects\*.asp): its text lists as the project window and the text
 * editor change them, the handing out of entries and files to the tabs, host statuses and the
 * report, and opening a project, both the shipped template and an older file that
 * GetProjectSettings upgrades.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace GetManySubmits.Tests
{
    public class ProjectTests : TemplateCopy
    {
        [Fact]
        public void TextListIsFilledDeduplicatedEditedAndCut()
        {
            Sqlite.InsertTextData(new List<string> { "Первый", "it's", "Первый" }, "titles");
            Assert.Equal(new[] { "Первый", "it's", "Первый" }, Sqlite.GetAllDesc("titles").Select(d => d.text));

            Assert.Equal(1, Sqlite.DistinctDesc("titles"));
            List<Sqlite.DBdesc> rows = Sqlite.GetAllDesc("titles").ToList();
            Assert.Equal(new[] { "Первый", "it's" }, rows.Select(d => d.text));

            // TextEditorHTML saves the edited entry under its id.
            Sqlite.UpdateDesc(rows[1].id, "<b>Новый</b>", "titles");
            Sqlite.DelDesc(new List<int> { rows[0].id }, "titles");
            Sqlite.DBdesc left = Sqlite.GetAllDesc("titles").Single();
            Assert.Equal("<b>Новый</b>", left.text);
            Assert.Equal(12, left.count);

            // The demo keeps the first 100 characters of a longer entry.
            Sqlite.InsertTextData(new List<string> { new string('я', 150) }, "descriptions");
            Assert.Equal(new string('я', 100) + "...", Sqlite.GetAllDesc("descriptions").Single().text);
        }

        [Fact]
        public void EntriesAreHandedOutLeastUsedFirst()
        {
            Sqlite.InsertTextData(new List<string> { "x", "y" }, "keywords");
            Sqlite.InsertTextData(new List<string> { "https://www.site.ru/page" }, "url");

            Assert.Equal(new[] { "x", "y", "x", "y" }, Enumerable.Range(0, 4).Select(_ => Sqlite.GetOneDesc("keywords")));
            Assert.Equal("site.ru", Sqlite.GetOneDesc("url_short"));
            Assert.Equal("", Sqlite.GetOneDesc("email"));
        }

        [Fact]
        public void ProjectFilesAreStoredAndHandedOutLeastUsedFirst()
        {
            string dir = Path.GetDirectoryName(Sqlite.CurrentDirectorProject);
            File.WriteAllText(Path.Combine(dir, "logo.png"), "png");
            File.WriteAllText(Path.Combine(dir, "about.txt"), "текст");
            // projectedit saves the picked paths; a removed row is marked "DEL".
            Sqlite.InsertDropFile2(new ObservableCollection<Sqlite.DBdropfiles2>
            {
                new() { path = Path.Combine(dir, "logo.png") }, new() { path = "DEL" },
                new() { path = Path.Combine(dir, "missing.jpg") }, new() { path = Path.Combine(dir, "about.txt") }
            });
            Dictionary<string, int> files = Sqlite.GetAllDropFiles2().ToDictionary(f => f.filename, f => f.id);
            Assert.Equal(new[] { "about.txt", "logo.png" }, files.Keys.Order());

            Sqlite.DBdropfiles2 first = Sqlite.GetOneDropFiles2().Single();
            Assert.Equal("logo.png|image/png|png", first.filename + "|" + first.type + "|" + Encoding.UTF8.GetString(Convert.FromBase64String(first.body)));
            Assert.Equal("about.txt", Sqlite.GetOneDropFiles2().Single().filename);
            Assert.Equal("logo.png", Sqlite.GetOneDropFiles2().Single().filename);
            // projectedit asks for one file by its id, which leaves its count alone.
            Assert.Equal("about.txt", Sqlite.GetOneDropFiles2(files["about.txt"]).Single().filename);
            Assert.Equal("about.txt", Sqlite.GetOneDropFiles2().Single().filename);

            Sqlite.RemoveDropFile2(new HashSet<int> { files["logo.png"] });
            Assert.Equal(new[] { "about.txt" }, Sqlite.GetAllDropFiles2().Select(f => f.filename));
        }

        [Fact]
        public void HostStatusesSortSitesAndTheReportKeepsEachPageOnce()
        {
            int[] ids = TestData.Import(0, "http://a.com/", "http://пример.рф/", "http://c.com/", "http://d.com/");
            Sqlite.UpdateTitle(true);
            // A tab marks the site done by its host, as the queue setting names it.
            Sqlite.InsertHostStatus(new List<string> { "www.a.com", "xn--e1afmkfd.xn--p1ai" }, 0);
            Sqlite.InsertHostStatus(new List<string> { "c.com" }, 2);

            Assert.Equal(new[] { ids[1], ids[0] }, Sqlite.GetDBAll("", -1, true, 0).Select(r => r.id));
            Assert.Equal(new[] { ids[2] }, Sqlite.GetDBAll("", -1, true, 2).Select(r => r.id));
            Assert.Empty(Sqlite.GetDBAll("", -1, true, 1));
            Assert.Equal(new[] { ids[3] }, Sqlite.GetDBAll("", -1, true, 4).Select(r => r.id));
            Assert.Equal(2, Sqlite.CountStatusUrls[0]);

            Sqlite.DelHost(new List<string> { "a.com" });
            Assert.Equal(new[] { ids[1] }, Sqlite.GetDBAll("", -1, true, 0).Select(r => r.id));

            Sqlite.InsertReport("http://a.com/ok");
            Sqlite.InsertReport("http://a.com/ok");
            Sqlite.DBReport report = Sqlite.GetProjectReport(DateTime.Now.ToString(@"yyyy\/MM")).Single();
            Assert.Empty(Sqlite.GetProjectReport("1999/01"));
            Assert.Equal(1, Sqlite.CountStatusUrls[999]);

            Sqlite.ReportRename(new Dictionary<int, string> { { report.id, "http://a.com/renamed" } });
            Assert.Equal("http://a.com/renamed", Sqlite.GetProjectReport().Single().url);
            Sqlite.DeleteProjectReport(new HashSet<int> { report.id });
            Assert.Empty(Sqlite.GetProjectReport());
            Assert.Equal(0, Sqlite.CountStatusUrls[999]);

            // With the report setting off, the same page is recorded each time.
            Sqlite.SetSettingsProject(new Dictionary<string, string> { { "report", "0" } });
            Sqlite.GetProjectSettings();
            Sqlite.InsertReport("http://a.com/ok");
            Sqlite.InsertReport("http://a.com/ok");
            Assert.Equal(2, Sqlite.GetProjectReport().Count);
            Sqlite.ClearProjectReport();
            Assert.Empty(Sqlite.GetProjectReport());
            Assert.Equal(0, Sqlite.CountStatusUrls[999]);
        }

        [Fact]
        public void TwoSitesOfOneHostShareTheirStatusByHostAndKeepTheirOwnByUrl()
        {
            // Imported without the host check; GetUrls keeps such sites and warns about them.
            int[] ids = TestData.Import(0, "http://a.com/1", "http://www.a.com/2", "http://b.com/");
            Sqlite.UpdateTitle(true);
            Sqlite.InsertHostStatus(new List<string> { "a.com" }, 0);

            Assert.Contains(ids[0], Sqlite.GetDBAll("", -1, true, 0).Select(r => r.id));
            Assert.Equal(new[] { ids[2] }, Sqlite.GetDBAll("", -1, true, 4).Select(r => r.id));

            Sqlite.SetSetting("queue", "urlreg");
            Sqlite.InsertHostStatus(new List<string> { "http://www.a.com/2" }, 1);
            Assert.Equal(new[] { ids[1] }, Sqlite.GetDBAll("", -1, true, 1).Select(r => r.id));
            Assert.Equal(new[] { ids[0], ids[2] }, Sqlite.GetDBAll("", -1, true, 4).Select(r => r.id));
        }

        [Fact]
        public void TemplateOpensWithoutUpgrade()
        {
            Assert.Equal("1", Sqlite.ProjectSettings["report"]);
            Assert.Equal(11, Sqlite.ProjectSettings.Count);
            Assert.Equal(Sqlite.Dlist.Keys.Concat(Enumerable.Range(11, 90).Select(i => "fields" + i)), Sqlite.Dlisteasy.Keys);
            Assert.Equal(new[] { "default", "0", "capcha" }, Sqlite.Dlistzero.Keys);
            Assert.Equal(0L, TestData.Sql(Sqlite.CurrentDirectorProject, "SELECT view FROM data WHERE name='titles'"));
        }

        [Fact]
        public void OlderProjectIsUpgradedOnOpening()
        {
            string old = Sqlite.CurrentDirector + "\\projects\\old.asp";
            File.Copy(Sqlite.CurrentDirectorProject, old);
            // An older file: no taglist, no report_url index, no dropfiles2 but the dropfiles2_count
            // index an earlier upgrade built on dropfiles, its settings still in data.
            TestData.Sql(old, "DROP TABLE taglist; DROP INDEX report_url; DELETE FROM settings;"
                + "DROP TABLE dropfiles2; CREATE INDEX dropfiles2_count ON dropfiles (count);"
                + "INSERT INTO data (name, value, view) VALUES ('catlist', 'Новости', 1), ('pop3_server', 'pop.mail.ru', 1), ('url_short', '', 1);"
                + "UPDATE data SET value='x@y.z' WHERE name='email'; UPDATE data SET value='Телефон' WHERE name='fields12';");
            Sqlite.CurrentDirectorProject = old;

            // After its commit the upgrade calls CheckCountSettings, whose warnings need WPF, which
            // can't load here: the call ends there, and what the upgrade committed is checked.
            Assert.IsType<FileNotFoundException>(Record.Exception(() => Sqlite.GetProjectSettings()));

            Assert.Equal(129L, TestData.Sql(old, "SELECT count(*) FROM sqlite_master WHERE type='index' AND name NOT LIKE 'sqlite_autoindex%'"));
            Assert.Equal(0L, TestData.Sql(old, "SELECT count(*) FROM taglist"));
            Assert.Equal(4L, TestData.Sql(old, "SELECT count(*) FROM sqlite_master WHERE type='index' AND tbl_name='dropfiles2'"));
            Assert.Equal(0L, TestData.Sql(old, "SELECT count(*) FROM data WHERE name IN ('catlist', 'pop3_server', 'url_short')"));
            // Filled values are emptied and shown, the titles lists shown, field labels kept.
            Assert.Equal("", TestData.Sql(old, "SELECT value FROM data WHERE name='email'"));

            // Opened again, the file is not upgraded a second time.
            Sqlite.GetProjectSettings();
            Assert.Equal(new[] { "default", "0", "titles", "descriptions", "descriptions_short", "email", "capcha" }, Sqlite.Dlistzero.Keys);
            Assert.Equal("Телефон", Sqlite.Dlisteasy["fields12"]);
            Assert.Equal(0, Sqlite.ProjectData["fields12"].view);
        }
    }
}
