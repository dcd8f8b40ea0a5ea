/*
 * STClassif holds one row of [SSCommon].[STContractorsClassification], keyed by a Guid that the
 * caller assigns, with ElementId and three optional Guid columns.
 */
namespace Common.Sage.DB.Model
{
    using FluentNHibernate.Mapping;
    using System;
    using NHibernate;

    public class STClassif
    {
        public virtual Guid? Guid { get; set; }

        public virtual System.Guid ElementId { get; set; }

        public virtual Nullable<Guid> CDim_ZnacznikKh { get; set; }

        public virtual Nullable<Guid> CDim_RodzajKh { get; set; }

        public virtual Nullable<Guid> CDim_KatalogKh { get; set; }
    }

    public class STClassifMap : ClassMap<STClassif>
    {
        public STClassifMap()
        {
            Table("[SSCommon].[STContractorsClassification]");
            // Lazy loading is off for this class, so a load yields the real object instead of a
            // proxy.
            Not.LazyLoad();


            // With an assigned key, NHibernate inserts whatever Guid is set, so Guid must be
            // filled in before saving.
            Id(x => x.Guid).Column("Guid").GeneratedBy.Assigned();
            Map(x => x.ElementId).Column("ElementId");
            Map(x => x.CDim_ZnacznikKh).Column("CDim_ZnacznikKh");
            Map(x => x.CDim_RodzajKh).Column("CDim_RodzajKh");
            Map(x => x.CDim_KatalogKh).Column("CDim_KatalogKh");
        }
    }

}
