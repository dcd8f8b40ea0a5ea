/*
 * Waluty reads rows of [FK].[waluty] without writing them back, since the mapping is read-only.
 */
using FluentNHibernate.Mapping;
using NHibernate;

namespace Common.Sage.DB.Model
{
    public class Waluty
    {
        public virtual string Skrot { get; set; }
        public virtual int Id { get; set; }
        public virtual string Nazwa { get; set; }
    }

    public class WalutyMap : ClassMap<Waluty>
    {
        public WalutyMap()
        {
            Table("[FK].[waluty]");
            ReadOnly();
            LazyLoad();

            // The key is the Skrot string, not Id, which is only a plain id column, so identity
            // within the session follows Skrot.
            Id(x => x.Skrot);

            Map(x => x.Nazwa).Column("nazwa");
            Map(x => x.Id).Column("id");
        }
    }
}
