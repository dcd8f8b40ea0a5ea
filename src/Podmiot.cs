/*
 * Kontrahent is a persisted row of [SSCommon].[STContractors], and KontrahentMap tells Fluent
 * NHibernate which column each property maps to. The properties are virtual because the mapping
 * enables lazy loading, and the proxy subclasses it needs must override them. A new Kontrahent
 * starts with a fresh Guid and with empty strings in every text field except Shortcut, which stays
 * null.
 */
namespace Common.Sage.DB.Model
{
    using FluentNHibernate.Mapping;
    using System;
    using NHibernate;

    public class Kontrahent
    {
        public virtual int Id { get; set; }
        public virtual Guid Guid { get; set; } = Guid.NewGuid();
        public virtual string Name { get; set; } = "";
        public virtual string Shortcut { get; set; }
        public virtual string NIP { get; set; } = "";
        public virtual string PESEL { get; set; } = "";
        public virtual string REGON { get; set; } = "";
        public virtual string NIP_UE { get; set; } = "";
        public virtual Guid? ContactGuid { get; set; }
        public virtual bool VIES { get; set; }
        public virtual bool VATPayerActive { get; set; }
        public virtual Guid MainElement { get; set; }
    }

    public class KontrahentMap : ClassMap<Kontrahent>
    {
        public KontrahentMap()
        {
            Table("[SSCommon].[STContractors]");
            LazyLoad();

            // The database fills Id through a trigger and NHibernate reads it back after the
            // insert, so Id need not be set before saving.
            Id(x => x.Id).GeneratedBy.TriggerIdentity().Column("Id");

            Map(x => x.Name).Column("Name");
            Map(x => x.Shortcut).Column("Shortcut");
            Map(x => x.NIP).Column("NIP");
            Map(x => x.PESEL).Column("PESEL");
            Map(x => x.REGON).Column("REGON");
            Map(x => x.NIP_UE).Column("NIP_UE");
            Map(x => x.Guid).Column("Guid");
            Map(x => x.ContactGuid).Column("ContactGuid");
            Map(x => x.VIES).Column("VIES");
            Map(x => x.VATPayerActive).Column("VATPayerActive");
            Map(x => x.MainElement).Column("MainElement");
        }
    }

}
