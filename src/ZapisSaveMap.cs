/*
 * Maps ZapisSave onto the same zapisy table that ZapisyMap uses, but keyed by a single
 * database-generated id instead of the id/rokId pair, so new rows can be inserted without choosing
 * an id. The other columns map to the same names as in ZapisyMap.
 */
using FluentNHibernate.Mapping;

namespace Common.Sage.DB.Model;

    public class ZapisSaveMap : ClassMap<ZapisSave>
    {
        public ZapisSaveMap()
        {
            Table("[FK].[zapisy]");
            // Explicit polymorphism keeps queries for Zapisy from also loading these rows as
            // ZapisSave objects; only queries that name ZapisSave return them.
            Polymorphism.Explicit();
            LazyLoad();

            // Identity means the database assigns the id on insert, so NHibernate must run the
            // insert when the object is saved in order to learn its id.
            Id(x => x.Id).GeneratedBy.Identity();
            Map(x => x.Uid).Column("uid");
            Map(x => x.NumerDok).Column("numerDok");
            Map(x => x.NrRozbKP).Column("nrRozbKP");
            // Here rokId is a plain column, whereas ZapisyMap makes it part of the key.
            Map(x => x.RokId).Column("rokId");
            Map(x => x.Waluta).Column("waluta");
            Map(x => x.Tabela).Column("tabela");
            Map(x => x.IdDlaRozliczen).Column("idDlaRozliczen");
            Map(x => x.Dokument).Column("dokument");
            Map(x => x.Pozycja).Column("pozycja");
            Map(x => x.Rozbicie).Column("rozbicie");
            Map(x => x.Typopisu).Column("typopisu");
            Map(x => x.TypRozb).Column("typRozb");
            Map(x => x.Kwota).Column("kwota");
            Map(x => x.Wkwota).Column("wkwota");
            Map(x => x.ZapisRownolegly).Column("zapisRownolegly");
            Map(x => x.Strona).Column("strona");
            Map(x => x.Automat).Column("automat");
            Map(x => x.KontoRap).Column("kontoRap");
            Map(x => x.Dataokr).Column("dataokr");
            Map(x => x.DataZap).Column("dataZap");
            Map(x => x.Opis).Column("opis");
            Map(x => x.Synt).Column("synt");
            Map(x => x.Poz1).Column("poz1");
            Map(x => x.Poz2).Column("poz2");
            Map(x => x.Poz3).Column("poz3");
            Map(x => x.Poz4).Column("poz4");
            Map(x => x.Poz5).Column("poz5");
            Map(x => x.Typkursu).Column("typkursu");
            Map(x => x.Kurs).Column("kurs");
            Map(x => x.PrzeksKR).Column("przeksKR");
            Map(x => x.KursEuro).Column("kursEuro");
            Map(x => x.ZapisVat).Column("zapisVat");
            Map(x => x.Przeks).Column("przeks");
        }
    }
