/*
 * STCompanyData mirrors a row of [SSCommon].[STCompanyData], and STCompanyDataMap binds its
 * properties to columns for Fluent NHibernate. Only Id and the properties named in Map calls are
 * read from or written to the table. Guid, CompanyGuid and PESEL have no column here and keep
 * whatever value the program gives them in memory.
 */
namespace Common.Sage.DB.Model
{
    using FluentNHibernate.Mapping;
    using System;
    using NHibernate;

    public class STCompanyData
    {

        public virtual int Id { get; set; }
        public virtual string Guid { get; set; }
        public virtual System.Guid CompanyGuid { get; set; }
        public virtual string Name { get; set; }
        public virtual string ShortName { get; set; }
        public virtual System.Guid ContactGuid { get; set; }
        public virtual string PESEL { get; set; }
        public virtual string REGON { get; set; }
        public virtual string NIP { get; set; }
        public virtual string NIP_UE { get; set; }
        public virtual bool Vies { get; set; }
    }

    public class STCompanyDataMap : ClassMap<STCompanyData>
    {
        public STCompanyDataMap()
        {
            Table("[SSCommon].[STCompanyData]");
            LazyLoad();

            // The key is taken as assigned and must be set before saving.
            Id(x => x.Id).GeneratedBy.Assigned();
            Map(x => x.Name).Column("Name");
            Map(x => x.ShortName).Column("ShortName");
            Map(x => x.NIP).Column("NIP");
            Map(x => x.NIP_UE).Column("NIP_UE");
            Map(x => x.Vies).Column("Vies");
            Map(x => x.ContactGuid).Column("ContactGuid");
            Map(x => x.REGON).Column("REGON");
        }
    }

}
