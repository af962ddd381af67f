/*
 * Sets up the first schema for the team database: Up creates tables for groups, members, a
 * group-to-member link table, and per-member avatar and visibility rows, and Down removes them. Up
 * creates TeamGroup and TeamMember before the tables whose foreign keys point at them. Down drops
 * those dependent tables first for the same reason. Every foreign key cascades on delete, so
 * deleting a member also deletes its avatar, its visibility row and its group links.
 * BuildTargetModel describes the same entities, keys and relationships to Entity Framework Core
 * and has to agree with the tables Up builds.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Velrovo.Net.Services.TeamServices.Database;

namespace Velrovo.Net.Services.TeamServices.Database.Migrations
{
    /// <summary>
    /// These attributes tie the migration to TeamDbContext and give it the id that Entity Framework
    /// records in its history table once the migration is applied; migrations are ordered by this
    /// id.
    /// </summary>
    [DbContext(typeof(TeamDbContext))]
    [Migration("20191217123343_InitialCreate")]
    public class InitialCreate : Migration
    {
        /// <summary>
        /// Builds the tables in dependency order: the two principal tables first, then the three
        /// tables that reference them, then the extra index.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The SQLite Autoincrement annotation makes the database assign Id on insert, which
            // matches ValueGeneratedOnAdd on Id in BuildTargetModel.
            migrationBuilder.CreateTable(
                name: "TeamGroup",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TeamGroup", x => x.Id);
                });

            // PersonId has no autoincrement annotation, so every inserted member must arrive with
            // its key already set; only PersonId and the integer Valid are non-nullable, and
            // Birthday is kept as text rather than a date type.
            migrationBuilder.CreateTable(
                name: "TeamMember",
                columns: table => new
                {
                    PersonId = table.Column<long>(nullable: false),
                    Abbreviation = table.Column<string>(nullable: true),
                    AvatarRequestKey = table.Column<string>(nullable: true),
                    Birthday = table.Column<string>(nullable: true),
                    ChatDomain = table.Column<string>(nullable: true),
                    ChatId = table.Column<string>(nullable: true),
                    CompanyName = table.Column<string>(nullable: true),
                    CompanyNumber = table.Column<string>(nullable: true),
                    ExternalNumber = table.Column<string>(nullable: true),
                    FaxNumber = table.Column<string>(nullable: true),
                    FirstName = table.Column<string>(nullable: true),
                    InternalNumber = table.Column<string>(nullable: true),
                    LastName = table.Column<string>(nullable: true),
                    Location = table.Column<string>(nullable: true),
                    Mail = table.Column<string>(nullable: true),
                    MobileNumber = table.Column<string>(nullable: true),
                    RemoteAvatarId = table.Column<string>(nullable: true),
                    Salutation = table.Column<string>(nullable: true),
                    Title = table.Column<string>(nullable: true),
                    Valid = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // PersonId is the key that all three dependent tables below reference.
                    table.PrimaryKey("PK_TeamMember", x => x.PersonId);
                });

            // Link table for a many-to-many relation: one row per group and member pair, with no
            // columns of its own beyond the two keys.
            migrationBuilder.CreateTable(
                name: "TeamGroupTeamMember",
                columns: table => new
                {
                    TeamGroupId = table.Column<int>(nullable: false),
                    TeamMemberId = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    // The composite key rejects a second row for the same group and member pair,
                    // and because TeamGroupId leads it, it also serves lookups by group.
                    table.PrimaryKey("PK_TeamGroupTeamMember", x => new { x.TeamGroupId, x.TeamMemberId });
                    // Cascade delete: removing a group removes all its link rows but leaves the
                    // members themselves untouched.
                    table.ForeignKey(
                        name: "FK_TeamGroupTeamMember_TeamGroup_TeamGroupId",
                        column: x => x.TeamGroupId,
                        principalTable: "TeamGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Removing a member removes its link rows, so no group is left pointing at a
                    // missing member.
                    table.ForeignKey(
                        name: "FK_TeamGroupTeamMember_TeamMember_TeamMemberId",
                        column: x => x.TeamMemberId,
                        principalTable: "TeamMember",
                        principalColumn: "PersonId",
                        onDelete: ReferentialAction.Cascade);
                });

            // PersonId is both primary key and foreign key, so a member has at most one avatar
            // row, and an avatar row cannot exist without its member.
            migrationBuilder.CreateTable(
                name: "TeamMemberAvatar",
                columns: table => new
                {
                    PersonId = table.Column<long>(nullable: false),
                    Image = table.Column<byte[]>(nullable: false)
                },
                constraints: table =>
                {
                    // Image is declared non-nullable above, so an avatar row cannot be stored
                    // without image bytes.
                    table.PrimaryKey("PK_TeamMemberAvatar", x => x.PersonId);
                    table.ForeignKey(
                        name: "FK_TeamMemberAvatar_TeamMember_PersonId",
                        column: x => x.PersonId,
                        principalTable: "TeamMember",
                        principalColumn: "PersonId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same one-to-one pattern as the avatar table; Favorite and Visible are non-nullable,
            // so a row always carries both flags.
            migrationBuilder.CreateTable(
                name: "TeamMemberVisibility",
                columns: table => new
                {
                    PersonId = table.Column<long>(nullable: false),
                    Favorite = table.Column<bool>(nullable: false),
                    Visible = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TeamMemberVisibility", x => x.PersonId);
                    table.ForeignKey(
                        name: "FK_TeamMemberVisibility_TeamMember_PersonId",
                        column: x => x.PersonId,
                        principalTable: "TeamMember",
                        principalColumn: "PersonId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Lookups by member cannot use the composite key, whose first column is TeamGroupId,
            // so this index covers finding a member's groups.
            migrationBuilder.CreateIndex(
                name: "IX_TeamGroupTeamMember_TeamMemberId",
                table: "TeamGroupTeamMember",
                column: "TeamMemberId");
        }

        /// <summary>
        /// Drops the three dependent tables before TeamGroup and TeamMember, because dropping a
        /// principal table first would leave foreign keys pointing at a missing table.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "TeamGroupTeamMember");

            migrationBuilder.DropTable(
                name: "TeamMemberAvatar");

            migrationBuilder.DropTable(
                name: "TeamMemberVisibility");

            migrationBuilder.DropTable(
                name: "TeamGroup");

            migrationBuilder.DropTable(
                name: "TeamMember");
        }

        /// <summary>
        /// Describes the model as it stands after this migration, using type names as strings so
        /// this description does not depend on the current shape of the entity classes.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.4-servicing-10062");

            // ValueGeneratedOnAdd on Id corresponds to the Autoincrement column that Up creates.
            modelBuilder.Entity("Velrovo.Net.Services.TeamServices.Database.DbTeamGroup", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name");

                    b.HasKey("Id");

                    b.ToTable("TeamGroup");
                });

            // The link entity's key and index are declared here, while its relationships are
            // declared further down, after both principal entities exist in the model.
            modelBuilder.Entity("Velrovo.Net.Services.TeamServices.Database.DbTeamGroupTeamMember", b =>
                {
                    b.Property<int>("TeamGroupId");

                    b.Property<long>("TeamMemberId");

                    b.HasKey("TeamGroupId", "TeamMemberId");

                    b.HasIndex("TeamMemberId");

                    b.ToTable("TeamGroupTeamMember");
                });

            modelBuilder.Entity("Velrovo.Net.Services.TeamServices.Database.DbTeamMember", b =>
                {
                    // No value generation is listed for PersonId, matching the plain
                    // non-autoincrement column in Up, so the key must be set before saving.
                    b.Property<long>("PersonId");

                    b.Property<string>("Abbreviation");

                    b.Property<string>("AvatarRequestKey");

                    b.Property<string>("Birthday");

                    b.Property<string>("ChatDomain");

                    b.Property<string>("ChatId");

                    b.Property<string>("CompanyName");

                    b.Property<string>("CompanyNumber");

                    b.Property<string>("ExternalNumber");

                    b.Property<string>("FaxNumber");

                    b.Property<string>("FirstName");

                    b.Property<string>("InternalNumber");

                    b.Property<string>("LastName");

                    b.Property<string>("Location");

                    b.Property<string>("Mail");

                    b.Property<string>("MobileNumber");

                    b.Property<string>("RemoteAvatarId");

                    b.Property<string>("Salutation");

                    b.Property<string>("Title");

                    b.Property<int>("Valid");

                    b.HasKey("PersonId");

                    b.ToTable("TeamMember");
                });

            modelBuilder.Entity("Velrovo.Net.Services.TeamServices.Database.DbTeamMemberAvatar", b =>
                {
                    b.Property<long>("PersonId");

                    // IsRequired is the model side of the non-nullable Image column.
                    b.Property<byte[]>("Image")
                        .IsRequired();

                    b.HasKey("PersonId");

                    b.ToTable("TeamMemberAvatar");
                });

            modelBuilder.Entity("Velrovo.Net.Services.TeamServices.Database.DbTeamMemberVisibility", b =>
                {
                    b.Property<long>("PersonId");

                    b.Property<bool>("Favorite");

                    b.Property<bool>("Visible");

                    b.HasKey("PersonId");

                    b.ToTable("TeamMemberVisibility");
                });

            modelBuilder.Entity("Velrovo.Net.Services.TeamServices.Database.DbTeamGroupTeamMember", b =>
                {
                    // Each link row belongs to one group and one member, and both ends expose a
                    // TeamGroupTeamMembers collection; both delete behaviours are Cascade, as in
                    // Up.
                    b.HasOne("Velrovo.Net.Services.TeamServices.Database.DbTeamGroup", "TeamGroup")
                        .WithMany("TeamGroupTeamMembers")
                        .HasForeignKey("TeamGroupId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("Velrovo.Net.Services.TeamServices.Database.DbTeamMember", "TeamMember")
                        .WithMany("TeamGroupTeamMembers")
                        .HasForeignKey("TeamMemberId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Velrovo.Net.Services.TeamServices.Database.DbTeamMemberAvatar", b =>
                {
                    // For a one-to-one relation the dependent type has to be named in
                    // HasForeignKey; this makes DbTeamMemberAvatar the side holding PersonId, with
                    // Avatar as the member's navigation.
                    b.HasOne("Velrovo.Net.Services.TeamServices.Database.DbTeamMember", "TeamMember")
                        .WithOne("Avatar")
                        .HasForeignKey("Velrovo.Net.Services.TeamServices.Database.DbTeamMemberAvatar", "PersonId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Velrovo.Net.Services.TeamServices.Database.DbTeamMemberVisibility", b =>
                {
                    // Same arrangement as the avatar: the visibility row holds the foreign key and
                    // is reached from the member through Visibility.
                    b.HasOne("Velrovo.Net.Services.TeamServices.Database.DbTeamMember", "TeamMember")
                        .WithOne("Visibility")
                        .HasForeignKey("Velrovo.Net.Services.TeamServices.Database.DbTeamMemberVisibility", "PersonId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
