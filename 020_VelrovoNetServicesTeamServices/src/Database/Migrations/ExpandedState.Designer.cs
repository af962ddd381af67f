using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Velrovo.Net.Services.TeamServices.Database;

namespace Velrovo.Net.Services.TeamServices.Database.Migrations
{
    [DbContext(typeof(TeamDbContext))]
    [Migration("20200116085531_ExpandedState")]
    partial class ExpandedState
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.4-servicing-10062");

            modelBuilder.Entity("Velrovo.Net.Services.TeamServices.Database.DbTeamGroup", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("Expanded");

                    b.Property<string>("Name");

                    b.HasKey("Id");

                    b.ToTable("TeamGroup");
                });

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
                    b.HasOne("Velrovo.Net.Services.TeamServices.Database.DbTeamMember", "TeamMember")
                        .WithOne("Avatar")
                        .HasForeignKey("Velrovo.Net.Services.TeamServices.Database.DbTeamMemberAvatar", "PersonId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Velrovo.Net.Services.TeamServices.Database.DbTeamMemberVisibility", b =>
                {
                    b.HasOne("Velrovo.Net.Services.TeamServices.Database.DbTeamMember", "TeamMember")
                        .WithOne("Visibility")
                        .HasForeignKey("Velrovo.Net.Services.TeamServices.Database.DbTeamMemberVisibility", "PersonId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
