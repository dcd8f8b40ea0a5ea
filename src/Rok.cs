using System;
using FluentNHibernate.Mapping;

namespace Common.Sage.DB.Model
{
    /// <summary>
    /// One fiscal year, giving its directory name and its start and end dates.
    /// </summary>
    public class Rok
    {
        /// <summary>
        /// Klucz główny
        /// </summary>
        public virtual int RokId { get; set; }

        /// <summary>
        /// Nazwa katalogu
        /// </summary>
        public virtual string Katalog { get; set; }

        /// <summary>
        /// Początek roku
        /// </summary>
        public virtual DateTime Poczatek { get; set; }

        /// <summary>
        /// Koniec roku
        /// </summary>
        public virtual DateTime Koniec { get; set; }
    }

    /// <summary>
    /// ROKMap
    /// </summary>
    public class RokMap : ClassMap<Rok>
    {
        public RokMap()
        {
            Table("[FK].[FROK]");
            // Read-only: years are looked up here and never changed through this map.
            ReadOnly();
            LazyLoad();

            // No generator is given, so the key value comes from the stored row.
            Id(x => x.RokId);
            Map(x => x.Katalog).Column("katalog");
            Map(x => x.Poczatek).Column("poczatek");
            Map(x => x.Koniec).Column("koniec");
        }
    }

}
