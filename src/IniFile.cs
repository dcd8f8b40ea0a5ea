/*
 * Maps rows of [FK].[INIFILE] to IniFile objects that are only read, keyed by the pair Sekcja and
 * Klucz. Equals and GetHashCode compare that same pair, as NHibernate needs for a composite key
 * kept on the entity itself.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using FluentNHibernate.Mapping;
using NHibernate;
using NHibernate.Criterion;

namespace Common.Sage.DB.Model
{
    public class IniFile
    {
        public virtual string Plik { get; set; }
        public virtual string Sekcja { get; set; }
        public virtual string Klucz { get; set; }
        public virtual string Napis { get; set; }

        public override bool Equals(object obj)
        {
            IniFile t = obj as IniFile;
            if (t == null)
            {
                return false;
            }
            else if (Object.ReferenceEquals(this, t))
            {
                return true;
            }

            // Plik and Napis are left out, so two objects with equal Sekcja and Klucz count as the
            // same entity.
            return t.Sekcja == this.Sekcja && t.Klucz == this.Klucz;
        }

        public override int GetHashCode()
        {
            // The bar keeps pairs apart that would otherwise join to the same text, such as
            // "ab","c" and "a","bc"; a null part joins as an empty string.
            return (this.Sekcja + "|" + this.Klucz).GetHashCode();
        }

    }

    public class IniFileMap : ClassMap<IniFile>
    {
        public IniFileMap()
        {
            Table("[FK].[INIFILE]");
            LazyLoad();
            ReadOnly();
            CompositeId()
                .KeyProperty(x => x.Sekcja)
                .KeyProperty(x => x.Klucz)
            ;
            Map(x => x.Plik).Column("plik");
            Map(x => x.Napis).Column("napis");
        }
    }

}
