/*
 * These are in-memory tests of model rules that need no database: the account text of Zapisy, the
 * level helpers of PlanKont, and key-based equality on entities with composite keys. The class has
 * no collection attribute, so it does not wait for the serialized database tests.
 */
using System;
using Common.Sage.DB.Model;
using Xunit;

namespace Common.Sage.DB.Tests
{
    /// <summary>
    /// Reguły modelu, które nie potrzebują bazy danych
    /// </summary>
    public class ModelRulesTests
    {
        /// <summary>
        /// Konto joins Synt and the positions with "-" up to the first zero; in "201-3", Poz3 = 5
        /// is ignored because Poz2 is 0, and a null Synt leaves an empty prefix, giving "-3".
        /// </summary>
        [Theory]
        [InlineData(201, 3, 0, 5, 0, 0, "201-3")]
        [InlineData(201, 1, 2, 3, 4, 5, "201-1-2-3-4-5")]
        [InlineData(201, 0, 2, 0, 0, 0, "201")]
        [InlineData(null, 3, 0, 0, 0, 0, "-3")]
        public void Konto_StopsAtFirstEmptyPosition(int? synt, int p1, int p2, int p3, int p4, int p5, string expected)
        {
            var zapis = new Zapisy { Synt = synt, Poz1 = p1, Poz2 = p2, Poz3 = p3, Poz4 = p4, Poz5 = p5 };
            Assert.Equal(expected, zapis.Konto);
        }

        /// <summary>
        /// Levels are counted up to the first zero type: 3,5,0,… gives 2 even though Typ4 is set,
        /// and 1,1,1,1,0 gives 4.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 0, 0, 0, 0)]
        [InlineData(3, 5, 0, 7, 0, 2)]
        [InlineData(1, 1, 1, 1, 0, 4)]
        [InlineData(1, 2, 3, 4, 5, 5)]
        public void LastPoziom_CountsFilledLevels(int t1, int t2, int t3, int t4, int t5, int expected)
        {
            var konto = new PlanKont { Typ1 = t1, Typ2 = t2, Typ3 = t3, Typ4 = t4, Typ5 = t5 };
            Assert.Equal(expected, konto.LastPoziom());
        }

        /// <summary>
        /// Levels 1–5 return the matching TypN; 0 and 6 fall outside and return 0.
        /// </summary>
        [Theory]
        [InlineData(1, 11)]
        [InlineData(3, 13)]
        [InlineData(5, 15)]
        [InlineData(0, 0)]
        [InlineData(6, 0)]
        public void TypPoziomu_ReturnsLevelTypeOrZero(int poziom, int expected)
        {
            var konto = new PlanKont { Typ1 = 11, Typ2 = 12, Typ3 = 13, Typ4 = 14, Typ5 = 15 };
            Assert.Equal(expected, konto.TypPoziomu(poziom));
        }

        /// <summary>
        /// Each row holds an entity, one with the same key but a different non-key field, and one
        /// with a different key. Swapped parts (7/3 against 3/7) and split digits (1,23 against
        /// 12,3) must not compare equal. For IniFile, Napis and Plik are ignored.
        /// </summary>
        public static TheoryData<object, object, object> CompositeKeys => new TheoryData<object, object, object>
        {
            { new Dokumenty { Id = 7, RokId = 3, Nazwa = "a" }, new Dokumenty { Id = 7, RokId = 3, Nazwa = "b" }, new Dokumenty { Id = 3, RokId = 7 } },
            { new Zapisy { Id = 7, RokId = 3, Opis = "a" }, new Zapisy { Id = 7, RokId = 3, Opis = "b" }, new Zapisy { Id = 7, RokId = 4 } },
            { new PlanKont { Id = 1, RokId = 23, Nazwa = "a" }, new PlanKont { Id = 1, RokId = 23, Nazwa = "b" }, new PlanKont { Id = 12, RokId = 3 } },
            { new DefDok { Id = 5, RokId = 12, Nazwa = "a" }, new DefDok { Id = 5, RokId = 12, Nazwa = "b" }, new DefDok { Id = 6, RokId = 12 } },
            { new IniFile { Sekcja = "S", Klucz = "K", Napis = "a", Plik = "x" }, new IniFile { Sekcja = "S", Klucz = "K", Napis = "b" }, new IniFile { Sekcja = "S", Klucz = "L" } },
        };

        [Theory]
        [MemberData(nameof(CompositeKeys))]
        public void Equality_FollowsCompositeKeyOnly(object first, object sameKey, object otherKey)
        {
            Assert.True(first.Equals(sameKey));
            Assert.Equal(first.GetHashCode(), sameKey.GetHashCode());
            Assert.False(first.Equals(otherKey));
            // Comparing with null must return false rather than throw.
            Assert.False(first.Equals(null));
        }
    }
}
