/*
 * STTeleContacts maps rows of [SSCommon].[STTeleItContacts], a table whose name differs from the
 * class name, with a trigger-generated Id. Guid and ContactGuid get no default value, so the
 * caller sets them before saving.
 */
namespace Common.Sage.DB.Model
{
    using FluentNHibernate.Mapping;
    using System;
    using NHibernate;

    public class STTeleContacts
    {

        public virtual int Id { get; set; }
        public virtual System.Guid Guid { get; set; }
        public virtual System.Guid ContactGuid { get; set; }
        public virtual string Name { get; set; } = "";
        public virtual string Telephone1 { get; set; } = "";
        public virtual string Telephone2 { get; set; } = "";
        public virtual string Telephone3 { get; set; } = "";
        /// <summary>
        /// Email1 and WWW have no default, so unless set they stay null and are written as NULL,
        /// while the other text columns get empty strings.
        /// </summary>
        public virtual string Email1 { get; set; }
        public virtual string Email2 { get; set; } = "";
        public virtual string WWW { get; set; }
    }

    public class STTeleContactsMap : ClassMap<STTeleContacts>
    {
        public STTeleContactsMap()
        {
            Table("[SSCommon].[STTeleItContacts]");
            LazyLoad();

            Id(x => x.Id).Column("Id").GeneratedBy.TriggerIdentity();

            Map(x => x.Guid).Column("Guid");
            Map(x => x.Name).Column("Name");
            Map(x => x.ContactGuid).Column("ContactGuid");
            Map(x => x.Telephone1).Column("Telephone1");
            Map(x => x.Telephone2).Column("Telephone2");
            Map(x => x.Telephone3).Column("Telephone3");
            Map(x => x.Email1).Column("Email1");
            Map(x => x.Email2).Column("Email2");
            Map(x => x.WWW).Column("WWW");
        }
    }
}
