/*
 * Opens the application's single SQLite database in a roaming app folder and brings its schema up
 * to date from an ordered list of SQL steps. The constructor runs once through a lazy singleton.
 * It creates the folder, then calls OpenDB and DbUpdater.UpdateToCurrentVersion, deleting the file
 * and trying once more if the error text says the file is not a readable database. OpenDB first
 * finishes any pending swap of a side file whose name ends in "ne", then probes the file without
 * the user value. If only the user value opens it, provisioning, account and setting rows are
 * copied into a fresh side file, which replaces the original on the next start.
 */
using System;
using System.IO;
using static Velrovo.IXNERO.Resources.Const;
using Velrovo.Platform.Data;
using Velrovo.Platform.Data.Sqlite;
using Velrovo.Platform.Toolbox;

namespace Velrovo.IXNERO.DataLayer
{
	/// <summary>
	/// Holds one shared IDatabase handle for the process. The constructor is private, so Instance
	/// is the only way in, and all setup work (folder, file, schema, possible migration) runs on
	/// the first read of Instance.
	/// </summary>
	public class AppDb
	{
		/// <summary>
		/// Lazy with a factory defaults to ExecutionAndPublication, so the constructor runs once
		/// even if several threads read Instance at the same time, and an exception it throws is
		/// cached and rethrown on every later read. Deferring construction also matters for static
		/// field order: UPDATE_SCRIPT is declared later and is only initialized after this field,
		/// so an eager new AppDb() here would see UPDATE_SCRIPT as null.
		/// </summary>
		private static readonly Lazy<AppDb> instance =
			new(()=>new AppDb());

		/// <summary>
		/// Full path of the database file, set once in the constructor before OpenDB runs. OpenDB
		/// derives the side file by appending "ne" to this string, so a path P gives Pne in the
		/// same folder.
		/// </summary>
		public readonly string DBFilename;
		/// <summary>
		/// The first read runs the constructor, which does file I/O and may copy data between
		/// files, so it can be slow and can throw.
		/// </summary>
		public static AppDb Instance => instance.Value;
		/// <summary>
		/// Assigned only at the end of OpenDB. After a normal open it is the handle on DBFilename.
		/// Right after a migration it is the handle on the side file, which is the file this
		/// session then reads and writes.
		/// </summary>
		public IDatabase DB { get; private set; }


		/// <summary>
		/// The folder must exist before the file is opened because SQLite creates a missing
		/// database file but not missing parent folders.
		/// </summary>
		private AppDb()
		{
			// appdata/IXNERO
			if (!Directory.Exists(FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME))
				Directory.CreateDirectory(FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME);

			// appdata/IXNERO/AppDb.DB
			DBFilename = Path.Combine(FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME, FilesAndFolders.APPDB_FILENAME);

			// i is tested before it is incremented: 0<2 and 1<2 pass and 2<2 fails, so the body
			// runs at most twice. If both passes fail with the matched message, the loop ends
			// without rethrowing and DB keeps whatever OpenDB last assigned, which is null if
			// OpenDB never reached its end.
			int i = 0;
			while (i++ < 2)
			{
				try
				{
					// OpenDB sets DB, so the updater works on whichever handle OpenDB settled on.
					// After a migration, the side file was already updated inside OpenDB, and this
					// call runs the same script over it again.
					OpenDB(DBFilename);
					// upgrade db to current version
					DbUpdater.UpdateToCurrentVersion(
						DB,
						UPDATE_SCRIPT);
				}
				catch (Exception e)
				{
					// The case is chosen by matching the exception message text, not by an error
					// code. Deleting the file throws away everything stored in it, and the next
					// pass creates a new empty file. Any other exception is rethrown with throw,
					// which keeps the original stack trace, and leaves the constructor and so the
					// Lazy.
					if (e.Message.Contains("file is encrypted or is not a database"))
						File.Delete(DBFilename);      // delete corrupted or outdated database so we use new
					else
						throw;
					// Returns to the loop test, so a second pass happens only if this was the
					// first.
					continue;
				}
				// Reached only when opening and updating both succeed, so a working file costs a
				// single pass.
				break;
			}
		}

