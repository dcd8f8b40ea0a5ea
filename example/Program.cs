// Przykład: bazy księgowe na serwerze, aktywni użytkownicy i lata obrachunkowe połączonej bazy.
// dotnet run --project example -- "Server=127.0.0.1,1433;Database=FK_DEMO;User Id=sa;Password=x"
using System;
using System.Data.SqlClient;
using Common.Sage.DB;
using Common.Sage.DB.Model;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("użycie: Example \"<connection string>\"");
                // Exactly one argument, the connection string, is expected; any other count prints
                // the usage line and exits with code 2 before anything connects.
                return 2;
            }
            string cs = args[0];
            // The database whose active users are listed is the connection string's Initial
            // Catalog, e.g. FK_DEMO for Database=FK_DEMO.
            string baza = new SqlConnectionStringBuilder(cs).InitialCatalog;

            // Runs before the queries below; GetList<Rok> is the only query here that is given no
            // connection string.
            DbCore.CreateFactory(cs);

            Console.WriteLine("Bazy księgowe:");
            foreach (var firma in DbCore.GetDatabaseSage(cs))
            {
                Console.WriteLine("  " + firma.Key + ": " + firma.Value);
            }

            Console.WriteLine("Aktywni użytkownicy bazy " + baza + ":");
            foreach (string login in DbCore.GetUsers(cs, baza))
            {
                Console.WriteLine("  " + login);
            }

            Console.WriteLine("Lata obrachunkowe:");
            foreach (Rok rok in DbCore.GetList<Rok>())
            {
                Console.WriteLine("  " + rok.RokId + " " + rok.Katalog + ": " + rok.Poczatek.ToString("yyyy-MM-dd") + " - " + rok.Koniec.ToString("yyyy-MM-dd"));
            }
            // Code 0 is returned only after all three listings have been printed.
            return 0;
        }
    }
}
