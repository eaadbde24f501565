/*
 * Tests of setting.db: the program settings, the proxy login given to the proxy alone, the learned
 * field names (iq) as the tabs learn them and the IQ window lists and deletes them, the page
 * filters as the filter windows save, switch and delete them and the tabs read them, the success
 * markers, and the search of the blacklist window.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;

namespace GetManySubmits.Tests
{
    public class SettingsTests : TemplateCopy
    {
        [Fact]
        public void SettingIsStoredTrimmed()
        {
            Sqlite.SetSetting("homepage", " https://ya.ru ");
            Assert.Equal(" https://ya.ru ", Sqlite.GlobalSettings["homepage"]);

            Assert.Equal("https://ya.ru", TestData.Sql(Sqlite.CurrentDirector + "\\setting.db", "SELECT pvalue FROM Mains WHERE pname='homepage'"));
        }

        [Fact]
        public void ProxyLoginGoesOnlyToTheProxysOwnChallenge()
        {
            // The proxy setting is "host:port@login:password"; the tabs, the mailbox and the
            // article preview answer a basic-auth challenge with that login only when the
            // challenge is the proxy's.
            Sqlite.GlobalSettings["proxy"] = "proxy.local:3128@login:password";
            Assert.True(Sqlite.IsProxyChallenge("http://proxy.local:3128/"));
            Assert.False(Sqlite.IsProxyChallenge("https://site.com/admin"));
            Assert.False(Sqlite.IsProxyChallenge("http://proxy.local/"));
        }

        [Fact]
        public void LearnedFieldNamesGiveTheMostFrequentDataKey()
        {
            // A tab learns each field name it filled, URL-encoded as the page sent it.
            Sqlite.SetIQ(new Dictionary<string, string> { { "User%20Name", "firstname" }, { "email_address", "email" } });
            Sqlite.SetIQ(new Dictionary<string, string> { { "user name", "firstname" } });
            Sqlite.SetIQ(new Dictionary<string, string> { { "USER NAME", "lastname" } });

            Assert.Equal("firstname", Sqlite.GetIQ("User+Name"));
            Assert.Equal("email", Sqlite.GetIQ("EMAIL", true));
            Assert.Equal("", Sqlite.GetIQ("phone"));
            List<Sqlite.DBIQ> rows = Sqlite.GetDBIQ().ToList();
            Assert.Equal(new[] { "user name|firstname|2", "email_address|email|1", "user name|lastname|1" }, rows.Select(r => r.input + "|" + r.fields + "|" + r.count));
            Assert.Equal(2, Sqlite.GetDBIQ("", true).Count);

            Sqlite.DelIq(new List<int> { rows[0].id });
            Assert.Equal("lastname", Sqlite.GetIQ("user name"));
        }

        [Fact]
        public void FiltersAreSavedSwitchedAndGatheredByType()
        {
            // filteredit saves a new rule with id 0 and an edited one with its id.
            Save(0, "block", "Ads.com\nb.com\r\n c.com \r\n", 1);
            Save(0, "skip", "skip.com", 0);
            Save(0, "replace", "", 1);
            Save(0, "js", "", 1);
            int start = Sqlite.GlobalFilterHash;

            Sqlite.DBfilters block = Sqlite.GetDBFilters("block").Single();
            Assert.Equal("Блокировка|Активный|ads.com\nb.com\r\n c.com", block.type_string + "|" + block.status_string + "|" + block.urls_string);
            Sqlite.DBfilters skip = Sqlite.GetDBFilters("", 0, 0).Single();
            Assert.Equal("Пропуск|Отключён", skip.type_string + "|" + skip.status_string);

            Sqlite.UpdateGlobalFilters();
            Assert.Equal(new[] { "ads.com", "b.com", "c.com" }, Sqlite.GlobalFiltersBlock.OrderBy(u => u));
            Assert.Empty(Sqlite.GlobalFiltersSkip);
            Assert.Equal("replace", Sqlite.GlobalFiltersReplace.Single().type);
            Assert.Equal("js", Sqlite.GlobalFiltersJS.Single().type);
            Assert.Equal(start + 1, Sqlite.GlobalFilterHash);

            Sqlite.UpdateStatusFilter(new List<int> { skip.id }, 1);
            Save(block.id, "block", "d.com", 0);
            Sqlite.UpdateGlobalFilters();
            Assert.Equal(new[] { "skip.com" }, Sqlite.GlobalFiltersSkip);
            Assert.Empty(Sqlite.GlobalFiltersBlock);
            Assert.Equal("d.com", Sqlite.GetDBFilters("", block.id).Single().urls);

            Sqlite.DelFilter(new List<int> { block.id, skip.id });
            Assert.Equal(new[] { "replace", "js" }, Sqlite.GetDBFilters().Select(f => f.type));
        }

        [Fact]
        public void SuccessMarkersAreStoredAndForgotten()
        {
            // dbediturl registers the marker it saves with a site; the helpok window deletes them.
            Sqlite.InsertHelpOk("спасибо за регистрацию");
            Sqlite.InsertHelpOk("ваш сайт добавлен");
            Sqlite.InsertHelpOk("");
            Assert.Equal(new[] { "ваш сайт добавлен", "спасибо за регистрацию" }, Sqlite.GlobalHelpOk.Order());
            Assert.Equal(2L, TestData.Sql(Sqlite.CurrentDirector + "\\setting.db", "SELECT count(*) FROM helpok"));

            Sqlite.DelHelpOk(new HashSet<string> { "спасибо за регистрацию" });
            Assert.Equal(new[] { "ваш сайт добавлен" }, Sqlite.GlobalHelpOk);
            Assert.Equal("ваш сайт добавлен", TestData.Sql(Sqlite.CurrentDirector + "\\setting.db", "SELECT group_concat(dsc) FROM helpok"));
        }

        [Theory]
        [InlineData("a.com", new[] { "a.com", "aa.com", "A.com.ru" })]
        [InlineData("\"a.com\"", new[] { "a.com" })]
        [InlineData("https://www.A.com/page", new[] { "a.com", "aa.com", "A.com.ru" })]
        public void BlacklistSearchMatchesPartOrWholeEntry(string query, string[] found)
        {
            List<string> list = new() { "a.com", "aa.com", "b.com", "A.com.ru" };

            Assert.Equal(found.Order(), Sqlite.AsParSearch(list, query).Order());
        }

        private static void Save(int id, string type, string urls, int status)
        {
            Sqlite.UpdateFilters(new ObservableCollection<Sqlite.DBfilters>
            {
                new() { id = id, name = "Фильтр " + type, find = "", replace = "", urls = urls.Trim(), status = status, count = 0, type = type }
            });
        }
    }
}
