/*
 * Gives every entity that derives from it a long primary key stored in the ID column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GundemDergisi.Entities
{
    public class BaseEntity
    {     
        [Key]
        [Column("ID")]
        public virtual long Id { get; set; }
    }
}
