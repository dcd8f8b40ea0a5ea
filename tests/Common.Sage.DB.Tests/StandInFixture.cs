using System;
using System.Data;
using System.IO;
using Common.Sage.DB;
using SqlServerStandIn;
using Xunit;

namespace Common.Sage.DB.Tests
{
    /// <summary>
    /// Serwer zastępczy SQL Server (stubs/SqlServer) uruchomiony w procesie testów na wolnym porcie,
    /// z bazą księgową FK_DEMO ze skryptu seed.sql
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        readonly Catalog catalog;
        readonly TdsServer server;
        public int Port { get; }

        public StandInFixture()
        {
            catalog = new Catalog("15.0.2000.5");
            catalog.RunScript(Path.Combine(AppContext.BaseDirectory, "seed.sql"));
            server = new TdsServer(catalog);
            Port = server.Start(0);
        }

        public string Cs(string database)
        {
            return Cs(Port, database);
        }

        public static string Cs(int port, string database)
        {
            return "Server=127.0.0.1," + port + ";Database=" + database + ";User Id=sa;Password=x";
        }

        /// <summary>
        /// Nowa baza ze schematami FK i SSCommon
        /// </summary>
        public string NewDatabase(string name)
        {
            Assert.NotNull(DbCore.ExecuteScriptResult(Cs("master"), "CREATE DATABASE " + name));
            Assert.NotNull(DbCore.ExecuteScriptResult(Cs(name), "CREATE SCHEMA FK"));
            Assert.NotNull(DbCore.ExecuteScriptResult(Cs(name), "CREATE SCHEMA SSCommon"));
            return Cs(name);
        }

        public DataTable Sql(string database, string query)
        {
            DataTable result = DbCore.ExecuteScriptResult(Cs(database), query);
            Assert.NotNull(result);
            return result;
        }

        public void Dispose()
        {
            server.Dispose();
            catalog.Dispose();
        }
    }

    /// <summary>
    /// DbCore trzyma fabrykę sesji statycznie, więc testy bazy idą po kolei
    /// </summary>
    [CollectionDefinition("db")]
    public class DbCollection : ICollectionFixture<StandInFixture>
    {
    }
}
