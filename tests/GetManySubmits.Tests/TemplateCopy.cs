/*
 * Gives each test its own copies of the templates that ship beside the program: setting-def.db
 * (also copied to setting.db, as CheckFileSettings does on a first start), db\default.asd and
 * projects\default.asp, and points Sqlite's paths at them. Sqlite joins its file names with "\\",
 * which on Linux is part of a file name, so the copies are named the way Sqlite asks for them,
 * inside one temporary folder that Dispose removes. GetSetting can warn with a MessageBox, which
 * can't load here, so the settings are read from setting.db's Mains as it reads them. The program
 * runs as the demo: DemoVersion is set as Check_license leaves it without license.dat. Sqlite's
 * state is static, so the tests of this assembly run one after another.
 */
using System;
using System.Data.SQLite;
using System.IO;
using GetManySubmits;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GetManySubmits.Tests
{
    public abstract class TemplateCopy : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "gms-" + Guid.NewGuid().ToString("N"));

        protected TemplateCopy()
        {
            Directory.CreateDirectory(root);
            string templates = Path.Combine(AppContext.BaseDirectory, "templates");
            string dir = Path.Combine(root, "app");
            File.Copy(Path.Combine(templates, "setting-def.db"), dir + "\\setting-def.db");
            File.Copy(Path.Combine(templates, "setting-def.db"), dir + "\\setting.db");
            File.Copy(Path.Combine(templates, "default.asd"), dir + "\\db\\default.asd");
            File.Copy(Path.Combine(templates, "default.asp"), dir + "\\projects\\default.asp");

            Sqlite.CurrentDirector = dir;
            Sqlite.DemoVersion = true;
            Sqlite.GlobalQFilter = false;
            Sqlite.GlobalQFilterList.Clear();
            Sqlite.CurrentDirectorDb = dir + "\\db\\default.asd";
            Sqlite.CurrentDirectorProject = dir + "\\projects\\default.asp";
            Sqlite.GlobalSettings.Clear();
            using (SQLiteConnection con = new("Data Source=" + dir + "\\setting.db; mode=ReadOnly;"))
            {
                con.Open();
                using SQLiteDataReader reader = new SQLiteCommand("SELECT pname, pvalue FROM Mains", con).ExecuteReader();
                while (reader.Read())
                {
                    Sqlite.GlobalSettings.Add(reader.GetString(0), reader.IsDBNull(1) ? "" : reader.GetString(1));
                }
            }
            Sqlite.GetProjectSettings();
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }
    }
}
