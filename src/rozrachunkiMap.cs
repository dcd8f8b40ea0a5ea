/*
 * rozrachunkiMap binds the rozrachunki class to the [FK].[rozrachunki] table for Fluent NHibernate
 * and maps each property to a column of the same name. The key comes from an identity column.
 * Every other property is a plain column with no relation, so loading a row fetches nothing else.
 */
using FluentNHibernate.Mapping;

namespace Common.Sage.DB.Model
{
    public class rozrachunkiMap : ClassMap<rozrachunki>
    {
        public rozrachunkiMap()
        {
            Table("[FK].[rozrachunki]");
            LazyLoad();
            // The identity generator needs the database to assign id, so NHibernate runs the
            // INSERT as soon as the object is saved to learn the key, instead of waiting for the
            // flush. No Column call is given, so the column name is taken from the property, id.
            Id(x => x.id).GeneratedBy.Identity();
            // Column names are given as strings, so renaming a property leaves its column
            // unchanged, while renaming a column means editing the matching string here.
            Map(x => x.rodzaj).Column("rodzaj");
            Map(x => x.dokRok).Column("dokRok");
            Map(x => x.dokId).Column("dokId");
            Map(x => x.idDlaRozliczen).Column("idDlaRozliczen");
            Map(x => x.kontrahent).Column("kontrahent");

            Map(x => x.transNoty).Column("transNoty");
            Map(x => x.potencjalna).Column("potencjalna");
            Map(x => x.czyRozliczenie).Column("czyRozliczenie");

            Map(x => x.data).Column("data");
            Map(x => x.dataokr).Column("dataokr");
            Map(x => x.dSymbol).Column("dSymbol");
            Map(x => x.pozNum).Column("pozNum");
            Map(x => x.kwota).Column("kwota");
            Map(x => x.kwota_w).Column("kwota_w");
            Map(x => x.waluta).Column("waluta");
            Map(x => x.kurs).Column("kurs");
            Map(x => x.strona).Column("strona");
            Map(x => x.sKurs).Column("sKurs");
            Map(x => x.rozKurs).Column("rozKurs");
            Map(x => x.kursEuro).Column("kursEuro");
            Map(x => x.idDokRozK).Column("idDokRozK");
            Map(x => x.Uwagi).Column("Uwagi");

            Map(x => x.synt).Column("synt");
            Map(x => x.poz1).Column("poz1");
            Map(x => x.poz2).Column("poz2");
            Map(x => x.poz3).Column("poz3");
            Map(x => x.poz4).Column("poz4");
            Map(x => x.poz5).Column("poz5");

            Map(x => x.termin).Column("termin");
            Map(x => x.dataods).Column("dataods");
            Map(x => x.datanoty).Column("datanoty");
            Map(x => x.dataOstat).Column("dataOstat");

            Map(x => x.procent).Column("procent");
            Map(x => x.typOdsetek).Column("typOdsetek");

            Map(x => x.rozliczona).Column("rozliczona");
            Map(x => x.ksRozlicz).Column("ksRozlicz");
            Map(x => x.ksRoznKurs).Column("ksRoznKurs");

            Map(x => x.doRozlWal).Column("doRozlWal");
            Map(x => x.doRozlZl).Column("doRozlZl");

            Map(x => x.orgStrona).Column("orgStrona");
            Map(x => x.zaliczka).Column("zaliczka");
            Map(x => x.zaksTransZal).Column("zaksTransZal");

            Map(x => x.rokPrzeliczenia).Column("rokPrzeliczenia");
            Map(x => x.miesPrzeliczenia).Column("miesPrzeliczenia");

            Map(x => x.kursOtwarcia).Column("kursOtwarcia");

            Map(x => x.podstawaRKP).Column("podstawaRKP");
        }
    }
}
