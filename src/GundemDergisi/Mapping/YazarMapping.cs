/*
 * Maps Yazar to table T_YAZAR, making all three name fields required and renaming their columns;
 * GundemContext picks it up by reflection.
 */
using GundemDergisi.Entities;
using System.Data.Entity.ModelConfiguration;

namespace GundemDergisi.Mapping
{
    public class YazarMapping : EntityTypeConfiguration<Yazar>
    {
        public YazarMapping()
        {
                //Table Mapping
            ToTable("T_YAZAR");

             //Property Mapping           
            
            Property(i => i.Adi).IsRequired().HasColumnName("ADI");
            Property(i => i.Soyadi).IsRequired().HasColumnName("SOYADI");
            Property(i => i.Meslegi).IsRequired().HasColumnName("MESLEGI");



        }
    }
}
