/*
 * What the data tests share: adding sites the way the import window saves its list (a DBData per
 * address with the host parsed by Uri, the chosen category and needsmart 1, all in one InsertUrl),
 * and plain SQL on the copied files for what no program method reads back.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;

namespace GetManySubmits.Tests
{
    internal static class TestData
    {
        /// <summary>
        /// Saves the addresses as ImportUrl's save button does and returns the ids they got.
        /// </summary>
        public static int[] Import(int category, params string[] urls)
        {
            int before = Sqlite.GetDBAll().Select(r => r.id).DefaultIfEmpty(0).Max();
            Sqlite.InsertUrl(new ObservableCollection<Sqlite.DBData>(urls.Select(u => new Sqlite.DBData
            {
                urlreg = u,
                host = new Uri(u).Host,
                intidcatalog = category,
                intneedsmart = 1
            })));
            return Sqlite.GetDBAll().Select(r => r.id).Where(id => id > before).OrderBy(id => id).ToArray();
        }

        /// <summary>
        /// Runs SQL on a copied file and returns the first column of the first row, if any.
        /// </summary>
        public static object Sql(string file, string sql)
        {
            using SQLiteConnection con = new("Data Source=" + file + ";");
            con.Open();
            using SQLiteCommand cmd = new(sql, con);
            return cmd.ExecuteScalar();
        }
    }
}
