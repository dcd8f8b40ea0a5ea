/*
 * Maps RejVat objects to the [FK].[rejVat] table for both reading and writing, since the map sets
 * no ReadOnly. The key is never generated, and the other mapped properties are each paired with a
 * column named explicitly. DateTime? and int? properties can hold NULL, while the plain value-type
 * ones cannot. RejVat keeps the default reference equality, but within one NHibernate session the
 * session's identity map still resolves equal keys to one shared instance.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using NHibernate.Criterion;
using FluentNHibernate.Mapping;

namespace Common.Sage.DB.Model
{
    public class RejVat
    {
        public virtual int Id { get; set; }
        public virtual int Def { get; set; }
        public virtual DateTime? Okres { get; set; }
        public virtual int RokDok { get; set; }
        public virtual int DId { get; set; }
        public virtual int Typabc { get; set; }
        public virtual DateTime? Datadok { get; set; }
        public virtual DateTime? DataWS { get; set; }
        public virtual String Nip { get; set; }
        public virtual int Nienaliczany { get; set; }
        public virtual DateTime? DataKor { get; set; }
        public virtual String NumerKor { get; set; }
        public virtual double Stawka { get; set; }
        public virtual Decimal Brutto { get; set; }
        public virtual Decimal Netto { get; set; }
        public virtual Decimal Vat { get; set; }
        public virtual bool Ue { get; set; }
        public virtual bool Usluga { get; set; }
        public virtual Decimal BruttoWaluta { get; set; }
        public virtual Decimal NettoWaluta { get; set; }
        public virtual Decimal VatWaluta { get; set; }
        public virtual String NumerWl { get; set; }
        public virtual Decimal Dozaplaty { get; set; }
        public virtual int PozNum { get; set; }
        public virtual int RozId { get; set; }
        public virtual short sOczek { get; set; }
        public virtual int? Kontrahent { get; set; }
        public virtual int? KontrahentStalyId { get; set; }
        public virtual int? KontrahentJednId { get; set; }
        public virtual int OkrDok { get; set; }
        public virtual int Oczek { get; set; }
        public virtual int? Danekh { get; set; }
        public virtual string AtrJpkV7 { get; set; }
    }

    public class RejVatMap : ClassMap<RejVat>
    {
        public RejVatMap()
        {
            Table("[FK].[rejVat]");
            // Lazy loading hands out proxies, so every mapped property has to stay virtual.
            LazyLoad();
            // The key is assigned, so the caller must supply the Id before saving a new entry.
            Id(x => x.Id).GeneratedBy.Assigned();
            Map(x => x.Def).Column("def");
            // Okres, Datadok, DataWS and DataKor are DateTime?, so a NULL in these columns loads
            // as null instead of failing.
            Map(x => x.Okres).Column("okres");
            Map(x => x.RokDok).Column("rokDok");
            Map(x => x.OkrDok).Column("okrDok");
            Map(x => x.DId).Column("dId");
            Map(x => x.Typabc).Column("typabc");
            Map(x => x.Datadok).Column("datadok");
            Map(x => x.DataWS).Column("dataWS");
            Map(x => x.Nip).Column("nip");
            Map(x => x.Nienaliczany).Column("nienaliczany");
            Map(x => x.DataKor).Column("dataKor");
            Map(x => x.NumerKor).Column("numerKor");
            // Stawka is a double while Brutto, Netto and Vat are decimal, so C# will not combine
            // the rate with an amount in arithmetic until one side is cast, and its value is a
            // binary fraction that may not be exact.
            Map(x => x.Stawka).Column("stawka");
            Map(x => x.Brutto).Column("brutto");
            Map(x => x.Netto).Column("netto");
            Map(x => x.Dozaplaty).Column("dozaplaty");
            Map(x => x.Vat).Column("vat");
            Map(x => x.Ue).Column("ue");
            Map(x => x.Usluga).Column("usluga");
            // Oczek (an int, column Oczek) and sOczek (a short, column sOczek) map two separate
            // columns, not one value in two sizes.
            Map(x => x.Oczek).Column("Oczek");
            Map(x => x.sOczek).Column("sOczek");
            Map(x => x.BruttoWaluta).Column("bruttoWaluta");
            Map(x => x.NettoWaluta).Column("nettoWaluta");
            Map(x => x.VatWaluta).Column("vatWaluta");
            Map(x => x.RozId).Column("RozId");
            Map(x => x.PozNum).Column("pozNum");
            Map(x => x.NumerWl).Column("numerWl");
            // The three Kontrahent ids are int?, so a row may carry none, one or several of them.
            Map(x => x.Kontrahent).Column("kontrahent");
            Map(x => x.KontrahentJednId).Column("kontrahentJednId");
            Map(x => x.KontrahentStalyId).Column("kontrahentStalyId");
            Map(x => x.AtrJpkV7).Column("atrJpkV7");
        }
    }

}
