/*
 * Tests of the sites base (db\*.asd) and the lists beside it in setting.db: the import of new
 * sites with its three checks, categories, the blacklist, saved forms, one site edited and moved,
 * the project's tag filter, the quick filter and the work queue, each called in the order the
 * windows call them. The rules they rest on follow: duplicates by host or by urlreg as the queue
 * setting says, and www. and Cyrillic hosts in either spelling.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace GetManySubmits.Tests
{
    public class SitesTests : TemplateCopy
    {
        [Fact]
        public void ImportDropsKnownBlacklistedAndRepeatedSitesThenExportsTheRest()
        {
            TestData.Import(0, "http://old.com/reg");
            Sqlite.DelUrl(null, new List<string> { "bad.com" });

            // ImportToTable: each line gets a scheme, repeats merge, stored addresses go.
            List<string> list = new[] { "old.com/reg", "http://www.bad.com/x", "new.com/a", "new.com/a", "http://NEW.com/b", "https://www.site.org/" }
                .Select(Sqlite.CheckHaveHttp).Distinct().ToList();
            list = Sqlite.CheckUrlList(list);
            Assert.Equal(new[] { "http://www.bad.com/x", "http://new.com/a", "http://NEW.com/b", "https://www.site.org/" }, list);

            // The filter button: blacklist first, then one address per host.
            list = Sqlite.CheckHostList(Sqlite.CheckBlackList(list));
            Assert.Equal(new[] { "http://new.com/a", "https://www.site.org/" }, list);

            TestData.Import(0, list.ToArray());
            List<Sqlite.DBData> rows = Sqlite.GetDBAll().ToList();
            Assert.Equal(new[] { "http://old.com/reg", "http://new.com/a", "https://www.site.org/" }, rows.Select(r => r.urlreg));
            Assert.Equal(new[] { "old.com", "new.com", "site.org" }, rows.Select(r => r.host));
            Assert.All(rows, r => Assert.Equal("Нет категории", r.idcatalog));
        }

        [Fact]
        public void CategoriesAreAddedRenamedAndDeletedWithTheirSitesKept()
        {
            Sqlite.InsertCatalog("Новости");
            int id = Sqlite.GetCategors().Single(c => c.Value == "Новости").Key;
            Sqlite.UpdateNameCatalog(id, "Блоги");
            TestData.Import(id, "http://a.com/");
            TestData.Import(0, "http://b.com/");

            Assert.Equal(new[] { -1, 0, id }, Sqlite.GetCategors(all: true, nocat: true).Keys);
            Assert.Equal("Блоги", Sqlite.GetDBAll(catid: id).Single().idcatalog);

            Sqlite.DeleteCatalog(id);
            Assert.Empty(Sqlite.GetCategors());
            Assert.Equal(new[] { "http://a.com/", "http://b.com/" }, Sqlite.GetDBAll(catid: 0).Select(r => r.urlreg));
        }

        [Fact]
        public void DeletedSitesGoToTheBlacklistByHostAndCanBeTakenOut()
        {
            int[] ids = TestData.Import(0, "http://Example.com/reg", "http://other.com/");
            // dbedit: delete the selected rows and blacklist their hosts.
            Sqlite.DelUrl(new List<int> { ids[0] }, new List<string> { "Example.com" });

            Assert.Equal(new[] { "http://other.com/" }, Sqlite.GetDBAll().Select(r => r.urlreg));
            Assert.Equal(new[] { "example.com" }, Sqlite.GetDBBlack("xam"));
            Assert.Empty(Sqlite.CheckBlackList(new List<string> { "https://www.EXAMPLE.com/page" }));

            Sqlite.DelUrlBlack(new HashSet<string> { "example.com" });
            Assert.Empty(Sqlite.GetDBBlack());
            Assert.Single(Sqlite.CheckBlackList(new List<string> { "https://www.example.com/page" }));
        }

        [Fact]
        public void BlacklistCategoryShowsOnlyBlacklistedSites()
        {
            TestData.Import(0, "http://a.com/", "http://www.b.com/");
            Sqlite.DelUrl(null, new List<string> { "b.com" });

            Assert.Equal(new[] { "http://www.b.com/" }, Sqlite.GetDBAll(catid: -2).Select(r => r.urlreg));
        }

        [Theory]
        [InlineData("пример.рф", "http://xn--e1afmkfd.xn--p1ai/reg")]
        [InlineData("xn--e1afmkfd.xn--p1ai", "http://www.пример.рф/reg")]
        public void BlacklistCatchesCyrillicHostsInEitherSpelling(string blacklisted, string url)
        {
            Sqlite.DelUrl(null, new List<string> { blacklisted });

            Assert.Empty(Sqlite.CheckBlackList(new List<string> { url, "not a url" }));
        }

        [Fact]
        public void DuplicatesAreFoundByHostOrByUrlregAsTheQueueSettingSays()
        {
            int[] ids = TestData.Import(0, "http://www.shop.com/reg", "http://пример.рф/reg");
            List<string> urls = new() { "http://shop.com/other", "http://xn--e1afmkfd.xn--p1ai/reg", "http://x.com/1", "http://www.x.com/2" };

            Assert.Equal(new[] { "http://x.com/1" }, Sqlite.CheckHostList(urls));
            Assert.Equal(1, Sqlite.CheckUrl("http://SHOP.com/new", ids[1]));
            Assert.Equal(0, Sqlite.CheckUrl("http://shop.com/new", ids[0]));
            Assert.Equal(2, Sqlite.CheckUrl("not a url", ids[0]));

            Sqlite.SetSetting("queue", "urlreg");
            Assert.Equal(urls, Sqlite.CheckHostList(urls));
            Assert.Equal(0, Sqlite.CheckUrl("http://shop.com/reg", ids[1]));
            Assert.Equal(1, Sqlite.CheckUrl("http://xn--e1afmkfd.xn--p1ai/reg", ids[0]));
        }

        [Fact]
        public void CyrillicHostIsADuplicateWhateverItsLetterCase()
        {
            TestData.Import(0, "http://Пример.рф/reg");

            Assert.Empty(Sqlite.CheckHostList(new List<string> { "http://пример.рф/other" }));
        }

        [Fact]
        public void SavedFormsFeedTheSharedFormsAndAreForgotten()
        {
            int[] ids = TestData.Import(0, "http://a.com/", "http://b.com/");
            Sqlite.GlobalSmartDB.Clear();
            // A tab saves each sent form as "page>field names" with the sent data as JSON.
            Sqlite.SetSmart(ids[0], new Dictionary<string, string> { { "http://a.com/reg?step=1>loginemail", "{\"login\":\"login\"}" }, { "http://a.com/thanks", "{}" } });

            Assert.Equal(new[] { "Да", "Нет" }, Sqlite.GetDBAll().Select(r => r.xmldsc));
            Sqlite.UpdateGlobalSmartDB();
            // A line with no > in it is passed over.
            Assert.Equal(new[] { "loginemail|{\"login\":\"login\"}" }, Sqlite.GlobalSmartDB["/reg?step=1"]);
            Assert.Single(Sqlite.GlobalSmartDB);

            Sqlite.ClearSmart(new List<int> { ids[0] });
            Assert.Equal("", Sqlite.GetOneUrl(ids[0])[0].xmldsc);
            Assert.Equal(new[] { "Нет", "Нет" }, Sqlite.GetDBAll().Select(r => r.xmldsc));

            // A tab compares a page's field names with the saved ones by similarity.
            Assert.Equal(3, Sqlite.LevenshteinDistance("", "abc"));
            Assert.Equal(1.0, Sqlite.CalculateSimilarity("", ""));
        }

        [Fact]
        public void ProjectTagFilterKeepsSitesWithOrWithoutTheTag()
        {
            int[] ids = TestData.Import(0, "http://a.com/", "http://b.com/", "http://c.com/");
            // A tab tags the site as it writes cash_data.
            Sqlite.AddOneTag(ids[1], "\r\nshop\r\n");
            // The two choices of projectedit's tags_logic combo, saved with the tag as it saves them.
            XNamespace wpf = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            XElement combo = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "projectedit.xaml")).Descendants(wpf + "ComboBox")
                .Single(c => (string)c.Attribute(XName.Get("Name", "http://schemas.microsoft.com/winfx/2006/xaml")) == "tags_logic");
            string[] logic = combo.Elements(wpf + "ComboBoxItem").Select(i => (string)i.Attribute("Content")).ToArray();
            Assert.Equal(2, logic.Length);

            Sqlite.SetProjectTags(new ObservableCollection<Sqlite.DBtags> { new() { tag = "shop", logic = logic[0] } });
            Assert.Equal(new[] { ids[1] }, Sqlite.GetDBAll("", -1, false, 0, false, "1", Sqlite.GetProjectTags()).Select(r => r.id));
            Sqlite.SetProjectTags(new ObservableCollection<Sqlite.DBtags> { new() { tag = "shop", logic = logic[1] } });
            Assert.Equal(new[] { ids[0], ids[2] }, Sqlite.GetDBAll("", -1, false, 0, false, "1", Sqlite.GetProjectTags()).Select(r => r.id));
        }

        [Fact]
        public void SiteIsEditedAndMovedAsTheEditorAndListMenusSaveIt()
        {
            int[] ids = TestData.Import(0, "http://a.com/reg", "http://b.com/reg");
            Sqlite.InsertCatalog("Блоги");
            int cat = Sqlite.GetCategors().Single().Key;

            // dbediturl: the loaded row, changed and written back.
            Sqlite.DBData site = Sqlite.GetOneUrl(ids[0]).Single();
            site.urlreg = "http://new.com/reg";
            site.host = "New.com";
            site.title = "Сайт";
            site.login = "user";
            site.password = "secret";
            site.email = "a@b.c";
            site.tags = "\r\nseo\r\n";
            site.form_pause = 1500;
            site.freemouse = 1;
            site.intidcatalog = cat;
            Sqlite.UpdateOneUrl(new ObservableCollection<Sqlite.DBData> { site });
            Sqlite.DBData saved = Sqlite.GetOneUrl(ids[0]).Single();
            Assert.Equal("http://new.com/reg|new.com|Сайт|user|secret|a@b.c|\r\nseo\r\n|1500|1|" + cat,
                string.Join("|", saved.urlreg, saved.host, saved.title, saved.login, saved.password, saved.email, saved.tags, saved.form_pause, saved.freemouse, saved.intidcatalog));
            Assert.Equal(0, Sqlite.GetOneUrl(ids[1]).Single().intidcatalog);

            // The list menus: to a category, out of every category (-1), to a registration mode.
            Sqlite.UpdateIdCatalog(new List<int> { ids[1] }, cat);
            Assert.Equal(ids, Sqlite.GetDBAll(catid: cat).Select(r => r.id));
            Sqlite.UpdateIdCatalog(new List<int> { ids[0] }, -1);
            Assert.Equal(new[] { ids[0] }, Sqlite.GetDBAll(catid: 0).Select(r => r.id));
            Sqlite.UpdateIdSmart(ids.ToList(), 0);
            Assert.All(ids, id => Assert.Equal(0, Sqlite.GetOneUrl(id).Single().intneedsmart));
        }

        [Fact]
        public void QuickFilterKeepsSitesContainingAnyFragment()
        {
            TestData.Import(0, "http://a.com/shop", "http://b.com/blog", "http://c.com/forum");
            // As the QFilter window leaves it: switched on, one fragment per line.
            Sqlite.GlobalQFilter = true;
            Sqlite.GlobalQFilterList.AddRange(new[] { "sh'op", "forum%" });

            Assert.Equal(new[] { "http://a.com/shop", "http://c.com/forum" }, Sqlite.GetDBAll().Select(r => r.urlreg));
            Assert.Single(Sqlite.GetDBAll("a.com"));

            Sqlite.GlobalQFilter = false;
            Assert.Equal(3, Sqlite.GetDBAll().Count);
        }
    }
}
