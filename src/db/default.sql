-- db/default.sql: the SQL that the shipped empty sites database db/default.asd is made from; a new
-- sites database is a copy of it. Rebuild (from src/db/):
--   rm -f default.asd && sqlite3 default.asd < default.sql

-- Sites. urlreg, host and the text columns are read as bytes (BLOB, UTF-8 text), the flags as
-- integers; InsertUrl gives only urlreg, host, idcatalog, dateadd and needsmart, the rest take
-- their defaults. login, password, e-mail and tags live in backinfo, comments, urlsubmit and
-- cash_data, the form pause in pimp and the free-mouse flag in webalta_wr. cash_data starts empty,
-- not NULL, so that a tag filter's NOT LIKE keeps the sites that have no tags.
CREATE TABLE 'dbtable' (
	'id' INTEGER PRIMARY KEY,
	'urlreg' BLOB,
	'host' BLOB,
	'title' BLOB,
	'xmldsc' BLOB,
	'backinfo' BLOB,
	'comments' BLOB,
	'cash_data' BLOB DEFAULT '',
	'urlsubmit' BLOB,
	'needsmart' INTEGER NOT NULL DEFAULT 0,
	'idcatalog' INTEGER NOT NULL DEFAULT 0,
	'pimp' INTEGER NOT NULL DEFAULT 0,
	'webalta_wr' INTEGER NOT NULL DEFAULT 0,
	'needcapcha' INTEGER NOT NULL DEFAULT 0,
	'dateadd' TEXT NOT NULL DEFAULT '',
	'smartdataresult' TEXT,
	'url_sug' TEXT
);
-- Lookups by host or urlreg (the queue setting) and by category.
CREATE INDEX 'dbtable_host' ON 'dbtable' ('host');
CREATE INDEX 'dbtable_urlreg' ON 'dbtable' ('urlreg');
CREATE INDEX 'dbtable_idcatalog' ON 'dbtable' ('idcatalog');

-- Categories; ids start at 1, as 0, -1 and -2 are the fixed entries of GetCategors.
CREATE TABLE 'catalog' ('id' INTEGER PRIMARY KEY, 'name' BLOB);
