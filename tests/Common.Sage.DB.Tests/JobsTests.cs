/*
 * These tests cover each public DbCore call against the seeded FK_DEMO database. Rows are set up
 * either through DbCore.Save or through raw SQL sent by the fixture, and are then read back
 * through DbCore queries. The catalog is shared and never reset, so rows from one test remain for
 * the others. For that reason each test uses its own document type number (501, 601, 701, …) and
 * shortcut, so that counts and lists do not pick up rows from other tests. The Dokument helper
 * builds the document rows the tests save.
 */
using System;
using System.Linq;
using Common.Sage.DB;
using Common.Sage.DB.Model;
using Meltalix.Lang;
using Xunit;

namespace Common.Sage.DB.Tests
{
    /// <summary>
    /// Jeden test na każde publiczne wywołanie DbCore, na bazie FK_DEMO ze skryptu seed.sql
    /// </summary>
    [Collection("db")]
    public class JobsTests
    {
        /// <summary>
        /// Database created by seed.sql.
        /// </summary>
        const string Baza = "FK_DEMO";
        readonly StandInFixture db;

        public JobsTests(StandInFixture db)
        {
            this.db = db;
            // xUnit builds a new instance for every test, so this re-points the static factory at
            // FK_DEMO after any test that moved it elsewhere.
            Assert.True(DbCore.CreateFactory(db.Cs(Baza)));
        }

        static DokumentSave Dokument(int rokId, string skrot, int wzorzec, DateTime datadok)
        {
            // The "s" format gives a sortable name such as "LC 2024-03-01T00:00:00"; Kwota is
            // fixed at 123.45 and Uid is new for each document.
            return new DokumentSave { RokId = rokId, Skrot = skrot, Wzorzec = wzorzec, Datadok = datadok, Nazwa = skrot + " " + datadok.ToString("s"), Kwota = 123.45m, Uid = Guid.NewGuid() };
        }

        [Fact]
        public void GetDatabaseSage_ListsAccountingDatabasesWithCompany()
        {
            // Druga carries the FK database-type property and an empty company table, so it should
            // be listed with an empty company name.
            db.NewDatabase("Druga");
            db.Sql("Druga", "INSERT INTO sys.extended_properties (name, value) VALUES ('Sage.PL.DatabaseType', 'FK')");
            db.Sql("Druga", "CREATE TABLE SSCommon.STCompanyData (Id INT, ShortName NVARCHAR(50))");
            // Obca has the company table but no type property, so it must be left out.
            db.NewDatabase("Obca");
            db.Sql("Obca", "CREATE TABLE SSCommon.STCompanyData (Id INT, ShortName NVARCHAR(50))");
            // Niedostepna appears in sys.databases without a real database behind it, so it must
            // be skipped rather than fail the call.
            db.Sql("master", "INSERT INTO sys.databases (name, state_desc) VALUES ('Niedostepna', 'ONLINE')");

            var bazy = DbCore.GetDatabaseSage(db.Cs("master"));

            // Company short name seeded for FK_DEMO.
            Assert.Equal("Firma Demo", bazy[Baza]);
            Assert.Equal(string.Empty, bazy["Druga"]);
            Assert.DoesNotContain("Obca", bazy.Keys);
            Assert.DoesNotContain("Niedostepna", bazy.Keys);
        }

        [Fact]
        public void GetUsers_OnlyActiveUsers()
        {
            // Only user 10 is visible, enabled and active until a future date; 14 shows that a
            // NULL ActiveTo also excludes a user.
            db.Sql(Baza, "INSERT INTO SSCommon.STUsers (Id, LoginName, Hidden, Disabled, ActiveTo) VALUES " +
                "(10, 'AKTYWNY', 0, 0, '2099-01-01'), (11, 'UKRYTY', 1, 0, '2099-01-01'), (12, 'WYLACZONY', 0, 1, '2099-01-01'), " +
                "(13, 'WYGASLY', 0, 0, '2001-01-01'), (14, 'BEZDATY', 0, 0, NULL)");

            // ADMIN comes from the seed script.
            Assert.Equal(new[] { "ADMIN", "AKTYWNY" }, DbCore.GetUsers(db.Cs(Baza), Baza).OrderBy(x => x));
            // An unknown database name is reported with the same connection error message.
            var e = Assert.ThrowsAny<Exception>(() => DbCore.GetUsers(db.Cs(Baza), "BrakBazy"));
            Assert.Equal(MainLang.error_db_conn, e.Message);
        }

