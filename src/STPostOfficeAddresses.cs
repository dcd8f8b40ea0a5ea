/*
 * OfficeAddresses is one row of [SSCommon].[STPostOfficeAddresses], mapped by OfficeAddressesMap
 * with a trigger-filled Id. A new instance gets its own Guid and empty strings in every text
 * column, so an insert writes empty text rather than NULL for any field the caller leaves alone.
 * ContactGuid is the only nullable Guid and may be left unset.
 */
namespace Common.Sage.DB.Model
{
    using FluentNHibernate.Mapping;
    using System;
    using NHibernate;


    public class OfficeAddresses
    {
        public virtual int Id { get; set; }
        public virtual Guid Guid { get; set; } = Guid.NewGuid();
        public virtual Guid? ContactGuid { get; set; }
        public virtual string Street { get; set; } = "";
        public virtual string Commune { get; set; } = "";
        public virtual string District { get; set; } = "";
        public virtual string Place { get; set; } = "";
        public virtual string PostCode { get; set; } = "";
        public virtual string PostOffice { get; set; } = "";
        public virtual string ApartmentNo { get; set; } = "";
        public virtual string HouseNo { get; set; } = "";
        public virtual string Province { get; set; } = "";
        public virtual string Country { get; set; } = "";
        /// <summary>
        /// New addresses carry this literal as their name unless the caller overwrites it; loaded
        /// rows take the stored value instead.
        /// </summary>
        public virtual string AddressName { get; set; } = "adres domyślny";
        public virtual string PostOfficeBox { get; set; } = "";
    }

    public class OfficeAddressesMap : ClassMap<OfficeAddresses>
    {
        public OfficeAddressesMap()
        {
            Table("[SSCommon].[STPostOfficeAddresses]");
            // Lazy loading is off, so loads return a real OfficeAddresses instead of a proxy.
            Not.LazyLoad();


            Id(x => x.Id).GeneratedBy.TriggerIdentity().Column("Id");

            Map(x => x.Guid).Column("Guid");
            Map(x => x.ContactGuid).Column("ContactGuid");
            Map(x => x.Street).Column("Street");
            Map(x => x.Commune).Column("Commune");
            Map(x => x.District).Column("District");
            Map(x => x.Place).Column("Place");
            Map(x => x.PostCode).Column("PostCode");
            Map(x => x.PostOffice).Column("PostOffice");
            Map(x => x.ApartmentNo).Column("ApartmentNo");
            Map(x => x.HouseNo).Column("HouseNo");
            Map(x => x.Province).Column("Province");
            Map(x => x.Country).Column("Country");
            Map(x => x.AddressName).Column("AddressName");
            Map(x => x.PostOfficeBox).Column("PostOfficeBox");
        }
    }

}
