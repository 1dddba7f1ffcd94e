using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace GundemDergisi.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Init : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Init));

        string IMigrationMetadata.Id
        {
            get { return "201712022032363_Init"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            CreateTable(
                "dbo.T_GUNDEM",
                c => new
                    {
                        ID = c.Long(nullable: false, identity: true),
                        YAYIN_TARIHI = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "dbo.T_ISSUE",
                c => new
                    {
                        ID = c.Long(nullable: false, identity: true),
                        GUNDEM_ID = c.Long(nullable: false),
                        ADI = c.String(nullable: false),
                        YAZAR_ID = c.Long(nullable: false),
                        ICERIK = c.String(nullable: false),
                    })
                .PrimaryKey(t => t.ID)
                .ForeignKey("dbo.T_GUNDEM", t => t.GUNDEM_ID, cascadeDelete: true)
                .ForeignKey("dbo.T_YAZAR", t => t.YAZAR_ID, cascadeDelete: true)
                .Index(t => t.GUNDEM_ID, name: "IX_ISSUE_GUNDEM_ID")
                .Index(t => t.YAZAR_ID, name: "IX_ISSUE_YAZAR");
            
            CreateTable(
                "dbo.T_YAZAR",
                c => new
                    {
                        ID = c.Long(nullable: false, identity: true),
                        ADI = c.String(nullable: false),
                        SOYADI = c.String(nullable: false),
                        MESLEGI = c.String(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.T_ISSUE", "YAZAR_ID", "dbo.T_YAZAR");
            DropForeignKey("dbo.T_ISSUE", "GUNDEM_ID", "dbo.T_GUNDEM");
            DropIndex("dbo.T_ISSUE", "IX_ISSUE_YAZAR");
            DropIndex("dbo.T_ISSUE", "IX_ISSUE_GUNDEM_ID");
            DropTable("dbo.T_YAZAR");
            DropTable("dbo.T_ISSUE");
            DropTable("dbo.T_GUNDEM");
        }
    }
}