        [Fact]
        public void GetDocCount_CountsTypeBetweenDatesBothEndsIncluded()
        {
            DbCore.Save(Dokument(1, "LC", 501, new DateTime(2024, 3, 1)));
            DbCore.Save(Dokument(1, "LC", 501, new DateTime(2024, 3, 15, 12, 30, 0)));
            DbCore.Save(Dokument(1, "LC", 501, new DateTime(2024, 3, 31)));
            DbCore.Save(Dokument(1, "LC", 501, new DateTime(2024, 3, 31, 10, 0, 0)));
            DbCore.Save(Dokument(1, "LC", 501, new DateTime(2024, 2, 29)));
            DbCore.Save(Dokument(1, "LC", 502, new DateTime(2024, 3, 10)));

            // The range 1–31 March counts 3/1, 3/15 12:30 and 3/31 00:00, giving 3; 3/31 10:00
            // falls outside, so the end date is compared as midnight rather than end of day.
            Assert.Equal(3, DbCore.GetDocCount(db.Cs(Baza), Baza, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), 501));
        }

        [Fact]
        public void GetListAndGetFirst_ReadOnlyMapsEachRowOnce()
        {
            db.Sql(Baza, "INSERT INTO FK.waluty (Skrot, nazwa, id) VALUES ('EUR', 'euro', 1), ('USD', 'dolar', 2)");

            Assert.Equal(new[] { "EUR", "USD" }, DbCore.GetList<Waluty>().Select(x => x.Skrot).OrderBy(x => x));
            // The seeded year's catalog is "2026"; Kursy has no rows, so GetFirst returns null.
            Assert.Equal("2026", DbCore.GetFirst<Rok>().Katalog);
            Assert.Null(DbCore.GetFirst<Kursy>());
        }

        [Fact]
        public void GetIniFile_FiltersBySectionStart()
        {
            db.Sql(Baza, "INSERT INTO FK.INIFILE (Sekcja, Klucz, plik, napis) VALUES ('Druk', 'a', 'f', '1'), ('Druk2', 'b', 'f', '2'), ('Eksport', 'c', 'f', '3')");

            // "Druk" matches both Druk and Druk2 because sections are matched by their start.
            Assert.Equal(new[] { "Druk", "Druk2" }, DbCore.GetIniFile("Druk").Select(x => x.Sekcja).OrderBy(x => x));
            // With no argument every row is returned; 3 means the seed adds no INIFILE rows.
            Assert.Equal(3, DbCore.GetIniFile().Count);
        }

