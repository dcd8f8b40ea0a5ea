/*
 * TrescDok reads rows of the FK.tresc table through TrescDokMap; the mapping is read-only, so
 * changes are never written back.
 */
using FluentNHibernate.Mapping;
using NHibernate;
using System;

namespace Common.Sage.DB.Model
{
    public class TrescDok
    {
        public TrescDok() { }

        public virtual int Id { get; set; }
        public virtual string Skrot { get; set; }
        public virtual short Typ { get; set; }
        public virtual string Tresc { get; set; }
    }

    public class TrescDokMap : ClassMap<TrescDok>
    {
        public TrescDokMap()
        {
            Table("FK.tresc");
            ReadOnly();
            LazyLoad();

            // No column or generator is named, so the key column is Id and its value is taken as
            // assigned.
            Id(x => x.Id);

            Map(x => x.Skrot).Column("skrot");
            Map(x => x.Typ).Not.Nullable().Column("typ");
            Map(x => x.Tresc).Not.Nullable().Column("tresc");

        }
    }
}
