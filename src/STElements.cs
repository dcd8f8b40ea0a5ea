/*
 * STElements maps a row of [SSCommon].[STElements], with ElementId filled by a database trigger
 * and read back by NHibernate after the insert.
 */
namespace Common.Sage.DB.Model
{
    using FluentNHibernate.Mapping;
    using System;
    using NHibernate;

    public class STElements
    {
        public virtual int ElementId { get; set; }

        public virtual System.Guid Guid { get; set; }

        public virtual string Title { get; set; } = "";

        public virtual bool Active { get; set; }

        /// <summary>
        /// This is a plain int column with no References mapping, so loading an element never loads
        /// a related row, and any lookup by this value is up to the caller.
        /// </summary>
        public virtual int ElementKindId { get; set; }

        public virtual string AccountNo { get; set; } = "";
        public virtual string Description { get; set; } = "";
        public virtual string Shortcut { get; set; } = "";
        public virtual int Position { get; set; }
        public virtual int ObjVer { get; set; }
    }

    public class STElementsMap : ClassMap<STElements>
    {
        public STElementsMap()
        {
            Table("[SSCommon].[STElements]");
            LazyLoad();


            Id(x => x.ElementId).Column("ElementId").GeneratedBy.TriggerIdentity();


            Map(x => x.Guid).Column("Guid");
            Map(x => x.Title).Column("Title");
            Map(x => x.Active).Column("Active");
            Map(x => x.AccountNo).Column("AccountNo");
            Map(x => x.Description).Column("Description");
            Map(x => x.ElementKindId).Column("ElementKindId");
            Map(x => x.Shortcut).Column("Shortcut");
            Map(x => x.Position).Column("Position");
            // ObjVer is mapped as an ordinary column, not as a Version, so NHibernate neither
            // increments nor checks it on update.
            Map(x => x.ObjVer).Column("ObjVer");

        }
    }
}
