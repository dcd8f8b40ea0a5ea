using FluentNHibernate.Mapping;

namespace Common.Sage.DB.Model
{
    /// <summary>
    /// Wykorzystuje ten format danych do tworzenia rejestrów VAT
    /// </summary>
    public class DaneKh
    {
        /// <summary>
        /// Id
        /// </summary>
        public virtual int Id { get; set; }

        /// <summary>
        /// nazwa
        /// </summary>
        public virtual string nazwa { get; set; }

        /// <summary>
        /// nip
        /// </summary>
        public virtual string nip { get; set; }

        /// <summary>
        /// kraj
        /// </summary>
        public virtual string kraj { get; set; }

        /// <summary>
        /// miejscowość
        /// </summary>
        public virtual string miejscowosc { get; set; }

        /// <summary>
        /// ulica
        /// </summary>
        public virtual string ulica { get; set; }

        /// <summary>
        /// dom
        /// </summary>
        public virtual string dom { get; set; }

        /// <summary>
        /// lokal
        /// </summary>
        public virtual string lokal { get; set; }

        /// <summary>
        /// kod pocztowy
        /// </summary>
        public virtual string kodPocztowy { get; set; }

        /// <summary>
        /// poczta
        /// </summary>
        public virtual string poczta { get; set; }

        /// <summary>
        /// baz danychz której pobierane są dane (rok)
        /// </summary>
        public virtual short baza { get; set; }

        /// <summary>
        /// id kontrahenta z bazy sage
        /// </summary>
        public virtual int? kontrahent { get; set; }
    }

    /// <summary>
    /// Maps contractor data rows in FK.DaneKh.
    /// </summary>
    public class DaneKhMap : ClassMap<DaneKh>
    {
        public DaneKhMap()
        {
            Table("[FK].[DaneKh]");
            // Eager loading returns plain objects that stay usable after DbCore closes the
            // session, which it does after each query.
            Not.LazyLoad();
            // The database assigns the id on insert, so any Id set before Save is not used.
            Id(x => x.Id).GeneratedBy.Identity().Column("id");
            Map(x => x.nazwa).Column("nazwa");
            Map(x => x.nip).Column("nip");
            Map(x => x.kraj).Column("kraj");
            Map(x => x.miejscowosc).Column("miejscowosc");
            Map(x => x.ulica).Column("ulica");
            Map(x => x.dom).Column("dom");
            Map(x => x.lokal).Column("lokal");
            Map(x => x.kodPocztowy).Column("kodPocztowy");
            Map(x => x.poczta).Column("poczta");
            // baza is a short and kontrahent is nullable, so rows without a contractor id load
            // without error.
            Map(x => x.baza).Column("baza");
            Map(x => x.kontrahent).Column("kontrahent");
        }
    }
}
