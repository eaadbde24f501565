-- setting-def.sql: the SQL that the shipped default settings file setting-def.db is made from. The
-- program copies setting-def.db to setting.db on first start and adds its Mains rows missing from
-- an older setting.db. Rebuild (from src/):
--   rm -f setting-def.db && sqlite3 setting-def.db < setting-def.sql

-- Program settings, one row per GlobalSettings key: SetSetting only updates, so every key needs its
-- row here.
CREATE TABLE 'Mains' ('pname' TEXT UNIQUE, 'pvalue' TEXT);

-- Phrases that mark a page as a successful submit (InsertHelpOk, DelHelpOk).
CREATE TABLE 'helpok' ('dsc' TEXT);

-- Blacklisted hosts: one column, DelUrl inserts without a column list.
CREATE TABLE 'blacklist' ('urls' TEXT UNIQUE);

-- Learned field names and the data keys they were filled with; SetIQ counts each pair, the lists
-- address rows by rowid.
CREATE TABLE 'iq' ('input' TEXT, 'fields' TEXT, 'count' INTEGER, UNIQUE('input', 'fields'));

-- Page filters, addressed by rowid. The seven columns CheckCountSettings expects: type and status
-- come last, as its migration of five-column files adds them, with the same two indexes.
CREATE TABLE 'filters' ('name' TEXT, 'find' TEXT, 'replace' TEXT, 'urls' TEXT, 'count' INTEGER, 'type' TEXT, 'status' INTEGER);
CREATE INDEX 'filter_status' ON 'filters' ('status');
CREATE INDEX 'filter_type' ON 'filters' ('type');

INSERT INTO Mains (pname, pvalue) VALUES
-- Files: the sites database in db\, the project in projects\, the browser profile folder
-- (empty: the system one).
('db', 'default.asd'),
('project', 'default.asp'),
('user', ''),
-- Work queue: the dbtable column that tells sites apart (host or urlreg), random order, and the
-- sort column and direction of the queue and the sites list.
('queue', 'host'),
('queue_rand', '0'),
('dbsort', 'id'),
('dbsortdesc', '0'),
-- Category the queue is built from: -1 is the all-categories entry of GetCategors.
('default_category_id', '-1'),
('default_category_name', 'Все категории'),
-- Browser: proxy (host:port[@login:password]) and its list, switches passed to WebView2,
-- permission answer (0 default, 1 allow, 2 deny), start page, tabs, zoom factor, window size
-- (0 as designed, 1 maximized, 2-4 half screen).
('proxy', ''),
('proxy_enable', '0'),
('proxy_list', ''),
('notifications', '1'),
('referrers', '0'),
('permissionstate', '0'),
('homepage', 'about:blank'),
('tabs_count', '1'),
('zoom', '1'),
('window_size', '1'),
('muted', '0'),
('newtab', '1'),
('favicon', '1'),
('filters', '1'),
('urlsug_status', '1'),
('page_loading', '1'),
('next_tab', '0'),
('nofollow', '0'),
-- Filling and submitting: forced mode (0 per site, 1 manual, 2 fill only), form pause in ms,
-- form matching steps (steps 1 to submit_step - 1 are tried), reuse of forms saved on other sites,
-- mouse press on the drop-file icon (0 none, 1 left, 2 right).
('global_smart', '0'),
('pause', '0'),
('submit_step', '6'),
('submit_addglobal', '1'),
('dropfiles_move', '0'),
-- Ids (or names) and classes of submit buttons, one per line; they become regex alternatives.
('submit_button_id', replace('submit|btnSubmit|submitButton|submit_button|submit-button|submitbtn|submit_btn|send|btnSend|sendButton|send_button|register|btnRegister|regsubmit|signup|sign_up|wp-submit|post|save', '|', char(13, 10))),
('submit_button_class', replace('submit|btn-submit|button-submit|submit-button|submit-btn|submitbutton|form-submit|wpcf7-submit|btn-send|send-button|btn-register|register-button|btn-signup|signup-button|button-primary', '|', char(13, 10))),
-- Hints on the page: highlight (0 off, 1 on, 2 also the project categories), its colour and
-- extra words, and the search for success phrases of helpok.
('help_hover', '1'),
('help_color', '#f78eff'),
('help_text', ''),
('helpok', '1'),
-- Hotkeys in the form the windows build them: modifiers joined by " + ", then the key name.
('hotkey_fill', 'F2'),
('hotkey_nexturl', 'F3'),
('hotkey_nexturl_ok', 'F4'),
('hotkey_nexturl_skip', 'F6'),
('hotkey_nexturl_bad', 'F7'),
('hotkey_nexturl_other', 'F8'),
('hotkey_editurl', 'F9'),
('hotkey_homepage', 'Alt + Home'),
('hotkey_nexttab', 'Control + Tab'),
('hotkey_prevtab', 'Control + Shift + Tab'),
-- Mail: check mode (0 once on click, 1 and 3 by timer, 4 links go to the tabs), interval in
-- seconds, counts, delay, and the URL fragments that mark activation links, one per line.
('mail_check_type', '0'),
('mail_check_time', '300'),
('mail_count_check', '1'),
('mail_count_trends', '3'),
('mail_delay_trends', '5'),
('mail_check_urls', replace('activate|activation|confirm|confirmation|verify|verification|validate|validation|register|registration|approve|a=act|act=activate|mode=activate|do=activate|action=activate', '|', char(13, 10))),
-- Site import: include and exclude filters (one per line) and the search API account and queries.
('import_filter_include', ''),
('import_filter_exclude', ''),
('xmlriveruserid', ''),
('xmlriverapikey', ''),
('xmlriverkeywords_google', ''),
('xmlriverkeywords_yandex', '');
