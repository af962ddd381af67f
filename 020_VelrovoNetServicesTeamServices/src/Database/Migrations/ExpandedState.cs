/*
 * Adds an integer Expanded column to the TeamGroup table on upgrade and removes it on downgrade.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velrovo.Net.Services.TeamServices.Database.Migrations
{
    public partial class ExpandedState : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows need a value for this non-nullable column, so each one gets 0.
            migrationBuilder.AddColumn<int>(
                name: "Expanded",
                table: "TeamGroup",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any stored Expanded values are lost here; running Up again resets them all to 0.
            migrationBuilder.DropColumn(
                name: "Expanded",
                table: "TeamGroup");
        }
    }
}
