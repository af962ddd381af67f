using Microsoft.EntityFrameworkCore.Migrations;

namespace Velrovo.Net.Services.TeamServices.Database.Migrations
{
    /// <summary>
    /// Keys TeamMember by a generated TeamMemberId (PersonId becomes an optional column, so manual
    /// favourites without a person fit) and moves group links, avatars and visibilities onto it.
    /// SQLite cannot change a primary key in place, so each table is rebuilt and its rows copied.
    /// </summary>
    public partial class TeamMemberKey : Migration
    {
        private const string MemberColumns = "\"Salutation\", \"Title\", \"Abbreviation\", \"FirstName\", \"LastName\", \"Birthday\", \"InternalNumber\", \"ExternalNumber\", \"FaxNumber\", \"Mail\", \"AvatarRequestKey\", \"RemoteAvatarId\", \"ChatId\", \"ChatDomain\", \"CompanyNumber\", \"CompanyName\", \"MobileNumber\", \"Location\", \"Valid\"";
        private const string MemberColumnTypes = "\"Salutation\" TEXT NULL, \"Title\" TEXT NULL, \"Abbreviation\" TEXT NULL, \"FirstName\" TEXT NULL, \"LastName\" TEXT NULL, \"Birthday\" TEXT NULL, \"InternalNumber\" TEXT NULL, \"ExternalNumber\" TEXT NULL, \"FaxNumber\" TEXT NULL, \"Mail\" TEXT NULL, \"AvatarRequestKey\" TEXT NULL, \"RemoteAvatarId\" TEXT NULL, \"ChatId\" TEXT NULL, \"ChatDomain\" TEXT NULL, \"CompanyNumber\" TEXT NULL, \"CompanyName\" TEXT NULL, \"MobileNumber\" TEXT NULL, \"Location\" TEXT NULL, \"Valid\" INTEGER NOT NULL";

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql($"CREATE TABLE \"ef_temp_TeamMember\" (\"TeamMemberId\" INTEGER NOT NULL CONSTRAINT \"PK_TeamMember\" PRIMARY KEY AUTOINCREMENT, \"PersonId\" INTEGER NULL, {MemberColumnTypes});");
            migrationBuilder.Sql($"INSERT INTO \"ef_temp_TeamMember\" (\"PersonId\", {MemberColumns}) SELECT \"PersonId\", {MemberColumns} FROM \"TeamMember\";");
            RebuildLinkedTables(migrationBuilder, "TeamMemberId", "ef_temp_TeamMember");
            migrationBuilder.Sql("DROP TABLE \"TeamMember\";");
            migrationBuilder.Sql("ALTER TABLE \"ef_temp_TeamMember\" RENAME TO \"TeamMember\";");
            RenameLinkedTables(migrationBuilder);
        }

