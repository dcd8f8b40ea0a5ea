/*
 * Maps register definitions from FK.defRej as read-only NHibernate entities. The key uses the
 * default column for Id, and the other properties map to columns with r and def prefixes.
 */
using FluentNHibernate.Mapping;

namespace Common.Sage.DB.Model
{
    /// <summary>
    /// definicja rejestru
    /// </summary>
    public class DefRej
    {
        public virtual int Id { get; set; }
        public virtual string Nazwa { get; set; }
        public virtual short Zs { get; set; }
        public virtual short DefAbc { get; set; }
        public virtual double DefStawka { get; set; }

    }

    public class DefRejMap : ClassMap<DefRej>
    {
        public DefRejMap()
        {
            Table("[FK].[defRej]");
            ReadOnly();
            LazyLoad();
            Id(x => x.Id);
            Map(x => x.Nazwa).Column("rNazwa");
            Map(x => x.Zs).Column("rZs");
            Map(x => x.DefAbc).Column("defAbc");
            Map(x => x.DefStawka).Column("defStawka");
        }
    }
}
