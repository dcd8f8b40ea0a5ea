using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Common.Sage.DB;
using Common.Sage.DB.Model;
using Meltalix.Lang;
using NHibernate.Dialect;
using SqlServerStandIn;
using Xunit;

namespace Common.Sage.DB.Tests
{
    /// <summary>
    /// Połączenie, wybór dialektu, tworzenie schematu i surowy SQL przez DbCore
    /// </summary>
    [Collection("db")]
    public class ConnectionTests
    {
        /// <summary>
        /// One fixture instance serves every class in the "db" collection, so databases created
        /// here stay visible to later tests.
        /// </summary>
        readonly StandInFixture db;

        public ConnectionTests(StandInFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void CreateFactory_ConnectsAndOpensSession()
        {
            // The shared catalog reports version 15.0.2000.5, which is expected to select
            // MsSql2012Dialect.
            Assert.True(DbCore.CreateFactory(db.Cs("master")));
            using (var session = DbCore.CreateSession())
            {
                Assert.True(session.IsOpen);
                Assert.IsType<MsSql2012Dialect>(session.GetSessionImplementation().Factory.Dialect);
            }
        }

        [Fact]
        public void CreateFactory_OldServerUses2008DialectAndTopForm()
        {
            // A private catalog with an older version string, disposed at the end so the shared
            // fixture is untouched.
            using (var catalog = new Catalog("10.50.1600.1"))
            using (var server = new TdsServer(catalog))
            {
                // Starting on port 0 lets the server take a free port and return it.
                string cs = StandInFixture.Cs(server.Start(0), "master");
                // Both schemas must exist before CreateFactory with create: true, because the
                // mapped tables live in FK and SSCommon.
                Assert.NotNull(DbCore.ExecuteScriptResult(cs, "CREATE SCHEMA FK"));
                Assert.NotNull(DbCore.ExecuteScriptResult(cs, "CREATE SCHEMA SSCommon"));
                Assert.True(DbCore.CreateFactory(cs, create: true));
                // The row is written with raw SQL, so GetFirst<Rok> below reads it back through a
                // first-row query built by the 2008 dialect.
                Assert.NotNull(DbCore.ExecuteScriptResult(cs, "INSERT INTO [FK].[FROK] (RokId, katalog, poczatek, koniec) VALUES (7, 'R7', '2020-01-01', '2020-12-31')"));
                using (var session = DbCore.CreateSession())
                {
                    Assert.IsType<MsSql2008Dialect>(session.GetSessionImplementation().Factory.Dialect);
                }
                Assert.Equal("R7", DbCore.GetFirst<Rok>().Katalog);
            }
        }

        [Fact]
        public void CreateFactory_NoServerThrowsConnectionError()
        {
            // Binding port 0 and stopping at once yields a port that is very likely unused, so the
            // connection attempt is refused.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Connect Timeout=2 keeps the failure short; the assertion shows the driver's
            // exception surfaces with the localized error_db_conn message.
            var e = Assert.ThrowsAny<Exception>(() => DbCore.CreateFactory(StandInFixture.Cs(port, "master") + ";Connect Timeout=2"));
            Assert.Equal(MainLang.error_db_conn, e.Message);
        }

        [Fact]
        public void CreateFactory_CreateBuildsAndRebuildsEveryMappedTable()
        {
            string cs = db.NewDatabase("Schemat");
            Assert.True(DbCore.CreateFactory(cs, create: true));
            Type[] mapped;
            using (var session = DbCore.CreateSession())
            {
                mapped = session.SessionFactory.GetAllClassMetadata().Values.Select(m => m.MappedClass).ToArray();
            }
            // Adding or removing a mapped class changes this count.
            Assert.Equal(24, mapped.Length);
            foreach (Type type in mapped)
            {
                // GetList is generic, so reflection closes it over each mapped type to prove every
                // table exists and can be queried.
                var list = (ICollection)typeof(DbCore).GetMethod(nameof(DbCore.GetList)).MakeGenericMethod(type).Invoke(null, null);
                Assert.Empty(list);
            }

            DbCore.Save(new DaneKh { nazwa = "przed" });
            Assert.Single(DbCore.GetList<DaneKh>());
            // A second create: true rebuilds the tables, which drops the row saved just before.
            Assert.True(DbCore.CreateFactory(cs, create: true));
            Assert.Empty(DbCore.GetList<DaneKh>());
        }

        [Fact]
        public void ExecuteScriptResult_ReturnsDeclaredTypesOrNull()
        {
            db.NewDatabase("Surowy");
            // One column per SQL type, so the column DataTypes check the mapping from SQL types to
            // CLR types.
            db.Sql("Surowy", "CREATE TABLE FK.t (i INT, s NVARCHAR(20), d DATETIME2, b BIT, m DECIMAL(19,5), f FLOAT(53), g UNIQUEIDENTIFIER, k SMALLINT)");
            db.Sql("Surowy", "INSERT INTO FK.t VALUES (1, N'tekst', '2024-05-06 07:08:09', 1, 12.5, 0.25, NEWID(), 3)");
            var table = db.Sql("Surowy", "SELECT * FROM FK.t");

            Assert.Equal(new[] { typeof(int), typeof(string), typeof(DateTime), typeof(bool), typeof(decimal), typeof(double), typeof(Guid), typeof(short) },
                table.Columns.Cast<System.Data.DataColumn>().Select(c => c.DataType));
            // Only the first six values are compared; column g holds a fresh NEWID() that cannot
            // be known in advance.
            Assert.Equal(new object[] { 1, "tekst", new DateTime(2024, 5, 6, 7, 8, 9), true, 12.5m, 0.25 }, table.Rows[0].ItemArray.Take(6));
            // Both a missing table and a syntax error come back as null rather than an exception.
            Assert.Null(DbCore.ExecuteScriptResult(db.Cs("Surowy"), "SELECT * FROM FK.brak"));
            Assert.Null(DbCore.ExecuteScriptResult(db.Cs("Surowy"), "SELEKT 1"));
        }
    }
}
