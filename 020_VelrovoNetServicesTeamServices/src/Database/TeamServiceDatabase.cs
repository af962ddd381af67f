/*
 * Entity Framework Core model for a SQLite store of team groups, team members and per-member
 * avatar and visibility rows. TeamDbContext exposes the sets and picks the database file, falling
 * back to "app.db" when none is given. It maps groups to members many-to-many through an explicit
 * join entity with a composite key. It also maps two optional one-to-one dependents that reuse the
 * member's id as their own key. Migrations are recorded in a history table named
 * TeamMigrationsHistory instead of the default one.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;

namespace Velrovo.Net.Services.TeamServices.Database
{
    [Table("TeamGroup")]
    class DbTeamGroup
    {
        public int Id { get; set; }
        public string? Name { get; set; }

        [Required]
        public ExpandedState Expanded { get; set; }

        public List<DbTeamGroupTeamMember> TeamGroupTeamMembers { get; } = new();

        public DbTeamGroup()
        {
        }

        /// <summary>
        /// Expanded falls back to ExpandedState.Undefined when the caller omits it.
        /// </summary>
        public DbTeamGroup(int id, string? name, ExpandedState expanded = ExpandedState.Undefined)
        {
            Id = id;
            Name = name;
            Expanded = expanded;
        }
    }

    [Table("TeamGroupTeamMember")]
    class DbTeamGroupTeamMember
    {
        public int TeamGroupId { get; set; }
        public DbTeamGroup TeamGroup { get; set; }

        public long TeamMemberId { get; set; }
        public DbTeamMember TeamMember { get; set; }

        public DbTeamGroupTeamMember()
        {
        }

        /// <summary>
        /// Adding the link to both parents' collections keeps each side's navigation list in step.
        /// The key properties TeamGroupId and TeamMemberId are not set here, so they come from the
        /// referenced entities.
        /// </summary>
        public DbTeamGroupTeamMember(DbTeamGroup teamGroup, DbTeamMember teamMember)
        {
            TeamGroup = teamGroup;
            TeamMember = teamMember;
            teamGroup.TeamGroupTeamMembers.Add(this);
            teamMember.TeamGroupTeamMembers.Add(this);
        }
    }

    [Table("TeamMember")]
    class DbTeamMember
    {
        /// <summary>
        /// Assigned by the database on insert. Avatar and Visibility rows copy this value as their
        /// own key.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long TeamMemberId { get; set; }

        public long? PersonId { get; set; }

        public string? Salutation { get; set; }
        public string? Title { get; set; }
        public string? Abbreviation { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? Birthday { get; set; }
        public string? InternalNumber { get; set; }
        public string? ExternalNumber { get; set; }
        public string? FaxNumber { get; set; }
        public string? Mail { get; set; }

        public string? AvatarRequestKey { get; internal set; } = null;
        public string? RemoteAvatarId { get; internal set; } = null;

        public string? ChatId { get; set; }
        public string? ChatDomain { get; set; }
        [NotMapped]
        public string Jid { get {
                if (!(String.IsNullOrEmpty(ChatId) || String.IsNullOrEmpty(ChatDomain)))
                    return (ChatId + "@" + ChatDomain).ToLower();
                return "";
            }
        }

        public string? CompanyNumber { get; set; }
        public string? CompanyName { get; set; }
        public string? MobileNumber { get; set; }
        public string? Location { get; set; }

        /// <summary>
        /// Newly created members start with 1.
        /// </summary>
        public int Valid { get; set; } = 1;

        public DbTeamMemberAvatar? Avatar { get; set; }
        public DbTeamMemberVisibility? Visibility { get; set; }
        public List<DbTeamGroupTeamMember> TeamGroupTeamMembers { get; } = new();

        public DbTeamMember()
        {

        }

        /// <summary>
        /// TeamMemberId stays 0 so the database assigns it, and Valid keeps its initializer.
        /// CompanyNumber and CompanyName are not set by this constructor.
        /// </summary>
        public DbTeamMember(long? personid, string? salutation, string? title, string? abbreviation, string? firstName, string? lastName, string? birthday,
            string? internalNumber, string? externalNumber, string? faxNumber, string? mail, string? avatarRequestKey, string? remoteAvatarId,
            string? chatId, string? chatDomain, string? mobileNumber, string? location)
        {
            PersonId = personid;
            Salutation = salutation;
            Title = title;
            Abbreviation = abbreviation;
            FirstName = firstName;
            LastName = lastName;
            Birthday = birthday;
            InternalNumber = internalNumber;
            ExternalNumber = externalNumber;
            FaxNumber = faxNumber;
            Mail = mail;
            AvatarRequestKey = avatarRequestKey;
            RemoteAvatarId = remoteAvatarId;
            ChatId = chatId;
            ChatDomain = chatDomain;
            MobileNumber = mobileNumber;
            Location = location;
        }
    }

    [Table(("TeamMemberAvatar"))]
    class DbTeamMemberAvatar
    {
        /// <summary>
        /// Not generated: the value is copied from the owning member, so the same column is both
        /// primary key and foreign key.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long TeamMemberId { get; set; }
        [Required]
        public byte[] Image { get; set; }
        public DbTeamMember? TeamMember { get; set; }

        public DbTeamMemberAvatar()
        {
        }

        /// <summary>
        /// Copies the member's current TeamMemberId, which is still 0 if the member has not been
        /// saved yet. The TeamMember navigation set alongside it also links the row to its member.
        /// </summary>
        public DbTeamMemberAvatar(DbTeamMember dbTeamMember)
        {
            TeamMemberId = dbTeamMember.TeamMemberId;
            TeamMember = dbTeamMember;
        }
    }

    [Table("TeamMemberVisibility")]
    class DbTeamMemberVisibility
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long TeamMemberId { get; set; }
        [Required]
        public bool Visible { get; set; }
        [Required]
        public bool Favorite { get; set; }
        public DbTeamMember? TeamMember { get; set; }

        public DbTeamMemberVisibility()
        {
        }

        /// <summary>
        /// New visibility rows start hidden and not marked as favorite.
        /// </summary>
        public DbTeamMemberVisibility(DbTeamMember dbTeamMember)
        {
            TeamMemberId = dbTeamMember.TeamMemberId;
            TeamMember = dbTeamMember;
            Visible = false;
            Favorite = false;
        }
    }

    class TeamDbContext : DbContext
    {
        /// <summary>
        /// Resolved once in a constructor and later read by OnConfiguring to build the connection
        /// string.
        /// </summary>
        public readonly string DatabaseFilename;

        public DbSet<DbTeamGroup> TeamGroups { get; set; } = default!;
        public DbSet<DbTeamMember> TeamMembers { get; set; } = default!;

        public DbSet<DbTeamMemberAvatar> TeamMemberAvatars { get; set; } = default!;

        /// <summary>
        /// Null or empty input gives "app.db", a path relative to the process's working directory.
        /// </summary>
        private string GetUsableDatabaseFilename(string? databaseFilename)
        {
            if (!string.IsNullOrEmpty(databaseFilename))
                return databaseFilename;
            return "app.db";
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // If options passed to the two-argument constructor already configured a provider,
            // they win. Only otherwise is SQLite opened at DatabaseFilename. Quoting the file name
            // keeps paths with spaces or semicolons as one Data Source value.
            if (!optionsBuilder.IsConfigured)
                optionsBuilder.UseSqlite($"Data Source=\"{DatabaseFilename}\"",
                    x => x.MigrationsHistoryTable("TeamMigrationsHistory"));
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The composite key allows each group-member pair at most once.
            modelBuilder.Entity<DbTeamGroupTeamMember>().HasKey(t => new { t.TeamGroupId, t.TeamMemberId });

            modelBuilder.Entity<DbTeamGroupTeamMember>()
                .HasOne(gm => gm.TeamGroup)
                .WithMany(group => group.TeamGroupTeamMembers)
                .HasForeignKey(gm => gm.TeamGroupId);

            // Pairs with the mapping above so the join entity links both sides, giving a
            // many-to-many relation.
            modelBuilder.Entity<DbTeamGroupTeamMember>()
                .HasOne(gm => gm.TeamMember)
                .WithMany(member => member.TeamGroupTeamMembers)
                .HasForeignKey(gm => gm.TeamMemberId);

            //One to zero or one relationship
            modelBuilder.Entity<DbTeamMember>()
                        .HasOne(tm => tm.Avatar)
                        .WithOne(a => a.TeamMember)
                        .HasForeignKey<DbTeamMemberAvatar>(a => a.TeamMemberId);

            // Same one-to-zero-or-one shape as Avatar, keyed by the member's id.
            modelBuilder.Entity<DbTeamMember>()
                        .HasOne(tm => tm.Visibility)
                        .WithOne(a => a.TeamMember)
                        .HasForeignKey<DbTeamMemberVisibility>(a => a.TeamMemberId);
        }

        /// <summary>
        /// Passes null on, so the database file becomes "app.db".
        /// </summary>
        public TeamDbContext() : this(null)
        {
        }

        public TeamDbContext(string? databaseFilename)
        {
            DatabaseFilename = GetUsableDatabaseFilename(databaseFilename);
        }

        /// <summary>
        /// DatabaseFilename is still resolved here, but OnConfiguring uses it only when the
        /// supplied options leave the provider unset.
        /// </summary>
        public TeamDbContext(string? databaseFilename, DbContextOptions<TeamDbContext> options)
            : base(options)
        {
            DatabaseFilename = GetUsableDatabaseFilename(databaseFilename);
        }
    }
}
