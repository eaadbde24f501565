-- projects/default.sql: the SQL that the shipped empty project projects/default.asp is made from; a
-- new project is a copy of it, and its data and settings rows are added to older projects. It holds
-- the whole schema with the 129 named indexes GetProjectSettings expects, so a project made from it
-- is not upgraded on load: GetProjectSettings creates 114 of them, the other 15 index each column of
-- data, settings, host and dropfiles2 (as it does for report and taglist) and the count of titles,
-- descriptions and descriptions_short. Rebuild (from src/projects/):
--   rm -f default.asp && sqlite3 default.asp < default.sql

-- Text lists shown in the project: a row per list. Dlist keys take their label from the program,
-- fields11..fields100 are lists the user names (value), view 1 when the list has entries.
CREATE TABLE 'data' ('name' TEXT, 'value' TEXT, 'view' INTEGER);
CREATE UNIQUE INDEX 'data_name' ON 'data' ('name');
CREATE INDEX 'data_value' ON 'data' ('value');
CREATE INDEX 'data_view' ON 'data' ('view');

-- Project settings by name.
CREATE TABLE 'settings' ('name' TEXT, 'value' TEXT, PRIMARY KEY('name'));
CREATE INDEX 'settings_name' ON 'settings' ('name');
CREATE INDEX 'settings_value' ON 'settings' ('value');

