/*
 * Tells FluentNHibernate how to load and save DokumentSave objects in the [FK].[dokumenty] table.
 * Everything happens in the constructor of one ClassMap, which NHibernate reads when it builds its
 * session factory. The database supplies the key, and every other property is paired with a column
 * named explicitly. The map sets no ReadOnly, so these entities are written as well as read.
 */
using FluentNHibernate.Mapping;

namespace Common.Sage.DB.Model
{
    public class DokumentSaveMap : ClassMap<DokumentSave>
    {
        public DokumentSaveMap()
        {
            Table("[FK].[dokumenty]");
            // Explicit polymorphism means NHibernate returns DokumentSave rows only from queries
            // that name this class, not from queries over a base class or an interface it
            // implements.
            Polymorphism.Explicit();
            // Lazy loading hands out proxies, which work only while the entity's mapped members
            // stay virtual.
            LazyLoad();

            // With an identity key the database assigns Id on insert, so NHibernate runs the
            // INSERT as soon as Save is called, to read the new value back, rather than waiting
            // for Flush.
            Id(x => x.Id).GeneratedBy.Identity();
            //... pozostałe pola
            Map(x => x.RokId).Column("rokId");
            Map(x => x.Uid).Column("uid");
            Map(x => x.Zrodlo).Column("zrodlo");
            Map(x => x.Skrot).Column("skrot");
            Map(x => x.Tabela).Column("tabela");
            Map(x => x.Waluta).Column("waluta");
            Map(x => x.OkresDK).Column("okresDK");
            Map(x => x.Kontrahent).Column("kontrahent");
            Map(x => x.Nazwa).Column("nazwa");
            Map(x => x.Numer).Column("numer");
            Map(x => x.Wzorzec).Column("wzorzec");
            Map(x => x.Errors).Column("errors");
            Map(x => x.Tresc).Column("tresc");
            Map(x => x.Datawpr).Column("datawpr");
            Map(x => x.Datadok).Column("datadok");
            Map(x => x.Dataokr).Column("dataokr");
            Map(x => x.DataOper).Column("dataOper");
            Map(x => x.Datawpl).Column("datawpl");
            Map(x => x.IdRozrach).Column("idRozrach");
            Map(x => x.Kwota).Column("kwota");
            Map(x => x.Wkwota).Column("wkwota");
            Map(x => x.KwotaZRow).Column("kwotaZRow");
            Map(x => x.Typkursu).Column("typkursu");
            Map(x => x.Sygnatura).Column("sygnatura");
            Map(x => x.Nip).Column("nip");
            Map(x => x.Automat).Column("automat");
            Map(x => x.Flag).Column("flag");
            Map(x => x.NumerDK).Column("numerDK");
            Map(x => x.SaldoPoczRK).Column("saldoPoczRK");
            Map(x => x.SaldoZapRK).Column("saldoZapRK");
            Map(x => x.PrzeksKR).Column("przeksKR");
            Map(x => x.KwotaPozaRej).Column("kwotaPozaRej");
            Map(x => x.Kurs).Column("kurs");
            Map(x => x.KursEuro).Column("kursEuro");
            Map(x => x.Flagi).Column("flagi");
            Map(x => x.TemplateId).Column("templateId");
            Map(x => x.Okres).Column("okres");
            Map(x => x.EStatus).Column("eStatus");
            Map(x => x.SDstatus).Column("SDstatus");
            Map(x => x.Danekh).Column("danekh");
            Map(x => x.RodzajDK).Column("rodzajDK");
            Map(x => x.UniqueZrodloNotKsiegi).Column("uniqueZrodloNotKsiegi");
            Map(x => x.NumerKsiegowania).Column("numerKsiegowania");
            Map(x => x.AtrJpkV7).Column("atrJpkV7");
            Map(x => x.MppFlags).Column("mppFlags");
        }
    }
}
