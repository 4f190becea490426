/*
 * Builds the configuration database's first schema: an account table keyed by Guid and a key-value
 * setting table, each with a named primary key.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace DorteTia.AppConfiguration.DataRepository.Migrations
{
    /// <summary>
    /// Creates the API_ACCOUNT and SETTING tables as CoreDataRepository.OnModelCreating maps them.
    /// </summary>
    [DbContext(typeof(CoreDataRepository))]
    [Migration("20220101000000_InitialCreate")]
    public class InitialCreate : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The Guid key is stored as varchar(36), the length of a Guid in hyphenated text form.
            // Type is required, while Hash and Salt may be null.
            migrationBuilder.CreateTable(
                name: "API_ACCOUNT",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "varchar(36)", nullable: false),
                    Type = table.Column<byte>(nullable: false),
                    Hash = table.Column<string>(nullable: true),
                    Salt = table.Column<string>(nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_API_ACCOUNT", x => x.Id));

            // SETTING's key is also declared as varchar(36) text, so setting ids are declared for
            // at most 36 characters. Value may be null.
            migrationBuilder.CreateTable(
                name: "SETTING",
                columns: table => new
                {
                    Id = table.Column<string>(type: "varchar(36)", nullable: false),
                    Value = table.Column<string>(nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_SETTING", x => x.Id));
        }
    }
}
