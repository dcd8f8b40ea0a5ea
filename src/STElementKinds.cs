/*
 * STElementKinds maps rows of [SSCommon].[STElementKinds] to objects with a trigger-generated
 * ElementKindId key, a Guid, and a Name that defaults to an empty string on new instances.
 */
namespace Common.Sage.DB.Model
{
    using FluentNHibernate.Mapping;
    using System;
    using NHibernate;

    public class STElementKinds
    {
        public virtual int ElementKindId { get; set; }
        public virtual System.Guid Guid { get; set; }
        public virtual string Name { get; set; } = "";
    }

    

    public class STElementKindsMap : ClassMap<STElementKinds>
    {
        public STElementKindsMap()
        {
            Table("[SSCommon].[STElementKinds]");
            LazyLoad();


            Id(x => x.ElementKindId).Column("ElementKindId").GeneratedBy.TriggerIdentity();
            

            Map(x => x.Guid).Column("Guid");
            Map(x => x.Name).Column("Name");
          
        }
    }
}
