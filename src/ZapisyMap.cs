/*
 * Maps Zapisy onto the FK.zapisy table, keyed by the id and rokId columns together, with each
 * other column mapped to a property of matching name. ZapisSaveMap maps the same table for its
 * subclass.
 */
using FluentNHibernate.Mapping;
namespace Common.Sage.DB.Model;

public class ZapisyMap : ClassMap<Zapisy>
{
    public ZapisyMap()
    {
        Table("[FK].[zapisy]");
        // Lazy loading lets NHibernate return proxies for Zapisy that read their columns on first
        // access.
        LazyLoad();

        // A composite key has no generator, so both Id and RokId must be set before saving. A row
        // is identified only by the pair, so the same id under two rokId values is two separate
        // records.
        CompositeId()
           .KeyProperty(x => x.Id, "id")
           .KeyProperty(x => x.RokId, "rokId");

        Map(x => x.Uid).Column("uid");
        Map(x => x.NumerDok).Column("numerDok");
        Map(x => x.NrRozbKP).Column("nrRozbKP");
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