        /// <summary>
        /// Back to PersonId as the key; members without a PersonId (manual favourites) are dropped.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql($"CREATE TABLE \"ef_temp_TeamMember\" (\"PersonId\" INTEGER NOT NULL CONSTRAINT \"PK_TeamMember\" PRIMARY KEY, {MemberColumnTypes});");
            migrationBuilder.Sql($"INSERT INTO \"ef_temp_TeamMember\" (\"PersonId\", {MemberColumns}) SELECT \"PersonId\", {MemberColumns} FROM \"TeamMember\" WHERE \"PersonId\" IS NOT NULL;");
            RebuildLinkedTables(migrationBuilder, "PersonId", "TeamMember");
            migrationBuilder.Sql("DROP TABLE \"TeamMember\";");
            migrationBuilder.Sql("ALTER TABLE \"ef_temp_TeamMember\" RENAME TO \"TeamMember\";");
            RenameLinkedTables(migrationBuilder);
        }

        /// <summary>
        /// Builds the link, avatar and visibility tables against ef_temp_TeamMember, keyed by
        /// memberKey, copies the rows over through mappingTable (the member table that holds both
        /// PersonId and TeamMemberId) and drops the old tables. For example, on Up a link to person 7
        /// becomes a link to the new TeamMemberId of the member whose PersonId is 7.
        /// </summary>
        private static void RebuildLinkedTables(MigrationBuilder migrationBuilder, string memberKey, string mappingTable)
        {
            var oldKey = memberKey == "TeamMemberId" ? "PersonId" : "TeamMemberId";
            var newKey = $"m.\"{memberKey}\"";
            var join = $"JOIN \"{mappingTable}\" m ON m.\"{oldKey}\"";
            var where = $"WHERE {newKey} IS NOT NULL";
            var fk = $"FOREIGN KEY (\"{memberKey}\") REFERENCES \"ef_temp_TeamMember\" (\"{memberKey}\") ON DELETE CASCADE";

            migrationBuilder.Sql($"CREATE TABLE \"ef_temp_TeamGroupTeamMember\" (\"TeamGroupId\" INTEGER NOT NULL, \"TeamMemberId\" INTEGER NOT NULL, CONSTRAINT \"PK_TeamGroupTeamMember\" PRIMARY KEY (\"TeamGroupId\", \"TeamMemberId\"), CONSTRAINT \"FK_TeamGroupTeamMember_TeamGroup_TeamGroupId\" FOREIGN KEY (\"TeamGroupId\") REFERENCES \"TeamGroup\" (\"Id\") ON DELETE CASCADE, CONSTRAINT \"FK_TeamGroupTeamMember_TeamMember_TeamMemberId\" FOREIGN KEY (\"TeamMemberId\") REFERENCES \"ef_temp_TeamMember\" (\"{memberKey}\") ON DELETE CASCADE);");
            migrationBuilder.Sql($"INSERT INTO \"ef_temp_TeamGroupTeamMember\" (\"TeamGroupId\", \"TeamMemberId\") SELECT g.\"TeamGroupId\", {newKey} FROM \"TeamGroupTeamMember\" g {join} = g.\"TeamMemberId\" {where};");
            migrationBuilder.Sql($"CREATE TABLE \"ef_temp_TeamMemberAvatar\" (\"{memberKey}\" INTEGER NOT NULL CONSTRAINT \"PK_TeamMemberAvatar\" PRIMARY KEY, \"Image\" BLOB NOT NULL, CONSTRAINT \"FK_TeamMemberAvatar_TeamMember_{memberKey}\" {fk});");
            migrationBuilder.Sql($"INSERT INTO \"ef_temp_TeamMemberAvatar\" (\"{memberKey}\", \"Image\") SELECT {newKey}, a.\"Image\" FROM \"TeamMemberAvatar\" a {join} = a.\"{oldKey}\" {where};");
            migrationBuilder.Sql($"CREATE TABLE \"ef_temp_TeamMemberVisibility\" (\"{memberKey}\" INTEGER NOT NULL CONSTRAINT \"PK_TeamMemberVisibility\" PRIMARY KEY, \"Visible\" INTEGER NOT NULL, \"Favorite\" INTEGER NOT NULL, CONSTRAINT \"FK_TeamMemberVisibility_TeamMember_{memberKey}\" {fk});");
            migrationBuilder.Sql($"INSERT INTO \"ef_temp_TeamMemberVisibility\" (\"{memberKey}\", \"Visible\", \"Favorite\") SELECT {newKey}, v.\"Visible\", v.\"Favorite\" FROM \"TeamMemberVisibility\" v {join} = v.\"{oldKey}\" {where};");
            migrationBuilder.Sql("DROP TABLE \"TeamGroupTeamMember\";");
            migrationBuilder.Sql("DROP TABLE \"TeamMemberAvatar\";");
            migrationBuilder.Sql("DROP TABLE \"TeamMemberVisibility\";");
        }

        private static void RenameLinkedTables(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql("ALTER TABLE \"ef_temp_TeamGroupTeamMember\" RENAME TO \"TeamGroupTeamMember\";");
            migrationBuilder.Sql("ALTER TABLE \"ef_temp_TeamMemberAvatar\" RENAME TO \"TeamMemberAvatar\";");
            migrationBuilder.Sql("ALTER TABLE \"ef_temp_TeamMemberVisibility\" RENAME TO \"TeamMemberVisibility\";");
            migrationBuilder.Sql("CREATE INDEX \"IX_TeamGroupTeamMember_TeamMemberId\" ON \"TeamGroupTeamMember\" (\"TeamMemberId\");");
        }
    }
}