-- Hosts done in this project with their status (typehost 0-3) and date; host is read as bytes.
CREATE TABLE 'host' ('id' INTEGER, 'host' BLOB, 'typehost' INTEGER, 'datereg' TEXT, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'host_id' ON 'host' ('id');
CREATE INDEX 'host_host' ON 'host' ('host');
CREATE INDEX 'host_typehost' ON 'host' ('typehost');
CREATE INDEX 'host_datereg' ON 'host' ('datereg');

-- Report of submitted pages.
CREATE TABLE 'report' ('url' TEXT, 'date' TEXT, 'com' TEXT);
CREATE INDEX 'report_url' ON 'report' ('url');
CREATE INDEX 'report_date' ON 'report' ('date');
CREATE INDEX 'report_com' ON 'report' ('com');

-- Project tags and their logic.
CREATE TABLE 'taglist' ('tag' TEXT, 'logic' TEXT);
CREATE INDEX 'taglist_tag' ON 'taglist' ('tag');
CREATE INDEX 'taglist_logic' ON 'taglist' ('logic');

-- Files put into forms: name, use count, base64 body, MIME type.
CREATE TABLE 'dropfiles2' ('filename' TEXT, 'count' INTEGER, 'body' TEXT, 'type' TEXT);
CREATE INDEX 'dropfiles2_filename' ON 'dropfiles2' ('filename');
CREATE INDEX 'dropfiles2_count' ON 'dropfiles2' ('count' ASC);
CREATE INDEX 'dropfiles2_body' ON 'dropfiles2' ('body');
CREATE INDEX 'dropfiles2_type' ON 'dropfiles2' ('type');

-- Text lists: entries with a use count, handed out least used first.
CREATE TABLE 'url' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'url_count' ON 'url' ('count' ASC);
CREATE TABLE 'titles' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'titles_count' ON 'titles' ('count' ASC);
CREATE TABLE 'descriptions' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'descriptions_count' ON 'descriptions' ('count' ASC);
CREATE TABLE 'descriptions_short' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'descriptions_short_count' ON 'descriptions_short' ('count' ASC);
CREATE TABLE 'keywords' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'keywords_count' ON 'keywords' ('count' ASC);
CREATE TABLE 'keywords_space' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'keywords_space_count' ON 'keywords_space' ('count' ASC);
CREATE TABLE 'companyname' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'companyname_count' ON 'companyname' ('count' ASC);
CREATE TABLE 'firstname' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'firstname_count' ON 'firstname' ('count' ASC);
CREATE TABLE 'lastname' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'lastname_count' ON 'lastname' ('count' ASC);
CREATE TABLE 'email' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'email_count' ON 'email' ('count' ASC);
CREATE TABLE 'login' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'login_count' ON 'login' ('count' ASC);
CREATE TABLE 'password' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'password_count' ON 'password' ('count' ASC);
CREATE TABLE 'tel' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'tel_count' ON 'tel' ('count' ASC);
CREATE TABLE 'fax' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fax_count' ON 'fax' ('count' ASC);
CREATE TABLE 'country' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'country_count' ON 'country' ('count' ASC);
CREATE TABLE 'state' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'state_count' ON 'state' ('count' ASC);
CREATE TABLE 'city' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'city_count' ON 'city' ('count' ASC);
CREATE TABLE 'address' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'address_count' ON 'address' ('count' ASC);
CREATE TABLE 'zip' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'zip_count' ON 'zip' ('count' ASC);
CREATE TABLE 'backurl' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'backurl_count' ON 'backurl' ('count' ASC);
CREATE TABLE 'dropfiles' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'dropfiles_count' ON 'dropfiles' ('count' ASC);
CREATE TABLE 'fields11' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields11_count' ON 'fields11' ('count' ASC);
CREATE TABLE 'fields12' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields12_count' ON 'fields12' ('count' ASC);
CREATE TABLE 'fields13' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields13_count' ON 'fields13' ('count' ASC);
CREATE TABLE 'fields14' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields14_count' ON 'fields14' ('count' ASC);
CREATE TABLE 'fields15' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields15_count' ON 'fields15' ('count' ASC);
CREATE TABLE 'fields16' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields16_count' ON 'fields16' ('count' ASC);
CREATE TABLE 'fields17' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields17_count' ON 'fields17' ('count' ASC);
CREATE TABLE 'fields18' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields18_count' ON 'fields18' ('count' ASC);
CREATE TABLE 'fields19' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields19_count' ON 'fields19' ('count' ASC);
CREATE TABLE 'fields20' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields20_count' ON 'fields20' ('count' ASC);
CREATE TABLE 'fields21' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields21_count' ON 'fields21' ('count' ASC);
CREATE TABLE 'fields22' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields22_count' ON 'fields22' ('count' ASC);
CREATE TABLE 'fields23' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields23_count' ON 'fields23' ('count' ASC);
CREATE TABLE 'fields24' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields24_count' ON 'fields24' ('count' ASC);
CREATE TABLE 'fields25' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields25_count' ON 'fields25' ('count' ASC);
CREATE TABLE 'fields26' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields26_count' ON 'fields26' ('count' ASC);
CREATE TABLE 'fields27' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields27_count' ON 'fields27' ('count' ASC);
CREATE TABLE 'fields28' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields28_count' ON 'fields28' ('count' ASC);
CREATE TABLE 'fields29' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields29_count' ON 'fields29' ('count' ASC);
CREATE TABLE 'fields30' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields30_count' ON 'fields30' ('count' ASC);
CREATE TABLE 'fields31' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields31_count' ON 'fields31' ('count' ASC);
CREATE TABLE 'fields32' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields32_count' ON 'fields32' ('count' ASC);
CREATE TABLE 'fields33' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields33_count' ON 'fields33' ('count' ASC);
CREATE TABLE 'fields34' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields34_count' ON 'fields34' ('count' ASC);
CREATE TABLE 'fields35' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields35_count' ON 'fields35' ('count' ASC);
CREATE TABLE 'fields36' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields36_count' ON 'fields36' ('count' ASC);
CREATE TABLE 'fields37' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields37_count' ON 'fields37' ('count' ASC);
CREATE TABLE 'fields38' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields38_count' ON 'fields38' ('count' ASC);
CREATE TABLE 'fields39' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields39_count' ON 'fields39' ('count' ASC);
CREATE TABLE 'fields40' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields40_count' ON 'fields40' ('count' ASC);
CREATE TABLE 'fields41' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields41_count' ON 'fields41' ('count' ASC);
CREATE TABLE 'fields42' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields42_count' ON 'fields42' ('count' ASC);
CREATE TABLE 'fields43' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields43_count' ON 'fields43' ('count' ASC);
CREATE TABLE 'fields44' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields44_count' ON 'fields44' ('count' ASC);
CREATE TABLE 'fields45' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields45_count' ON 'fields45' ('count' ASC);
CREATE TABLE 'fields46' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields46_count' ON 'fields46' ('count' ASC);
CREATE TABLE 'fields47' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields47_count' ON 'fields47' ('count' ASC);
CREATE TABLE 'fields48' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields48_count' ON 'fields48' ('count' ASC);
CREATE TABLE 'fields49' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields49_count' ON 'fields49' ('count' ASC);
CREATE TABLE 'fields50' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields50_count' ON 'fields50' ('count' ASC);
CREATE TABLE 'fields51' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields51_count' ON 'fields51' ('count' ASC);
CREATE TABLE 'fields52' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields52_count' ON 'fields52' ('count' ASC);
CREATE TABLE 'fields53' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields53_count' ON 'fields53' ('count' ASC);
CREATE TABLE 'fields54' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields54_count' ON 'fields54' ('count' ASC);
CREATE TABLE 'fields55' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields55_count' ON 'fields55' ('count' ASC);
CREATE TABLE 'fields56' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields56_count' ON 'fields56' ('count' ASC);
CREATE TABLE 'fields57' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields57_count' ON 'fields57' ('count' ASC);
CREATE TABLE 'fields58' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields58_count' ON 'fields58' ('count' ASC);
CREATE TABLE 'fields59' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields59_count' ON 'fields59' ('count' ASC);
CREATE TABLE 'fields60' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields60_count' ON 'fields60' ('count' ASC);
CREATE TABLE 'fields61' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields61_count' ON 'fields61' ('count' ASC);
CREATE TABLE 'fields62' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields62_count' ON 'fields62' ('count' ASC);
CREATE TABLE 'fields63' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields63_count' ON 'fields63' ('count' ASC);
CREATE TABLE 'fields64' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields64_count' ON 'fields64' ('count' ASC);
CREATE TABLE 'fields65' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields65_count' ON 'fields65' ('count' ASC);
CREATE TABLE 'fields66' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields66_count' ON 'fields66' ('count' ASC);
CREATE TABLE 'fields67' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields67_count' ON 'fields67' ('count' ASC);
CREATE TABLE 'fields68' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields68_count' ON 'fields68' ('count' ASC);
CREATE TABLE 'fields69' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields69_count' ON 'fields69' ('count' ASC);
CREATE TABLE 'fields70' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields70_count' ON 'fields70' ('count' ASC);
CREATE TABLE 'fields71' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields71_count' ON 'fields71' ('count' ASC);
CREATE TABLE 'fields72' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields72_count' ON 'fields72' ('count' ASC);
CREATE TABLE 'fields73' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields73_count' ON 'fields73' ('count' ASC);
CREATE TABLE 'fields74' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields74_count' ON 'fields74' ('count' ASC);
CREATE TABLE 'fields75' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields75_count' ON 'fields75' ('count' ASC);
CREATE TABLE 'fields76' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields76_count' ON 'fields76' ('count' ASC);
CREATE TABLE 'fields77' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields77_count' ON 'fields77' ('count' ASC);
CREATE TABLE 'fields78' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields78_count' ON 'fields78' ('count' ASC);
CREATE TABLE 'fields79' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields79_count' ON 'fields79' ('count' ASC);
CREATE TABLE 'fields80' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields80_count' ON 'fields80' ('count' ASC);
CREATE TABLE 'fields81' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields81_count' ON 'fields81' ('count' ASC);
CREATE TABLE 'fields82' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields82_count' ON 'fields82' ('count' ASC);
CREATE TABLE 'fields83' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields83_count' ON 'fields83' ('count' ASC);
CREATE TABLE 'fields84' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields84_count' ON 'fields84' ('count' ASC);
CREATE TABLE 'fields85' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields85_count' ON 'fields85' ('count' ASC);
CREATE TABLE 'fields86' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields86_count' ON 'fields86' ('count' ASC);
CREATE TABLE 'fields87' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields87_count' ON 'fields87' ('count' ASC);
CREATE TABLE 'fields88' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields88_count' ON 'fields88' ('count' ASC);
CREATE TABLE 'fields89' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields89_count' ON 'fields89' ('count' ASC);
CREATE TABLE 'fields90' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields90_count' ON 'fields90' ('count' ASC);
CREATE TABLE 'fields91' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields91_count' ON 'fields91' ('count' ASC);
CREATE TABLE 'fields92' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields92_count' ON 'fields92' ('count' ASC);
CREATE TABLE 'fields93' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields93_count' ON 'fields93' ('count' ASC);
CREATE TABLE 'fields94' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields94_count' ON 'fields94' ('count' ASC);
CREATE TABLE 'fields95' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields95_count' ON 'fields95' ('count' ASC);
CREATE TABLE 'fields96' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields96_count' ON 'fields96' ('count' ASC);
CREATE TABLE 'fields97' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields97_count' ON 'fields97' ('count' ASC);
CREATE TABLE 'fields98' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields98_count' ON 'fields98' ('count' ASC);
CREATE TABLE 'fields99' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields99_count' ON 'fields99' ('count' ASC);
CREATE TABLE 'fields100' ('id' INTEGER, 'text' TEXT, 'count' INTEGER, PRIMARY KEY('id' AUTOINCREMENT));
CREATE INDEX 'fields100_count' ON 'fields100' ('count' ASC);

INSERT INTO data (name, value, view) VALUES
('url', '', 0),
('titles', '', 0),
('descriptions', '', 0),
('descriptions_short', '', 0),
('keywords', '', 0),
('keywords_space', '', 0),
('companyname', '', 0),
('firstname', '', 0),
('lastname', '', 0),
('email', '', 0),
('login', '', 0),
('password', '', 0),
('tel', '', 0),
('fax', '', 0),
('country', '', 0),
('state', '', 0),
('city', '', 0),
('address', '', 0),
('zip', '', 0),
('backurl', '', 0),
('dropfiles', '', 0);
WITH RECURSIVE n(i) AS (SELECT 11 UNION ALL SELECT i + 1 FROM n WHERE i < 100)
INSERT INTO data (name, value, view) SELECT 'fields' || i, '', 0 FROM n;

-- Categories to choose in forms and words to avoid (comma lists), report on (1) or off (0), the
-- POP3 mailbox that receives activation mails, tags for all sites (1) or project tags only (0).
INSERT INTO settings (name, value) VALUES
('catlist', ''),
('catlist2', ''),
('stopwords', ''),
('report', '1'),
('pop3_server', ''),
('pop3_port', '110'),
('pop3_login', ''),
('pop3_password', ''),
('pop3_ssl', '0'),
('pop3_clear', '0'),
('tags_global', '0');