		/// <summary>
		/// Ordered schema steps handed to DbUpdater. Later entries depend on objects made by
		/// earlier ones: VW_TEAMVIEW is created, then dropped and recreated twice; CALLHISTORY and
		/// its merge view are dropped and replaced by a new CALLHISTORY plus CALLCONTACT; a unique
		/// index is dropped and rebuilt under the same name without UNIQUE. A step inserted in the
		/// middle would therefore run against a schema that lacks the later changes. One entry
		/// interpolates FilesAndFolders.THEME_PATH into its SQL when the static field is
		/// initialized, so changing that constant changes the text of that step.
		/// </summary>
		private static readonly string[] UPDATE_SCRIPT =
		{
			"CREATE TABLE PROVISIONING (\r\n\t\t\t\tPROVISIONINGID INTEGER PRIMARY KEY AUTOINCREMENT,\r\n\t\t\t\tUUID           TEXT    NOT NULL,\r\n\t\t\t\tSERVER         TEXT    NOT NULL,\r\n\t\t\t\tLASTXML        TEXT    NOT NULL,\r\n\t\t\t\tCHECKSUM       BIGINT  NOT NULL,\r\n\t\t\t\tALIAS          TEXT    NOT NULL,\r\n\t\t\t\tPEPPER         TEXT    NOT NULL,\r\n\t\t\t\tSALT           TEXT    NOT NULL,\r\n\t\t\t\tHOTDESKINGID   TEXT,\r\n\t\t\t\tAUTOCONNECT    INTEGER NOT NULL DEFAULT (1),\r\n\t\t\t\tCREATED        BIGINT  NOT NULL,\r\n\t\t\t\tMODIFIED       BIGINT  NOT NULL,\r\n\t\t\t\tVALID          INTEGER NOT NULL DEFAULT (1) \r\n\t\t\t);",
			"CREATE TABLE ACCOUNT_TYPE (\r\n\t\t\t\tACCOUNT_TYPEID INTEGER PRIMARY KEY AUTOINCREMENT,\r\n\t\t\t\tNAME           TEXT    NOT NULL,\r\n\t\t\t\tCREATED        BIGINT  NOT NULL,\r\n\t\t\t\tMODIFIED       BIGINT  NOT NULL,\r\n\t\t\t\tVALID          INTEGER NOT NULL DEFAULT (1) \r\n\t\t\t);",
			"CREATE TABLE TRANSPORT_TYPE (\r\n\t\t\t\tTRANSPORT_TYPEID INTEGER PRIMARY KEY AUTOINCREMENT,\r\n\t\t\t\tNAME             TEXT    NOT NULL,\r\n\t\t\t\tCREATED          BIGINT  NOT NULL,\r\n\t\t\t\tMODIFIED         BIGINT  NOT NULL,\r\n\t\t\t\tVALID            INTEGER NOT NULL DEFAULT (1) \r\n\t\t\t);",
			"CREATE TABLE ACCOUNT (\r\n\t\t\t\tACCOUNTID        INTEGER PRIMARY KEY AUTOINCREMENT,\r\n\t\t\t\tACCOUNT_TYPEID   INTEGER REFERENCES ACCOUNT_TYPE (ACCOUNT_TYPEID) NOT NULL,\r\n\t\t\t\tPROVISIONINGID   INTEGER REFERENCES PROVISIONING (PROVISIONINGID) NOT NULL,\r\n\t\t\t\tALIAS            TEXT    NOT NULL,\r\n\t\t\t\tUSERNAME         TEXT    NOT NULL,\r\n\t\t\t\tPASSWORD         TEXT    NOT NULL,\r\n\t\t\t\tSERVER           TEXT    NOT NULL,\r\n\t\t\t\tREALM            TEXT    NOT NULL,\r\n\t\t\t\tPORT             INTEGER NOT NULL,\r\n\t\t\t\tSSLPORT          INTEGER NOT NULL DEFAULT (0),\r\n\t\t\t\tTRANSPORT_TYPEID INTEGER REFERENCES TRANSPORT_TYPE (TRANSPORT_TYPEID) NOT NULL,\r\n\t\t\t\tPHONENUMBER      TEXT    NOT NULL,\r\n\t\t\t\tVOICEBOXNUMBER   TEXT    NOT NULL,\r\n\t\t\t\tAUTOCONNECT      INTEGER NOT NULL,\r\n\t\t\t\tPROVISIONED      INTEGER NOT NULL,\r\n\t\t\t\tVOICEBOXDEFLECT  TEXT    NOT NULL,\r\n\t\t\t\tDEFAULTOUT       INTEGER NOT NULL,\r\n\t\t\t\tMOBILENUMBER     INTEGER NOT NULL,\r\n\t\t\t\tCREATED          BIGINT  NOT NULL,\r\n\t\t\t\tMODIFIED         BIGINT  NOT NULL,\r\n\t\t\t\tVALID            INTEGER NOT NULL DEFAULT (1) \r\n\t\t\t);",
			"CREATE TABLE CALLHISTORY (\r\n\t\t\t\tCALLHISTORYID          INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n\t\t\t\tCALLID                 TEXT    NOT NULL,\r\n\t\t\t\tSOURCENAME             TEXT    NOT NULL,\r\n\t\t\t\tSOURCENUMBER           TEXT    NOT NULL,\r\n\t\t\t\tACCINSOURCE            INTEGER NOT NULL,\r\n\t\t\t\tPERSINSOURCE           INTEGER NOT NULL,\r\n\t\t\t\tSOURCEMERGECALLID      TEXT    NOT NULL,\r\n\t\t\t\tFIRSTTARGETNAME        TEXT    NOT NULL,\r\n\t\t\t\tFIRSTTARGETNUMBER      TEXT    NOT NULL,\r\n\t\t\t\tACCINFIRSTTARGET       INTEGER NOT NULL,\r\n\t\t\t\tPERSINFIRSTTARGET      INTEGER NOT NULL,\r\n\t\t\t\tFIRSTTARGETMERGECALLID TEXT    NOT NULL,\r\n\t\t\t\tLASTTARGETNAME         TEXT    NOT NULL,\r\n\t\t\t\tLASTTARGETNUMBER       TEXT    NOT NULL,\r\n\t\t\t\tACCINLASTTARGET        INTEGER NOT NULL,\r\n\t\t\t\tPERSINLASTTARGET       INTEGER NOT NULL,\r\n\t\t\t\tLASTTARGETMERGECALLID  TEXT    NOT NULL,\r\n\t\t\t\tSTARTTIME              TEXT    NOT NULL,\r\n\t\t\t\tRINGSEC                INTEGER NOT NULL,\r\n\t\t\t\tTALKSEC                INTEGER NOT NULL,\r\n\t\t\t\tANSWERINGMACHINESEC    INTEGER NOT NULL,\r\n\t\t\t\tSTATE                  INTEGER NOT NULL,\r\n\t\t\t\tENDTIME                TEXT    NOT NULL,\r\n\t\t\t\tACCOUNTID              INTEGER NOT NULL,\r\n\t\t\t\tSTARTTIME_TS           BIGINT  NOT NULL,\r\n\t\t\t\tENDTIME_TS             BIGINT  NOT NULL,\r\n\t\t\t\tCREATED                BIGINT  NOT NULL DEFAULT (0),\r\n\t\t\t\tMODIFIED               BIGINT  NOT NULL DEFAULT (0),\r\n\t\t\t\tVALID                  INTEGER NOT NULL DEFAULT (1),\r\n\t\t\t\tPERSONID               BIGINT,\r\n\t\t\t\tCOMPANY                TEXT    NOT NULL DEFAULT ''\r\n\t\t\t);",
			"CREATE INDEX IX_CALLHISTORY_ENDTIME ON CALLHISTORY (ENDTIME_TS);",
			"CREATE INDEX IX_CALLHISTORY_MISSED ON CALLHISTORY (ACCINSOURCE,PERSINSOURCE,STATE,VALID);",
			"CREATE UNIQUE INDEX UIX_CALLHISTORY_ACCOUNTID_CALLID ON CALLHISTORY (ACCOUNTID,CALLID);",
			"CREATE TABLE SETTING (\r\n\t\t\t\tSETTINGID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n\t\t\t\tPROVISIONINGID   INTEGER REFERENCES PROVISIONING (PROVISIONINGID),\r\n\t\t\t\tNAME      TEXT    NOT NULL,\r\n\t\t\t\tVALUE     TEXT,\r\n\t\t\t\tCREATED   BIGINT  NOT NULL DEFAULT (0),\r\n\t\t\t\tMODIFIED  BIGINT  NOT NULL DEFAULT (0),\r\n\t\t\t\tVALID     INTEGER NOT NULL DEFAULT (1) \r\n\t\t\t);",
			"CREATE TABLE TEAMVIEW_GROUP (\r\n\t\t\t\tTEAMVIEW_GROUPID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n\t\t\t\tACCOUNTID        INTEGER REFERENCES ACCOUNT (ACCOUNTID) NOT NULL,\r\n\t\t\t\tNAME             TEXT    NOT NULL,\r\n\t\t\t\tVIEWSTATE        INTEGER NOT NULL,\r\n\t\t\t\tCREATED          BIGINT  NOT NULL,\r\n\t\t\t\tMODIFIED         BIGINT  NOT NULL,\r\n\t\t\t\tVALID            INTEGER NOT NULL DEFAULT (1) \r\n\t\t\t);",
			"CREATE TABLE TEAMVIEW (\r\n\t\t\t\tTEAMVIEWID     INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n\t\t\t\tACCOUNTID      INTEGER REFERENCES ACCOUNT (ACCOUNTID) NOT NULL,\r\n\t\t\t\tPERSONID       INTEGER NOT NULL,\r\n\t\t\t\tGENDER         TEXT    NOT NULL,\r\n\t\t\t\tTITLE          TEXT    NOT NULL,\r\n\t\t\t\tABBREVIATION   TEXT    NOT NULL,\r\n\t\t\t\tFIRSTNAME      TEXT    NOT NULL,\r\n\t\t\t\tLASTNAME       TEXT    NOT NULL,\r\n\t\t\t\tBIRTHDAY       BIGINT  NOT NULL,\r\n\t\t\t\tINTERNALNUMBER TEXT    NOT NULL,\r\n\t\t\t\tEXTERNALNUMBER TEXT    NOT NULL,\r\n\t\t\t\tFAXNUMBER      TEXT    NOT NULL,\r\n\t\t\t\tMAIL           TEXT    NOT NULL,\r\n\t\t\t\tAVATAR         TEXT    NOT NULL,\r\n\t\t\t\tCHATID         TEXT    NOT NULL,\r\n\t\t\t\tCHATDOMAIN     TEXT    NOT NULL,\r\n\t\t\t\tGROUPS         TEXT    NOT NULL,\r\n\t\t\t\tEMPLOYEE       INTEGER NOT NULL,\r\n\t\t\t\tCOMPANYNUMBER  TEXT    NOT NULL,\r\n\t\t\t\tCOMPANYNAME    TEXT    NOT NULL,\r\n\t\t\t\tFAVORITE       INTEGER NOT NULL,\r\n\t\t\t\tAVATARIMAGE    BLOB,\r\n\t\t\t\tMOBILENUMBER   TEXT    NOT NULL,\r\n\t\t\t\tLOCATION       TEXT    NOT NULL,\r\n\t\t\t\tCREATED        BIGINT  NOT NULL,\r\n\t\t\t\tMODIFIED       BIGINT  NOT NULL,\r\n\t\t\t\tVALID          INTEGER NOT NULL DEFAULT (1) \r\n\t\t\t);",
			"CREATE TABLE TEAMVIEW__TEAMVIEW_GROUP (\r\n\t\t\t\tTEAMVIEW__TEAMVIEW_GROUPID INTEGER PRIMARY KEY,\r\n\t\t\t\tTEAMVIEWID                 INTEGER REFERENCES TEAMVIEW (TEAMVIEWID) NOT NULL,\r\n\t\t\t\tTEAMVIEW_GROUPID           INTEGER NOT NULL REFERENCES ACCOUNT,\r\n\t\t\t\tCREATED                    BIGINT  NOT NULL,\r\n\t\t\t\tMODIFIED                   BIGINT  NOT NULL,\r\n\t\t\t\tVALID                      INTEGER NOT NULL DEFAULT (1) \r\n\t\t\t);",
			"CREATE VIEW VW_CALLHISTORY_MERGE AS\r\n\t\t\t\tSELECT H1.CALLHISTORYID,\r\n\t\t\t\t\t   H1.CALLID,\r\n\t\t\t\t\t   CASE WHEN H1.SOURCEMERGECALLID != '' THEN H1.SOURCEMERGECALLID WHEN H1.FIRSTTARGETMERGECALLID != '' THEN H1.FIRSTTARGETMERGECALLID WHEN H1.LASTTARGETMERGECALLID != '' THEN H1.LASTTARGETMERGECALLID ELSE '' END AS MERGEDWITH,\r\n\t\t\t\t\t   H1.SOURCENAME,\r\n\t\t\t\t\t   H1.SOURCENUMBER,\r\n\t\t\t\t\t   H1.FIRSTTARGETNAME,\r\n\t\t\t\t\t   H1.FIRSTTARGETNUMBER,\r\n\t\t\t\t\t   H1.LASTTARGETNAME,\r\n\t\t\t\t\t   H1.LASTTARGETNUMBER,\r\n\t\t\t\t\t   H1.STARTTIME_TS,\r\n\t\t\t\t\t   H2.SOURCENAME AS MERGED_SOURCENAME,\r\n\t\t\t\t\t   H2.SOURCENUMBER AS MERGED_SOURCENUMBER,\r\n\t\t\t\t\t   H2.FIRSTTARGETNAME AS MERGED_FIRSTTARGETNAME,\r\n\t\t\t\t\t   H2.FIRSTTARGETNUMBER AS MERGED_FIRSTTARGETNUMBER,\r\n\t\t\t\t\t   H2.LASTTARGETNAME AS MERGED_LASTTARGETNAME,\r\n\t\t\t\t\t   H2.LASTTARGETNUMBER AS MERGED_LASTTARGETNUMBER,\r\n\t\t\t\t\t   H2.STARTTIME_TS AS MERGED_STARTTIME_TS\r\n\t\t\t\t  FROM CALLHISTORY H1\r\n\t\t\t\t\t   INNER JOIN\r\n\t\t\t\t\t   CALLHISTORY H2 ON H2.CALLID = CASE WHEN H1.SOURCEMERGECALLID != '' THEN H1.SOURCEMERGECALLID WHEN H1.FIRSTTARGETMERGECALLID != '' THEN H1.FIRSTTARGETMERGECALLID WHEN H1.LASTTARGETMERGECALLID != '' THEN H1.LASTTARGETMERGECALLID ELSE '' END\r\n\t\t\t\t WHERE H1.VALID = 1 AND \r\n\t\t\t\t\t   H2.VALID = 1 AND \r\n\t\t\t\t\t   (H1.SOURCEMERGECALLID != '' OR \r\n\t\t\t\t\t\tH1.FIRSTTARGETMERGECALLID != '' OR \r\n\t\t\t\t\t\tH1.LASTTARGETMERGECALLID != ''\r\n\t\t\t);",
			"CREATE VIEW VW_TEAMVIEW AS\r\n\t\t\t\tSELECT TV.TEAMVIEWID,\r\n\t\t\t\t\t   TV.ACCOUNTID,\r\n\t\t\t\t\t   TV.PERSONID,\r\n\t\t\t\t\t   TV.GENDER,\r\n\t\t\t\t\t   TV.TITLE,\r\n\t\t\t\t\t   TV.ABBREVIATION,\r\n\t\t\t\t\t   TV.FIRSTNAME,\r\n\t\t\t\t\t   TV.LASTNAME,\r\n\t\t\t\t\t   TV.BIRTHDAY,\r\n\t\t\t\t\t   TV.INTERNALNUMBER,\r\n\t\t\t\t\t   TV.EXTERNALNUMBER,\r\n\t\t\t\t\t   TV.FAXNUMBER,\r\n\t\t\t\t\t   TV.MAIL,\r\n\t\t\t\t\t   TV.AVATAR,\r\n\t\t\t\t\t   TV.CHATID,\r\n\t\t\t\t\t   TV.CHATDOMAIN,\r\n\t\t\t\t\t   TV.GROUPS,\r\n\t\t\t\t\t   TV.VALID,\r\n\t\t\t\t\t   TV.EMPLOYEE,\r\n\t\t\t\t\t   TV.COMPANYNUMBER,\r\n\t\t\t\t\t   TV.COMPANYNAME,\r\n\t\t\t\t\t   TV.FAVORITE,\r\n\t\t\t\t\t   TV.AVATARIMAGE,\r\n\t\t\t\t\t   TV.MOBILENUMBER,\r\n\t\t\t\t\t   TV.LOCATION,\r\n\t\t\t\t\t   GR.TEAMVIEW_GROUPID,\r\n\t\t\t\t\t   GR.NAME GROUPNAME\r\n\t\t\t\t  FROM TEAMVIEW TV\r\n\t\t\t\t\t   INNER JOIN\r\n\t\t\t\t\t   TEAMVIEW__TEAMVIEW_GROUP TTG ON TTG.TEAMVIEWID = TV.TEAMVIEWID\r\n\t\t\t\t\t   INNER JOIN\r\n\t\t\t\t\t   TEAMVIEW_GROUP GR ON GR.TEAMVIEW_GROUPID = TTG.TEAMVIEW_GROUPID\r\n\t\t\t\t WHERE TV.VALID = 1 AND \r\n\t\t\t\t\t   TV.EMPLOYEE = 1 AND \r\n\t\t\t\t\t   [REPLACE](TV.EXTERNALNUMBER, ' ', '') NOT IN (\r\n\t\t\t\t\t\t   SELECT [REPLACE](PHONENUMBER, ' ', '') \r\n\t\t\t\t\t\t\t FROM ACCOUNT a\r\n\t\t\t\t\t\t\tWHERE PHONENUMBER IS NOT NULL AND \r\n\t\t\t\t\t\t\t\t  PHONENUMBER != '' AND \r\n\t\t\t\t\t\t\t\t  a.ACCOUNTID = TV.ACCOUNTID\r\n\t\t\t);",
			"INSERT INTO ACCOUNT_TYPE(VALID,MODIFIED,CREATED,NAME,ACCOUNT_TYPEID) VALUES(1,0,0,'SIP',1),(1,0,0,'XMPP',2),(1,0,0,'LDAP',3);",
			"INSERT INTO TRANSPORT_TYPE(VALID,MODIFIED,CREATED,NAME,TRANSPORT_TYPEID) VALUES(1,0,0,'TCP',1),(1,0,0,'UDP',2),(1,0,0,'TLS',3);",
			"CREATE TABLE OUTLOOKCACHE (\r\n\t\t\t\tOUTLOOKCACHEID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n\t\t\t\tENTRYID        TEXT    NOT NULL,\r\n\t\t\t\tFIRSTNAME      TEXT    NOT NULL,\r\n\t\t\t\tLASTNAME       TEXT    NOT NULL,\r\n\t\t\t\tFULLNAME       TEXT    NOT NULL,\r\n\t\t\t\tCOMPANYNAME    TEXT    NOT NULL,\r\n\t\t\t\tEMAIL          TEXT    NOT NULL,\r\n\t\t\t\tCITY           TEXT    NOT NULL,\r\n\t\t\t\tSTREET         TEXT    NOT NULL,\r\n\t\t\t\tZIP            TEXT    NOT NULL,\r\n\t\t\t\tFOLDERNAME     TEXT    NOT NULL,\r\n\t\t\t\tIMAGE          BLOB,\r\n\t\t\t\tCREATED        BIGINT  NOT NULL DEFAULT (0),\r\n\t\t\t\tMODIFIED       BIGINT  NOT NULL DEFAULT (0),\r\n\t\t\t\tVALID          INTEGER NOT NULL DEFAULT (1) \r\n\t\t\t);",
			"CREATE TABLE OUTLOOKCACHE_NUMBER (\r\n\t\t\t\tOUTLOOKCACHE_NUMBERID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n\t\t\t\tOUTLOOKCACHEID        INTEGER REFERENCES OUTLOOKCACHE (OUTLOOKCACHEID) NOT NULL,\r\n\t\t\t\tDISPLAYNAME           TEXT    NOT NULL,\r\n\t\t\t\tNUMBER                TEXT    NOT NULL,\r\n\t\t\t\tCREATED               BIGINT  NOT NULL DEFAULT (0),\r\n\t\t\t\tMODIFIED              BIGINT  DEFAULT (0) NOT NULL,\r\n\t\t\t\tVALID                 INTEGER DEFAULT (1) NOT NULL\r\n\t\t\t);",
			"\r\n\t\t\t DELETE FROM OUTLOOKCACHE_NUMBER;\r\n\t\t\t DELETE FROM OUTLOOKCACHE;\r\n\t\t\t",
			"DROP INDEX UIX_CALLHISTORY_ACCOUNTID_CALLID;\r\n\t\t\t   CREATE INDEX UIX_CALLHISTORY_ACCOUNTID_CALLID ON CALLHISTORY (ACCOUNTID,CALLID);",
			"CREATE TABLE USEDLINKS (\r\n\t\t\t\tUSEDLINKSID          INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n\t\t\t\tLINK                 TEXT    NOT NULL,\r\n\t\t\t\tCREATED        BIGINT  NOT NULL,\r\n\t\t\t\tMODIFIED       BIGINT  NOT NULL,\r\n\t\t\t\tVALID          INTEGER NOT NULL DEFAULT (1));",
			$"DELETE FROM SETTING WHERE NAME IS '{FilesAndFolders.THEME_PATH}';",
			"ALTER TABLE OUTLOOKCACHE_NUMBER ADD COLUMN DISPLAYNUMBER NOT NULL DEFAULT '';\r\n\t\t\t   DELETE FROM OUTLOOKCACHE_NUMBER;",
			"DROP VIEW VW_TEAMVIEW;\r\n\t\t\t\tCREATE VIEW VW_TEAMVIEW AS\r\n\t\t\t\tSELECT TV.TEAMVIEWID,\r\n\t\t\t\t\t   TV.ACCOUNTID,\r\n\t\t\t\t\t   TV.PERSONID,\r\n\t\t\t\t\t   TV.GENDER,\r\n\t\t\t\t\t   TV.TITLE,\r\n\t\t\t\t\t   TV.ABBREVIATION,\r\n\t\t\t\t\t   TV.FIRSTNAME,\r\n\t\t\t\t\t   TV.LASTNAME,\r\n\t\t\t\t\t   TV.BIRTHDAY,\r\n\t\t\t\t\t   TV.INTERNALNUMBER,\r\n\t\t\t\t\t   TV.EXTERNALNUMBER,\r\n\t\t\t\t\t   TV.FAXNUMBER,\r\n\t\t\t\t\t   TV.MAIL,\r\n\t\t\t\t\t   TV.AVATAR,\r\n\t\t\t\t\t   TV.CHATID,\r\n\t\t\t\t\t   TV.CHATDOMAIN,\r\n\t\t\t\t\t   TV.GROUPS,\r\n\t\t\t\t\t   TV.VALID,\r\n\t\t\t\t\t   TV.EMPLOYEE,\r\n\t\t\t\t\t   TV.COMPANYNUMBER,\r\n\t\t\t\t\t   TV.COMPANYNAME,\r\n\t\t\t\t\t   TV.FAVORITE,\r\n\t\t\t\t\t   TV.AVATARIMAGE,\r\n\t\t\t\t\t   TV.MOBILENUMBER,\r\n\t\t\t\t\t   TV.LOCATION,\r\n\t\t\t\t\t   GR.TEAMVIEW_GROUPID,\r\n\t\t\t\t\t   GR.NAME GROUPNAME\r\n\t\t\t\t  FROM TEAMVIEW TV\r\n\t\t\t\t\t   INNER JOIN\r\n\t\t\t\t\t   TEAMVIEW__TEAMVIEW_GROUP TTG ON TTG.TEAMVIEWID = TV.TEAMVIEWID\r\n\t\t\t\t\t   INNER JOIN\r\n\t\t\t\t\t   TEAMVIEW_GROUP GR ON GR.TEAMVIEW_GROUPID = TTG.TEAMVIEW_GROUPID\r\n\t\t\t\t WHERE \r\n\t\t\t\t\t   [REPLACE](TV.EXTERNALNUMBER, ' ', '') NOT IN (\r\n\t\t\t\t\t\t   SELECT [REPLACE](PHONENUMBER, ' ', '') \r\n\t\t\t\t\t\t\t FROM ACCOUNT a\r\n\t\t\t\t\t\t\tWHERE PHONENUMBER IS NOT NULL AND \r\n\t\t\t\t\t\t\t\t  PHONENUMBER != '' AND \r\n\t\t\t\t\t\t\t\t  a.ACCOUNTID = TV.ACCOUNTID\r\n\t\t\t);",
			"ALTER TABLE TEAMVIEW ADD COLUMN VISIBLE INTEGER NOT NULL DEFAULT 1;\r\n\t\t\t\tDROP VIEW VW_TEAMVIEW;\r\n\t\t\t\tCREATE VIEW VW_TEAMVIEW AS\r\n\t\t\t\tSELECT TV.TEAMVIEWID,\r\n\t\t\t\t\t   TV.ACCOUNTID,\r\n\t\t\t\t\t   TV.PERSONID,\r\n\t\t\t\t\t   TV.GENDER,\r\n\t\t\t\t\t   TV.TITLE,\r\n\t\t\t\t\t   TV.ABBREVIATION,\r\n\t\t\t\t\t   TV.FIRSTNAME,\r\n\t\t\t\t\t   TV.LASTNAME,\r\n\t\t\t\t\t   TV.BIRTHDAY,\r\n\t\t\t\t\t   TV.INTERNALNUMBER,\r\n\t\t\t\t\t   TV.EXTERNALNUMBER,\r\n\t\t\t\t\t   TV.FAXNUMBER,\r\n\t\t\t\t\t   TV.MAIL,\r\n\t\t\t\t\t   TV.AVATAR,\r\n\t\t\t\t\t   TV.CHATID,\r\n\t\t\t\t\t   TV.CHATDOMAIN,\r\n\t\t\t\t\t   TV.GROUPS,\r\n\t\t\t\t\t   TV.VALID,\r\n\t\t\t\t\t   TV.EMPLOYEE,\r\n\t\t\t\t\t   TV.COMPANYNUMBER,\r\n\t\t\t\t\t   TV.COMPANYNAME,\r\n\t\t\t\t\t   TV.FAVORITE,\r\n\t\t\t\t\t   TV.AVATARIMAGE,\r\n\t\t\t\t\t   TV.MOBILENUMBER,\r\n\t\t\t\t\t   TV.LOCATION,\r\n\t\t\t\t\t   GR.TEAMVIEW_GROUPID,\r\n\t\t\t\t\t   GR.NAME GROUPNAME,\r\n\t\t\t\t\t   TV.VISIBLE\r\n\t\t\t\t  FROM TEAMVIEW TV\r\n\t\t\t\t\t   INNER JOIN\r\n\t\t\t\t\t   TEAMVIEW__TEAMVIEW_GROUP TTG ON TTG.TEAMVIEWID = TV.TEAMVIEWID\r\n\t\t\t\t\t   INNER JOIN\r\n\t\t\t\t\t   TEAMVIEW_GROUP GR ON GR.TEAMVIEW_GROUPID = TTG.TEAMVIEW_GROUPID\r\n\t\t\t\t WHERE \r\n\t\t\t\t\t   [REPLACE](TV.EXTERNALNUMBER, ' ', '') NOT IN (\r\n\t\t\t\t\t\t   SELECT [REPLACE](PHONENUMBER, ' ', '') \r\n\t\t\t\t\t\t\t FROM ACCOUNT a\r\n\t\t\t\t\t\t\tWHERE PHONENUMBER IS NOT NULL AND \r\n\t\t\t\t\t\t\t\t  PHONENUMBER != '' AND \r\n\t\t\t\t\t\t\t\t  a.ACCOUNTID = TV.ACCOUNTID\r\n\t\t\t\t\r\n\t\t\t\t);",
			"ALTER TABLE SETTING ADD COLUMN SERVERVALUE STRING;\r\n\t\t\t   ALTER TABLE SETTING ADD COLUMN SERVERDEFAULT STRING;\r\n\t\t\t   UPDATE SETTING SET NAME = LOWER(NAME);",
			"DROP VIEW VW_CALLHISTORY_MERGE;\r\n\t\t\t  DROP TABLE CALLHISTORY;\r\n\t\t\t  CREATE TABLE CALLHISTORY (\r\n\t\t\t\tCALLHISTORYID\tINTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n\t\t\t\tCALLID\t\t\tTEXT    NOT NULL,\r\n\t\t\t\tOTHERCALLIDS\tTEXT,\r\n\t\t\t\tSTARTTIME_TS\tBIGINT  NOT NULL,\r\n\t\t\t\tENDTIME_TS\t\tBIGINT  NOT NULL,\r\n\t\t\t\tDURATIONSECONDS\tINTEGER\tNOT NULL,\r\n\t\t\t\tENDSTATUS\t\tTEXT\tNOT NULL,\r\n\t\t\t\tROUTENAME\t\tTEXT\tNOT NULL,\r\n\t\t\t\tCREATED\t\t\tBIGINT  NOT NULL,\r\n\t\t\t\tMODIFIED\t\tBIGINT  NOT NULL,\r\n\t\t\t\tVALID\t\t\tINTEGER NOT NULL DEFAULT (1));\r\n\t\t\tCREATE TABLE CALLCONTACT (\r\n\t\t\t\tCALLCONTACTID\tINTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n\t\t\t\tCALLHISTORYID\tINTEGER REFERENCES CALLHISTORY (CALLHISTORYID) NOT NULL,\r\n\t\t\t\tPHONENUMBER\t\tTEXT\tNOT NULL,\r\n\t\t\t\tNAME\t\t\tTEXT,\r\n\t\t\t\tFIRSTNAME\t\tTEXT,\r\n\t\t\t\tCOMPANY\t\t\tTEXT,\r\n\t\t\t\tAVATAR\t\t\tBLOB,\r\n\t\t\t\tISINCOMING\t\tINTEGER\tNOT NULL,\r\n\t\t\t\tCROWNID\t\t\tINTEGER,\r\n\t\t\t\tJID\t\t\t\tTEXT,\r\n\t\t\t\tCREATED\t\t\tBIGINT  NOT NULL,\r\n\t\t\t\tMODIFIED\t\tBIGINT  NOT NULL,\r\n\t\t\t\tVALID\t\t\tINTEGER NOT NULL DEFAULT (1));",
			"ALTER TABLE PROVISIONING ADD COLUMN PERSONID INTEGER;",
			"CREATE TABLE DNDMESSAGE (\r\n\t\t\t\tDNDMESSAGEID\tINTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n\t\t\t\tTEXT\t\t\tTEXT\tNOT NULL,\r\n\t\t\t\tCREATED\t\t\tBIGINT  NOT NULL,\r\n\t\t\t\tMODIFIED\t\tBIGINT  NOT NULL,\r\n\t\t\t\tVALID\t\t\tINTEGER NOT NULL DEFAULT (1));",
			"ALTER TABLE CALLCONTACT ADD COLUMN CRMURI TEXT;",
			"ALTER TABLE CALLHISTORY ADD COLUMN HASNOTES INT NOT NULL DEFAULT (0);",
			"ALTER TABLE CALLHISTORY ADD COLUMN DEVICEID TEXT;\r\n\t\t\t  ALTER TABLE CALLHISTORY ADD COLUMN VOICEBOXMESSAGEID INTEGER;\r\n\t\t\t  ALTER TABLE CALLHISTORY ADD COLUMN VOICEMESSAGEDISKLOCATION TEXT;\r\n\t\t\t  ALTER TABLE CALLHISTORY ADD COLUMN VOICEMESSAGEPLAYED INTEGER NOT NULL DEFAULT (0);",
			"ALTER TABLE CALLHISTORY ADD COLUMN ISOWNROUTE INTEGER NOT NULL DEFAULT (0);"
		};