        [Fact]
        public void Save_WritesEntitiesWithDatabaseKeys()
        {
            // Save returns the entity it wrote, with the Id filled in by the database.
            var dane = (DaneKh)DbCore.Save(new DaneKh { nazwa = "Nabywca", nip = "123", baza = 1 });
            Assert.True(dane.Id > 0);
            Assert.Equal("Nabywca", DbCore.GetList<DaneKh>().Single(x => x.Id == dane.Id).nazwa);

            var kontrahent = new Kontrahent { Name = "Kontrahent A", Shortcut = "KA", NIP = "777", VIES = true };
            DbCore.Save(kontrahent);
            // The contractor is found again through the Guid of the same object after Save.
            var zapisany = DbCore.GetList<Kontrahent>().Single(x => x.Guid == kontrahent.Guid);
            Assert.True(zapisany.Id > 0);
            Assert.Equal(("Kontrahent A", "KA", "777", true), (zapisany.Name, zapisany.Shortcut, zapisany.NIP, zapisany.VIES));

            var dokument = Dokument(1, "ZS", 601, new DateTime(2025, 1, 2));
            DbCore.Save(dokument);
            // The entry refers to the document by its database Id, so the document has to be saved
            // first.
            var zapis = new ZapisSave { RokId = 1, Dokument = dokument.Id, Synt = 201, Poz1 = 3, Kwota = 10.5m, Opis = "pozycja" };
            DbCore.Save(zapis);

            Assert.True(dokument.Id > 0 && zapis.Id > 0);
            var odczyt = DbCore.GetDocById(dokument.Id, 1);
            Assert.Equal((dokument.Nazwa, 123.45m, new DateTime(2025, 1, 2)), (odczyt.Nazwa, odczyt.Kwota, odczyt.Datadok));
            // GetKontaByDoc takes the year as a string; the account text "201-3" is built from
            // Synt and Poz1.
            var konto = Assert.Single(DbCore.GetKontaByDoc(dokument.Id, "1"));
            Assert.Equal(("201-3", 10.5m, "pozycja"), (konto.Konto, konto.Kwota, konto.Opis));

            // RejVat is saved with an explicit Id of 50 and read back by that value.
            DbCore.Save(new RejVat { Id = 50, Def = 1, RokDok = 1, Nip = "5555", Brutto = 246m, Netto = 200m, Vat = 46m });
            var rejestr = DbCore.GetList<RejVat>().Single(x => x.Id == 50);
            Assert.Equal(("5555", 246m, 200m, 46m), (rejestr.Nip, rejestr.Brutto, rejestr.Netto, rejestr.Vat));
        }

        [Fact]
        public void SaveClassif_DatabaseGivesGuid()
        {
            var element = Guid.NewGuid();
            DbCore.Save(new STClassif { ElementId = element });

            var wiersz = Assert.Single(DbCore.GetList<STClassif>(), x => x.ElementId == element);
            // ElementId is set by the test, but the Guid is left empty and filled in by the
            // database.
            Assert.NotEqual(Guid.Empty, wiersz.Guid.Value);
        }

        [Fact]
        public void GetKontrahentElemKind_ContractorsKindOrZero()
        {
            // The expected kind id is read from the seed instead of being hard-coded.
            int id = Convert.ToInt32(db.Sql(Baza, "SELECT ElementKindId FROM SSCommon.STElementKinds WHERE BaseTableName = 'Contractors'").Rows[0][0]);
            Assert.Equal(id, DbCore.GetKontrahentElemKind());

            db.NewDatabase("BezRodzaju");
            db.Sql("BezRodzaju", "CREATE TABLE SSCommon.STElementKinds (ElementKindId INT, BaseTableName NVARCHAR(50))");
            db.Sql("BezRodzaju", "INSERT INTO SSCommon.STElementKinds VALUES (5, 'Employees')");
            // The factory now points at BezRodzaju, which has no Contractors row, so 0 is
            // expected; the next test's constructor points it back.
            Assert.True(DbCore.CreateFactory(db.Cs("BezRodzaju")));
            Assert.Equal(0, DbCore.GetKontrahentElemKind());
        }

        [Fact]
        public void GetJpkVat_ElementsOfFirstMatchingKind()
        {
            var rodzaj = new STElementKinds { Name = "Znaczniki JPK_VAT", Guid = Guid.NewGuid() };
            DbCore.Save(rodzaj);
            int rodzajId = Convert.ToInt32(db.Sql(Baza, "SELECT ElementKindId FROM SSCommon.STElementKinds WHERE Name = 'Znaczniki JPK_VAT'").Rows[0][0]);
            DbCore.Save(new STElements { Title = "MPP", ElementKindId = rodzajId, Active = true });
            DbCore.Save(new STElements { Title = "SW", ElementKindId = rodzajId, Active = true });
            // This element belongs to a different kind, so it must not be returned.
            DbCore.Save(new STElements { Title = "Inny", ElementKindId = rodzajId + 100 });

            // The argument "JPK_VAT" finds the kind named "Znaczniki JPK_VAT".
            Assert.Equal(new[] { "MPP", "SW" }, DbCore.GetJpkVat("JPK_VAT").Select(x => x.Title).OrderBy(x => x));
            // When no kind matches, the call throws instead of returning an empty list.
            Assert.Throws<InvalidOperationException>(() => DbCore.GetJpkVat("nie ma takiego"));
        }

