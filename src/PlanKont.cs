/*
 * Maps read-only rows of [FK].[plankont] to PlanKont objects, keyed by Id together with RokId, so
 * one Id can appear once per RokId. Equals and GetHashCode compare the same pair, which NHibernate
 * needs for a composite key held on the entity. Typ1 to Typ5 hold one value per level. LastPoziom
 * counts the filled levels starting from the first, and TypPoziomu reads a level by its 1-based
 * number.
 */
using System;
using FluentNHibernate.Mapping;

namespace Common.Sage.DB.Model
{
    public class PlanKont
    {
        public virtual int RokId { get; set; }

        public virtual int Id { get; set; }

        public virtual byte Analit { get; set; }
        
        public virtual byte Typ { get; set; }
        
        public virtual byte Podtyp { get; set; }
        
        public virtual byte Flagi { get; set; }
        
        public virtual string Skrot { get; set; }

        public virtual string Nazwa { get; set; }

        public virtual int Syntet { get; set; }
        
        public virtual int Wart1 { get; set; }
        
        public virtual int Wart2 { get; set; }
        
        public virtual int Wart3 { get; set; }
        
        public virtual int Wart4 { get; set; }
        
        public virtual int Wart5 { get; set; }
        
        public virtual int Typ1 { get; set; }
        
        public virtual int Typ2 { get; set; }
        
        public virtual int Typ3 { get; set; }
        
        public virtual int Typ4 { get; set; }
        
        public virtual int Typ5 { get; set; }
        
        public virtual bool Listek { get; set; }

        public virtual Guid Guid { get; set; }

        public override bool Equals(object obj)
        {
            PlanKont t = obj as PlanKont;
            if (t == null)
            {
                return false;
            }
            else if (Object.ReferenceEquals(this, t))
            {
                return true;
            }

            // Only the key pair counts, so two objects for the same row but with different Nazwa
            // or Skrot are equal.
            return t.RokId == this.RokId && t.Id == this.Id;
        }

        public override int GetHashCode()
        {
            // Id comes first, so Id 12 with RokId 3 hashes the text "12|3"; the bar keeps it apart
            // from Id 1 with RokId 23, which gives "1|23".
            return (this.Id.ToString() + "|" + this.RokId.ToString()).GetHashCode();
        }

        /// <summary>
        /// Returns how many levels are filled, found by taking the first empty level type. Example:
        /// Typ1 = 3, Typ2 = 5 and Typ3 = 0 gives 2. No level set gives 0 and all five set gives 5.
        /// </summary>
        public virtual int LastPoziom()
        {
            // The checks run in order and stop at the first zero, so a gap hides every later
            // level: Typ1 = 3, Typ2 = 0 and Typ3 = 7 still gives 1.
            if (Typ1 == 0)
            {
                return 0;
            }
            else if (Typ2 == 0)
            {
                return 1;
            }
            else if (Typ3 == 0)
            {
                return 2;
            }
            else if (Typ4 == 0)
            {
                return 3;
            }
            else if (Typ5 == 0)
            {
                return 4;
            }
            else
            {
                return 5;
            }
        }

        public virtual int TypPoziomu(int poziom)
        {
            // Levels are numbered from 1. A level of 0, a negative number or anything above 5
            // falls through and returns 0, the same value as an empty level, so a caller cannot
            // tell the two cases apart.
            switch (poziom)
            {
                case 1: return Typ1;
                case 2: return Typ2;
                case 3: return Typ3;
                case 4: return Typ4;
                case 5: return Typ5;
            }
            return 0;
        }

    }

    /// <summary>
    /// PLANKONTMap
    /// </summary>
    public class PlanKontMap : ClassMap<PlanKont>
    {
        public PlanKontMap()
        {
            Table("[FK].[plankont]");
            ReadOnly();
            LazyLoad();
            // Both key parts name their columns, id and rokId, and NHibernate uses the key's
            // columns in the order given here.
            CompositeId()
                .KeyProperty(x => x.Id, "id")
                .KeyProperty(x => x.RokId, "rokId");

            Map(x => x.Analit).Column("analit");
            // The lengths, 100 for Skrot and 200 for Nazwa, set the size NHibernate uses for these
            // string parameters and for any schema it generates.
            Map(x => x.Skrot).Column("skrot").Length(100);
            Map(x => x.Nazwa).Column("nazwa").Length(200);
            Map(x => x.Syntet).Column("syntet");
            Map(x => x.Wart1).Column("wart1");
            Map(x => x.Wart2).Column("wart2");
            Map(x => x.Wart3).Column("wart3");
            Map(x => x.Wart4).Column("wart4");
            Map(x => x.Wart5).Column("wart5");
            Map(x => x.Typ1).Column("typ1");
            Map(x => x.Typ2).Column("typ2");
            Map(x => x.Typ3).Column("typ3");
            Map(x => x.Typ4).Column("typ4");
            Map(x => x.Typ5).Column("typ5");
            Map(x => x.Listek).Column("listek");
        }
    }


}