		/// <summary>
		/// Chooses the handle for DB in three stages: finish a pending side-file swap, try opening
		/// without the user value, and, only if the user value is needed, copy the key tables into
		/// a new side file. Callers must treat DB as the result, because this method returns
		/// nothing.
		/// </summary>
		private void OpenDB(string path)
		{
			// recover DB if interrupted during write
			if (File.Exists(path + "ne"))       // if new version exists
			{
				// If the original is locked and cannot be deleted, the error is ignored and the
				// original is opened unchanged. The side file stays on disk, and the swap is tried
				// again on the next start.
				try
				{
					// Deleting first is needed because the two-argument File.Move throws when the
					// destination already exists.
					if (File.Exists(path))
						File.Delete(path);      // delete old version
					// After this move, the file copied in a previous session becomes the main
					// file, and the probe below then succeeds without the user value.
					File.Move(path + "ne", path);   // move the new version over
				}
				catch
				{
					// ignored
				}
			}

			// First attempt passes a blank last argument instead of the user value used further
			// down. The select on sqlite_master acts as the probe: if it fails, the same file is
			// reopened with Platform.Toolbox.App.User.SidString and probed again. If that second
			// probe also fails, no copy is made and DB ends up as that second handle.
			var dbsqlite = new SqliteDb(path, true, 30, 0, "")   // create db if not exists
			{
				Synchronous = "NORMAL",        // set journal behavior in this session 
				JournalMode = "WAL"
			};

			// is database unprotected and we can see something?
			if (!dbsqlite.ExecuteSelect(
					"select * from sqlite_master limit 1").Success)
			{
				// if not, open db with our password 
				dbsqlite = new SqliteDb(path, true, 30, 0,
					Platform.Toolbox.App.User.SidString);

				// can we see something read some contents to check DB integrity
				if (dbsqlite.ExecuteSelect("select * from sqlite_master limit 1").Success)
				{
					// if we are able move data to new database
					string newDBPath = path + "ne";
					// Any failure during the copy is swallowed. dbsqlite is then pointed back at
					// the protected file, and the partly filled "ne" file is removed so it does not
					// replace the original on the next start.
					var protectedDb = dbsqlite;
					// Everything from opening the old file to copying the last row is one unit. A
					// failure at any step falls through to the same recovery, whether it comes
					// from the side file's schema update or from an Insert midway through.
					try
					{
						// A second handle on the same protected file, used only for reading,
						// because dbsqlite is reassigned to the side file on the next line.
						var dbSqliteOld = new SqliteDb(path, true, 30, 0,
							Platform.Toolbox.App.User.SidString);

						// The side file is opened with the blank last argument like the first
						// probe, and the full script is run on it before any rows are copied, so
						// the target tables exist with current columns.
						dbsqlite = new SqliteDb(newDBPath, true, 30, 0, "");   // create new db if not exists
										   // copy just critical data: provisioning, accounts and settings

						DbUpdater.UpdateToCurrentVersion(
							dbsqlite,
							UPDATE_SCRIPT);

						// PROVISIONING is copied before ACCOUNT and SETTING because both declare
						// REFERENCES to PROVISIONING. Tables that are not copied, such as call
						// history and team view, start empty in the side file. SuccessOrThrow
						// turns a failed select into an exception for the catch below.
						dbSqliteOld.SqlSelect<PROVISIONING>().Execute().SuccessOrThrow().MappedData<PROVISIONING>()
							.ForEach(p => p.Insert(dbsqlite));
						// ACCOUNT rows also reference ACCOUNT_TYPE and TRANSPORT_TYPE, which
						// already exist in the side file because the script inserts the three
						// SIP/XMPP/LDAP and TCP/UDP/TLS rows.
						dbSqliteOld.SqlSelect<ACCOUNT>().Execute().SuccessOrThrow().MappedData<ACCOUNT>()
							.ForEach(a => a.Insert(dbsqlite));
						dbSqliteOld.SqlSelect<SETTING>().Execute().SuccessOrThrow().MappedData<SETTING>()
							.ForEach(s => s.Insert(dbsqlite));
					}
					catch
					{
						// DB will then be the protected original for this session. On the next
						// start the first probe fails again, so the copy is attempted again.
						dbsqlite = protectedDb;
						try
						{
							// If this delete also fails, the leftover side file is found by the
							// swap block at the top of OpenDB on the next start and moved over the
							// original.
							if (File.Exists(newDBPath))
								File.Delete(newDBPath);
						}
						catch
						{
							// ignored
						}
					}
				}
			}
			// After a successful copy, this is the side-file handle. The original file stays in
			// place until the next start, when the swap block deletes it and moves the side file
			// to DBFilename.
			DB = dbsqlite;
		}

	}
}
