/*
 * STUsers exposes Id, LoginName and Hidden from [SSCommon].[STUsers] for reading only.
 */
namespace Common.Sage.DB.Model
{
    using FluentNHibernate.Mapping;
    using NHibernate;

    public class STUsers
    {

        public virtual int Id { get; set; }
        public virtual bool Hidden { get; set; }
        public virtual string LoginName { get; set; } = "";
    }

    public class STUsersMap : ClassMap<STUsers>
    {
        public STUsersMap()
        {
            Table("[SSCommon].[STUsers]");
            LazyLoad();
            // ReadOnly marks the class immutable, so changes made to loaded users are never
            // flushed back to the table.
            ReadOnly();

            Id(x => x.Id).Column("Id");

            Map(x => x.LoginName).Column("LoginName");
            Map(x => x.Hidden).Column("Hidden");
        }
    }
}
