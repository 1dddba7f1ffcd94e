/*
 * Tests the program against the PostgreSQL database named by the GUNDEM_DERGISI_DB connection
 * string. One test drops that database, runs the program's entry point and reads back the rows it
 * stored. Another checks that SaveChanges rejects entities missing required fields, and a third
 * migrates to nothing and back up.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Data.Entity.Migrations;
using System.Data.Entity.Validation;
using GundemDergisi.Entities;
using Npgsql;
using Xunit;

namespace GundemDergisi.Tests
{
    // One class: the tests share one database.
    public class GundemTests
    {
        private static readonly string Database = ConfigurationManager.ConnectionStrings["GUNDEM_DERGISI_DB"].ConnectionString;

        private static object Scalar(string connectionString, string sql)
        {
            using (var connection = new NpgsqlConnection(connectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        [Fact]
        public void ProgramCreatesTheDatabaseAndStoresTheGundem()
        {
            var server = new NpgsqlConnectionStringBuilder(Database) { Database = "postgres" }.ConnectionString;
            // Runs on the postgres database, because a database can't be dropped over a connection
            // to itself; WITH (FORCE) ends other sessions on it.
            Scalar(server, "DROP DATABASE IF EXISTS \"GUNDEM_DERGISI_DB\" WITH (FORCE)");
            // Pooled connections still point at the dropped database, so clearing them makes the
            // program open fresh ones.
            NpgsqlConnection.ClearAllPools();

            // Calls the program's Main with an empty argument array; it must create the database
            // itself.
            typeof(GundemContext).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });

            Assert.Equal(DateTime.Today, Scalar(Database, "SELECT \"YAYIN_TARIHI\" FROM dbo.\"T_GUNDEM\""));
            Assert.Equal("Database First Mü? Code First Mü?/1/1, Sağlıklı Yaşam/1/1",
                Scalar(Database, "SELECT string_agg(concat_ws('/', \"ADI\", \"GUNDEM_ID\", \"YAZAR_ID\"), ', ' ORDER BY \"ID\") FROM dbo.\"T_ISSUE\""));
            Assert.Equal("1/Deniz/KAYA", Scalar(Database, "SELECT string_agg(concat_ws('/', \"ID\", \"ADI\", \"SOYADI\"), ', ') FROM dbo.\"T_YAZAR\""));
        }

        [Fact]
        public void SaveChangesRefusesMissingRequiredFields()
        {
            using (var ctx = new GundemContext())
            {
                var yazar = new Yazar { Adi = "Deniz", Soyadi = "KAYA", Meslegi = "Yazar" };
                ctx.Yazarlar.Add(new Yazar { Soyadi = "KAYA", Meslegi = "Yazar" });
                ctx.Gundemler.Add(new Gundem { YayinTarihi = DateTime.Today, IssueList = { new Issue { Yazar = yazar, Icerik = "..." } } });
                // One entry per invalid entity, so exactly two of the added entities must fail
                // validation.
                Assert.Equal(2, Assert.Throws<DbEntityValidationException>(() => ctx.SaveChanges()).EntityValidationErrors.Count());
            }
        }

        [Fact]
        public void InitGoesDownAndUpThroughTheMigrator()
        {
            const string tables = "SELECT string_agg(table_name, ',' ORDER BY table_name) FROM information_schema.tables WHERE table_schema = 'dbo'";
            var migrator = new DbMigrator(new Migrations.Configuration());
            // Reaching the latest migration first gives the down step a known start.
            migrator.Update();

            // Target "0" reverts every migration, so dbo has no tables and string_agg yields NULL,
            // read back as DBNull.
            migrator.Update("0");
            Assert.IsType<DBNull>(Scalar(Database, tables));

            migrator.Update();
            Assert.Equal("T_GUNDEM,T_ISSUE,T_YAZAR,__MigrationHistory", Scalar(Database, tables));
            Assert.Equal("201712022032363_Init", Scalar(Database, "SELECT \"MigrationId\" FROM dbo.\"__MigrationHistory\""));
        }
    }
}