        [Fact]
        public void GetDocAndGetDocById_DocumentsOfYearAndTypeOnce()
        {
            var a = Dokument(2, "FV", 701, new DateTime(2025, 2, 1));
            var b = Dokument(2, "FV", 701, new DateTime(2025, 2, 2));
            DbCore.Save(a);
            DbCore.Save(b);
            DbCore.Save(Dokument(2, "KP", 702, new DateTime(2025, 2, 3)));
            DbCore.Save(Dokument(3, "FV", 701, new DateTime(2025, 2, 4)));

            // Only year 2 documents with shortcut FV match, so the KP document and the year 3
            // document are excluded.
            var lista = DbCore.GetDoc(2, "FV");
            Assert.Equal(new[] { a.Id, b.Id }, lista.Select(x => x.Id).OrderBy(x => x));
            // The exact type check shows the rows come back as Dokumenty even though they were
            // saved as DokumentSave.
            Assert.All(lista, x => Assert.Equal(typeof(Dokumenty), x.GetType()));
            Assert.Equal(b.Nazwa, DbCore.GetDocById(b.Id, 2).Nazwa);
            // Looking up the same Id under another year fails, since a document is keyed by Id and
            // year together.
            Assert.Throws<InvalidOperationException>(() => DbCore.GetDocById(b.Id, 3));
        }

        [Fact]
        public void GetKontaByDoc_EntriesOfDocumentOnce()
        {
            var dokument = Dokument(1, "PK", 801, new DateTime(2025, 4, 1));
            DbCore.Save(dokument);
            DbCore.Save(new ZapisSave { RokId = 1, Dokument = dokument.Id, Synt = 100, Poz1 = 1, Poz2 = 2 });
            DbCore.Save(new ZapisSave { RokId = 1, Dokument = dokument.Id, Synt = 400 });
            DbCore.Save(new ZapisSave { RokId = 1, Dokument = dokument.Id + 1000, Synt = 500 });

            // "100-1-2" joins Synt, Poz1 and Poz2; the entry tied to another document is left out.
            Assert.Equal(new[] { "100-1-2", "400" }, DbCore.GetKontaByDoc(dokument.Id, "1").Select(x => x.Konto).OrderBy(x => x));
        }

        [Fact]
        public void Update_WritesChangesOrLeavesError()
        {
            var dokument = Dokument(1, "UP", 901, new DateTime(2025, 5, 1));
            DbCore.Save(dokument);
            var odczyt = DbCore.GetDocById(dokument.Id, 1);
            odczyt.Nazwa = "zmieniony";
            odczyt.Kwota = 99m;

            // Updating a row that does not exist does not throw; the failure text, with its row
            // count message, is left in DbCore.Error.
            DbCore.Update(new Dokumenty { Id = 424242, RokId = 1, Nazwa = "brak" });
            Assert.Contains("row count", DbCore.Error);

            DbCore.Update(odczyt);
            // A successful update resets Error to an empty string.
            Assert.Equal(string.Empty, DbCore.Error);
            Assert.Equal(("zmieniony", 99m), (DbCore.GetDocById(dokument.Id, 1).Nazwa, DbCore.GetDocById(dokument.Id, 1).Kwota));
        }

        [Fact]
        public void Remove_DeletesOrReturnsFalseWithError()
        {
            var dokument = Dokument(1, "RM", 951, new DateTime(2025, 6, 1));
            DbCore.Save(dokument);

            // Remove reports failure through its return value and Error instead of throwing.
            Assert.False(DbCore.Remove(new DaneKh { Id = 424242, nazwa = "brak" }));
            Assert.Contains("row count", DbCore.Error);

            Assert.True(DbCore.Remove(DbCore.GetDocById(dokument.Id, 1)));
            Assert.Equal(string.Empty, DbCore.Error);
            // The removed document no longer appears in its type's list.
            Assert.Empty(DbCore.GetDoc(1, "RM"));
        }
    }
}
