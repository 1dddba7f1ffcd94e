/*
 * Maps Gundem to table T_GUNDEM with a required YAYIN_TARIHI column; GundemContext registers it
 * automatically.
 */
using GundemDergisi.Entities;
using System.Data.Entity.ModelConfiguration;

namespace GundemDergisi.Mapping
{
    public class GundemMapping : EntityTypeConfiguration<Gundem>
    {
        public GundemMapping()
        {
                //Table Mapping
            ToTable("T_GUNDEM");

                //PropertyMapping
            Property(i => i.YayinTarihi).IsRequired().HasColumnName("YAYIN_TARIHI");
        }
    }
}
