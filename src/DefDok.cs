/*
 * Maps document definitions from FK.def_dok as read-only NHibernate entities keyed by the pair of
 * id and rokId, which DbCore's generic reads such as GetList can load.
 */
using FluentNHibernate.Mapping;

namespace Common.Sage.DB.Model
{
    public class DefDok
    {
        /// <summary>
        /// Key id składowa 1
        /// </summary>
        public virtual int Id { get; set; }
        /// <summary>
        /// Key rokId składowa 2
        /// </summary>
        public virtual int RokId { get; set; }
        public virtual string Skrot { get; set; }
        public virtual int Wzor { get; set; }
        public virtual string Nazwa { get; set; }
        public virtual int Rejestr { get; set; }
        public virtual short Zs { get; set; }
        public virtual short dForm { get; set; }

        /// <summary>
        /// Equality follows the composite key of Id and RokId, which NHibernate needs from
        /// composite-id classes. Hashing joins both values with a separator, so Id 12 with RokId 3
        /// hashes 12|3 and stays apart from Id 1 with RokId 23, which hashes 1|23.
        /// </summary>
        public override bool Equals(object obj)
        {
            DefDok other = obj as DefDok;
            if (other == null) return false;

            if (ReferenceEquals(this, other)) return true;
            return other.RokId == RokId && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return (Id.ToString() + "|" + RokId.ToString()).GetHashCode();
        }

        public override string ToString()
        {
            return $"[{Id}] {RokId} - {Skrot}, {Rejestr}, {Zs}";
        }

    }

    public class DefDokMap : ClassMap<DefDok>
    {
        public DefDokMap()
        {
            Table("[FK].[def_dok]");
            LazyLoad();

            // ReadOnly marks every mapped property as neither inserted nor updated, so changes
            // saved through NHibernate leave the table untouched.
            ReadOnly();
            CompositeId()
                .KeyProperty(x => x.Id, "id")
                .KeyProperty(x => x.RokId, "rokId");

            Map(x => x.Skrot).Column("dSkrot");
            Map(x => x.Wzor).Column("dWzor");
            Map(x => x.Nazwa).Column("dNazwa");
            Map(x => x.Rejestr).Column("rejestr");
            Map(x => x.Zs).Column("dZs");
        }
    }
}
