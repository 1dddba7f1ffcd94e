/*
 * Database context exposing the three entity sets, which builds its model by finding mapping
 * classes through reflection instead of listing them. Every assembly loaded in the AppDomain
 * except EntityFramework itself is scanned, so mapping classes in assemblies not yet loaded are
 * not picked up.
 */
using System;
using System.Data.Entity;
using System.Reflection;
using System.Linq;
using System.Configuration;
using GundemDergisi.Entities;

namespace GundemDergisi
{
    public  class GundemContext : DbContext
    {
        public GundemContext()
                : base("GUNDEM_DERGISI_DB")
        {
        }

        public DbSet<Gundem> Gundemler { get; set; }
        public DbSet<Issue> Yazilar { get; set; }
        public DbSet<Yazar> Yazarlar { get; set; }

        protected override void OnModelCreating(DbModelBuilder builder)
        {
            // Single throws unless exactly one Add overload has a generic argument named
            // TEntityType, which selects the overload that takes an EntityTypeConfiguration.
            var addMethod = typeof(System.Data.Entity.ModelConfiguration.Configuration.ConfigurationRegistrar)
                .GetMethods()
                .Single(m => m.Name == "Add" && m.GetGenericArguments().Any(a => a.Name == "TEntityType"));

            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetName().Name != "EntityFramework");

            foreach (var assembly in assemblies)
            {
                // Only direct subclasses match. For GundemMapping the base type is
                // EntityTypeConfiguration<Gundem>, so entityType becomes Gundem and
                // Add<Gundem>(new GundemMapping()) is invoked below.
                var entityConfigTypes = assembly.GetTypes()
                    .Where(t => t.BaseType != null
                                && t.BaseType.IsGenericType
                                && t.BaseType.GetGenericTypeDefinition() ==
                                typeof(System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<>));

                foreach (var entityConfigType in entityConfigTypes)
                {
                    var entityType = entityConfigType.BaseType.GetGenericArguments().Single();
                    var entityConfig = assembly.CreateInstance(entityConfigType.FullName);

                    addMethod.MakeGenericMethod(entityType)
                             .Invoke(builder.Configurations, new[] { entityConfig });
                }
            }

            base.OnModelCreating(builder);
        }
    }
}
