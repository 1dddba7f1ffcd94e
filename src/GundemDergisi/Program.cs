/*
 * Inserts one Gundem dated today, with two issues by the same author, in a single SaveChanges
 * call. EF follows the navigation properties, inserts the shared Yazar instance once, and fills
 * GundemId and YazarId from the generated keys.
 */
using System;
using GundemDergisi.Entities;
using System.Collections.Generic;
using System.Data.Entity;

namespace GundemDergisi
{
    class Program
    {
        static void Main(string[] args)
        {
            using (var ctx = new GundemContext())
            {
                Yazar yazar = new Yazar{ Adi="Deniz", Soyadi="KAYA", Meslegi="Bilgisayar Mühendisi"};

                List<Issue> iList = new List<Issue>();

                Issue issue1 = new Issue { Yazar = yazar, Konu = "Database First Mü? Code First Mü?", Icerik = "......" };
                Issue issue2 = new Issue { Yazar = yazar, Konu = "Sağlıklı Yaşam", Icerik = "......" };
                iList.Add(issue1);
                iList.Add(issue2);

                Gundem gundem = new Gundem { YayinTarihi = DateTime.Today, IssueList = iList };
                ctx.Gundemler.Add(gundem);
                ctx.SaveChanges();
            }
        }
    }

}
