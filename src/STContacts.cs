/*
 * STContacts is a row of [SSCommon].[STContacts] mapped through STContactsMap, with a
 * trigger-filled Id that NHibernate reads back after each insert.
 */
namespace Common.Sage.DB.Model
{
    using FluentNHibernate.Mapping;
    using System;
    using NHibernate;

    public class STContacts
    {
        public virtual int Id { get; set; }
        public virtual System.Guid Guid { get; set; }
        public virtual string Name { get; set; } = "";
        /// <summary>
        /// This is nullable so that a NULL in MainPostOfficeAddress loads as null instead of
        /// failing the conversion to Guid.
        /// </summary>
        public virtual System.Nullable<System.Guid> MainPostOfficeAddress { get; set; }
    }

    public class STContactsMap : ClassMap<STContacts>
    {
        public STContactsMap()
        {
            Table("[SSCommon].[STContacts]");
            LazyLoad();

            Id(x => x.Id).Column("Id").GeneratedBy.TriggerIdentity();

            Map(x => x.Guid).Column("Guid");
            Map(x => x.Name).Column("Name");
            Map(x => x.MainPostOfficeAddress).Column("MainPostOfficeAddress");
        }
    }
}
