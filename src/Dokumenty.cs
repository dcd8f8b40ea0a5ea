/*
 * Maps documents in FK.dokumenty to NHibernate entities keyed by the pair of id and rokId, so the
 * same Id can repeat under different RokId values. DbCore reads them with GetDoc, by RokId and
 * Skrot, and with GetDocById, by both key parts. GetDocCount counts the same table with raw SQL by
 * datadok and wzorzec. Unlike DefDok and DefRej, the mapping is not read-only, so DbCore.Update
 * and Remove can change these rows.
 */
using FluentNHibernate.Mapping;
using System;

namespace Common.Sage.DB.Model
{
    public class Dokumenty
    {
        public virtual int RokId { get; set; }
        public virtual byte Zrodlo { get; set; }
        public virtual int Id { get; set; }
        public virtual Guid Uid { get; set; }
        /// <summary>
        /// Nullable properties such as this one, Tabela, NumerKsiegowania and Danekh carry a
        /// database NULL as null.
        /// </summary>
        public virtual Guid? UniqueZrodloNotKsiegi { get; set; }
        public virtual string Skrot { get; set; }
        public virtual int? Tabela { get; set; }
        public virtual string Waluta { get; set; }
        public virtual short OkresDK { get; set; }
        public virtual int Kontrahent { get; set; }
        public virtual string Nazwa { get; set; }
        public virtual int Numer { get; set; }
        /// <summary>
        /// Wzorzec is the column that DbCore.GetDocCount filters with its typ argument.
        /// </summary>
        public virtual int Wzorzec { get; set; }
        public virtual int Errors { get; set; }
        public virtual string Tresc { get; set; }
        public virtual DateTime Datawpr { get; set; }
        public virtual DateTime Datadok { get; set; }
        public virtual DateTime Dataokr { get; set; }
        public virtual DateTime DataOper { get; set; }
        public virtual DateTime Datawpl { get; set; }
        public virtual int IdRozrach { get; set; }
        public virtual decimal Kwota { get; set; }
        public virtual decimal Wkwota { get; set; }
        public virtual decimal KwotaZRow { get; set; }
        public virtual byte Typkursu { get; set; }
        public virtual string Sygnatura { get; set; }
        public virtual string Nip { get; set; }
        public virtual short Automat { get; set; }
        public virtual short Flag { get; set; }
        public virtual int NumerDK { get; set; }
        public virtual double SaldoPoczRK { get; set; }
        public virtual double SaldoZapRK { get; set; }
        public virtual int PrzeksKR { get; set; }
        public virtual double KwotaPozaRej { get; set; }
        public virtual decimal Kurs { get; set; }
        public virtual decimal KursEuro { get; set; }
        public virtual int? NumerKsiegowania { get; set; }
        public virtual int Flagi { get; set; }
        public virtual int TemplateId { get; set; }
        public virtual int Okres { get; set; }
        public virtual int EStatus { get; set; }
        public virtual int SDstatus { get; set; }
        public virtual int? Danekh { get; set; }
        public virtual short RodzajDK { get; set; }
        public virtual short MppFlags { get; set; }
        public virtual string AtrJpkV7 { get; set; }

        /// <summary>
        /// Two documents are equal when RokId and Id match, whatever their other fields hold.
        /// NHibernate relies on this in composite-key classes to tell whether two instances stand
        /// for one row.
        /// </summary>
        public override bool Equals(object obj)
        {
            Dokumenty other = obj as Dokumenty;
            if (other == null) return false;

            if (ReferenceEquals(this, other)) return true;
            return other.RokId == RokId && other.Id == Id;
        }

        /// <summary>
        /// Id 7 with RokId 2 hashes the string 7|2. The separator keeps Id 1 with RokId 23 apart
        /// from Id 12 with RokId 3, which would both read 123 without it.
        /// </summary>
        public override int GetHashCode()
        {
            return (Id.ToString() + "|" + RokId.ToString()).GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("[{0}] - {1}: {2}", Id, RokId, Nazwa);
        }

    }

    public class dokumentyMap : ClassMap<Dokumenty>
    {
        public dokumentyMap()
        {
            Table("[FK].[dokumenty]");
            LazyLoad();

            // Both key properties must be set before Update or Remove, since together they
            // identify the row. Uid is an ordinary mapped column and takes no part in identity.
            CompositeId()
                .KeyProperty(x => x.Id, "id")
                .KeyProperty(x => x.RokId, "rokId");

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
    /// <summary>
    /// Adds no members, so its instances carry exactly the Dokumenty properties under another type
    /// name.
    /// </summary>
    public class DokumentSave:Dokumenty
    {

    }
}
