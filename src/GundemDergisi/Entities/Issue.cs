/*
 * Domain model: a Gundem groups many Issue records, and each Issue points to one Gundem and one
 * Yazar through both a navigation property and its long key. Table and column names, required
 * flags and indexes come from the Mapping classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GundemDergisi.Entities
{
    public class Issue:BaseEntity
    {
        #region ForeignKeys

        [ForeignKey("GUNDEM_ID")]
        public virtual Gundem Gundem { get; set; }
        public long GundemId { get; set; }

        #endregion

        public string Konu { get; set; }

        #region Yazar FKs
        public virtual Yazar Yazar { get; set; }
        public long YazarId { get; set; }
        #endregion

        public string Icerik { get; set; }
    }

    public class Gundem : BaseEntity
    {
        #region Associations
        public Gundem()
        {
          // Starting with an empty list lets code add issues to a new Gundem without a null check.
          IssueList = new List<Issue>();
        }

        public virtual List<Issue> IssueList { get; set; }
        #endregion

        public DateTime YayinTarihi { get; set; }
    }

    public class Yazar : BaseEntity
    {
        public string Adi { get; set; }
        public string Soyadi { get; set; }
        public string Meslegi { get; set; }
    }
}
