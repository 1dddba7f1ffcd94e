using GundemDergisi.Entities;
using System;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.Infrastructure.Annotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GundemDergisi.Mapping
{
    public class IssueMapping : EntityTypeConfiguration<Issue>
    {
        /// <summary>
        /// Both required relationships give cascade deletes in Init, so deleting a Gundem or a
        /// Yazar deletes its issues.
        /// </summary>
        public IssueMapping()
        {
                //Table Mapping
            ToTable("T_ISSUE");

                // One to Many
                 HasRequired(i => i.Gundem).WithMany(i => i.IssueList).HasForeignKey(i => i.GundemId);
            // conventional olarak bire çok ilişki için foreign key kolonu N olan tarafa eklenir. Eğer aksi yönde çalıştıysam 
                // foreign key kolonunun ismini çalıştığım nesne tarafından değiştirerek kolona eklettirebilirim
            
                // Property Mapping
            Property(i => i.GundemId).IsRequired().HasColumnName("GUNDEM_ID")
                    .HasColumnAnnotation("Index", new IndexAnnotation(new[]
                    {
                        new IndexAttribute("IX_ISSUE_GUNDEM_ID"),
                    }));

            // Konu is stored in column ADI, not KONU. Init already creates it under that name.
            Property(i => i.Konu).IsRequired().HasColumnName("ADI");

                // Many to One
                HasRequired(i => i.Yazar).WithMany().HasForeignKey(i => i.YazarId);

                // The index name must stay equal to the one Init creates and drops.
                Property(i => i.YazarId).IsRequired().HasColumnName("YAZAR_ID")
                        .HasColumnAnnotation("Index", new IndexAnnotation(new[]
                        {
                            new IndexAttribute("IX_ISSUE_YAZAR"),
                        }));

            Property(i => i.Icerik).IsRequired().HasColumnName("ICERIK");

        }
    }
}
