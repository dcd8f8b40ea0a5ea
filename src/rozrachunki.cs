/*
 * A plain data object whose properties are all virtual auto-properties, as NHibernate needs for
 * the proxies it builds when loading lazily. It has no logic and no Equals override, so objects
 * are compared by reference. Nullable types such as int?, DateTime? and decimal? mark values that
 * may be absent. The plain value types always hold a value, starting at zero or DateTime.MinValue
 * on a new object.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using FluentNHibernate.Mapping;
using NHibernate;
using NHibernate.Criterion;

namespace Common.Sage.DB.Model
{
    /// <summary>
    /// A settlement row of FK.rozrachunki, mapped by rozrachunkiMap.
    /// </summary>
    public class rozrachunki
    {
        public virtual int id { get; set; }
        public virtual int rodzaj { get; set; }
        public virtual int? transakcja { get; set; }
        public virtual byte potencjalna { get; set; }
        public virtual byte czyRozliczenie { get; set; }
        public virtual int dokRok { get; set; }        
        public virtual int? dokId { get; set; }
        public virtual int? idDlaRozliczen { get; set; }
        public virtual short baza { get; set; }
        public virtual int? kontrahent { get; set; }
        public virtual int? kontrahentId { get; set; }
        public virtual int? pracownikId { get; set; }
        public virtual int? urzadSkarbowyId { get; set; }
        public virtual int? rachunekId { get; set; }
        public virtual int? transNoty { get; set; }
        public virtual DateTime? data { get; set; }
        /// <summary>
        /// dataokr is a plain DateTime while data, termin and the other dates are nullable, so
        /// dataokr can never be null and a new object starts at DateTime.MinValue.
        /// </summary>
        public virtual DateTime dataokr { get; set; }
        public virtual string dSymbol { get; set; }
        public virtual int pozNum { get; set; }
        public virtual decimal kwota { get; set; }
        public virtual decimal kwota_w { get; set; }
        public virtual string waluta { get; set; }
        public virtual decimal kurs { get; set; }
        public virtual int strona { get; set; }
        public virtual decimal sKurs { get; set; }
        public virtual decimal rozKurs { get; set; }
        public virtual decimal kursEuro { get; set; }
        public virtual int? idDokRozK { get; set; }
        public virtual string Uwagi { get; set; }
        public virtual int synt { get; set; }
        public virtual int poz1 { get; set; }
        public virtual int poz2 { get; set; }
        public virtual int poz3 { get; set; }
        public virtual int poz4 { get; set; }
        public virtual int poz5 { get; set; }
        public virtual DateTime? termin { get; set; }
        public virtual DateTime? dataods { get; set; }
        public virtual DateTime? datanoty { get; set; }
        public virtual DateTime? dataOstat { get; set; }
        /// <summary>
        /// procent through doRozlZl are nullable, so a null tells a missing value apart from zero.
        /// </summary>
        public virtual decimal? procent { get; set; }
        public virtual byte? typOdsetek { get; set; }
        public virtual short rozliczona { get; set; }
        public virtual decimal? ksRozlicz { get; set; }
        public virtual decimal? ksRoznKurs { get; set; }
        public virtual decimal? doRozlWal { get; set; }
        public virtual decimal? doRozlZl { get; set; }
        public virtual short orgStrona { get; set; }
        public virtual short? zaliczka { get; set; }
        public virtual short? zaksTransZal { get; set; }
        public virtual short? rokPrzeliczenia { get; set; }
        public virtual short? miesPrzeliczenia { get; set; }
        /// <summary>
        /// kursOtwarcia and podstawaRKP are double, unlike the decimal kurs fields, so mixing them
        /// in arithmetic needs an explicit cast and their values are binary fractions that may not
        /// be exact.
        /// </summary>
        public virtual double kursOtwarcia { get; set; }
        public virtual double? podstawaRKP { get; set; }
    }
}
