/*
 * Maps rows of [FK].[kursy] to Kursy objects for reading only. Because of ReadOnly, NHibernate
 * never writes changes made to a loaded Kursy back to the table.
 */
using System;
using FluentNHibernate.Mapping;

namespace Common.Sage.DB.Model
{
    public class Kursy
    {
        public virtual int Id { get; set; }
        public virtual DateTime Data { get; set; }
        public virtual string Symbol { get; set; }
        public virtual string Waluta { get; set; }
        public virtual string Tabela { get; set; }
        public virtual decimal Zakup { get; set; }
        public virtual decimal Sprz { get; set; }
        public virtual bool Uzyte { get; set; }
    }

    public class KursyMap : ClassMap<Kursy>
    {
        public KursyMap()
        {
            Table("[FK].[kursy]");
            ReadOnly();
            LazyLoad();

            // No column is named for the key, so it takes the property's name.
            Id(x => x.Id);
            Map(x => x.Data).Column("data");
            Map(x => x.Symbol).Column("symbol");
            Map(x => x.Waluta).Column("waluta");
            Map(x => x.Tabela).Column("tabela");
            Map(x => x.Zakup).Column("zakup");
            Map(x => x.Sprz).Column("sprz");
            Map(x => x.Uzyte).Column("uzyte");
        }
    }

}
