/*
 * Migration settings for GundemContext: schema changes apply only through explicit migration
 * classes, and Seed adds no data.
 */
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace GundemDergisi.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<GundemContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(GundemContext context)
        {
        }
    }
}
