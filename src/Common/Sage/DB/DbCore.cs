/*
 * Gives static access to Sage SQL Server databases in two ways. An NHibernate session factory,
 * built from the Fluent mappings, serves the typed entity reads and writes. Raw SQL sent through
 * fresh connections serves server probing, database listing, user lists and document counts.
 * CreateFactory must succeed before any method that opens a session, because sessionFactory stays
 * null until then. The raw SQL helpers take the connection string on each call and go through
 * ExecuteScriptResult, which turns any failure into null. Each session method opens and disposes
 * its own session, so the entities it returns are detached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using Common.Sage.DB.Model;
using NHibernate.Linq;
using NHibernate;
using Meltalix.Lang;
using NHibernate.Tool.hbm2ddl;

namespace Common.Sage.DB
{
    /// <summary>
    /// Klasa służąca do połączenia z bazą danych
    /// </summary>
    public class DbCore
    {
        /// <summary>
        /// sassion factory
        /// </summary>
        static ISessionFactory sessionFactory = null;

        /// <summary>
        /// Configuration nHibernate
        /// </summary>
        static NHibernate.Cfg.Configuration Cfg = null;
        /// <summary>
        /// Holds the message of the failure caught by the last Update or Remove, which report errors
        /// here instead of throwing, or an empty string when that call succeeded.
        /// </summary>
        public static string Error { get; private set; } = string.Empty;

        /// <summary>
        /// połączenie z bazą danych
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="create"></param>
        /// <param name="update"></param>
        /// <returns></returns>
        public static bool CreateFactory(string connectionString, bool create = false, bool update = false)
        {
            // Returns true once the factory is built and never returns false, because every
            // failure, including the version probe's connection error, leaves through the rethrow
            // below.
            try
            {
                //wyszukujemy wersje serwera
                MsSqlConfiguration ver = MsSqlConfiguration.MsSql2012;
                // The SQL Server major version picks the dialect. A reply such as 11.0.x gives 11
                // and keeps MsSql2012, while 10.50.x gives 10 and falls back to MsSql2008. An
                // empty result gives 0 and also falls back.
                if (GetProductVersion(connectionString) < 11) ver = MsSqlConfiguration.MsSql2008;
                // ShowSql makes NHibernate echo each generated SQL statement. The factory is
                // assigned only after BuildSessionFactory returns, so a failed build leaves the
                // earlier factory, or null, in place.
                sessionFactory = Fluently.Configure().Database(ver
                    .ConnectionString(connectionString).ShowSql())

                                    //pliki mapujące tabele bazy danych
                                    .Mappings(m =>
                                    {
                                        // Each call scans the whole assembly that holds the named
                                        // type and registers every Fluent ClassMap found there,
                                        // such as DefDokMap, DefRejMap and dokumentyMap.
                                        m.FluentMappings.AddFromAssemblyOf<Rok>();
                                        m.FluentMappings.AddFromAssemblyOf<STCompanyData>();
                                        m.FluentMappings.AddFromAssemblyOf<OfficeAddresses>();
                                        m.FluentMappings.AddFromAssemblyOf<STClassif>();
                                        m.FluentMappings.AddFromAssemblyOf<STContacts>();
                                        m.FluentMappings.AddFromAssemblyOf<Kontrahent>();
                                        m.FluentMappings.AddFromAssemblyOf<STUsers>();
                                        m.FluentMappings.AddFromAssemblyOf<STElements>();
                                        m.FluentMappings.AddFromAssemblyOf<STElementKinds>();
                                        m.FluentMappings.AddFromAssemblyOf<STTeleContacts>();
                                        m.FluentMappings.AddFromAssemblyOf<DaneKh>();
                                        m.FluentMappings.AddFromAssemblyOf<IniFile>();

                                        m.FluentMappings.AddFromAssemblyOf<PlanKont>();

                                        m.FluentMappings.AddFromAssemblyOf<Waluty>();
                                        m.FluentMappings.AddFromAssemblyOf<DefDok>();
                                        m.FluentMappings.AddFromAssemblyOf<DefRej>();
                                        m.FluentMappings.AddFromAssemblyOf<TrescDok>();
                                        m.FluentMappings.AddFromAssemblyOf<Kursy>();
                                        m.FluentMappings.AddFromAssemblyOf<Dokumenty>();
                                        m.FluentMappings.AddFromAssemblyOf<RejVat>();
                                        m.FluentMappings.AddFromAssemblyOf<Zapisy>();
                                        m.FluentMappings.AddFromAssemblyOf<rozrachunki>();
                                    })

                .ExposeConfiguration(cfg => BuildSchema(cfg, create))
                    .BuildSessionFactory();
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// zapamiętanie konfiguracji i opcjonalne utworzenie schematu bazy danych
        /// </summary>
        /// <param name="cfg"></param>
        /// <param name="create"></param>
        static void BuildSchema(NHibernate.Cfg.Configuration cfg, bool create)
        {
            // Keeps the built NHibernate configuration in the static Cfg field.
            // ExposeConfiguration runs this before BuildSessionFactory, so it happens on every
            // CreateFactory call.
            Cfg = cfg;
            // The arguments of SchemaExport.Create are useStdOut and execute. With create false it
            // neither prints nor runs anything. With create true it prints the DDL and drops and
            // recreates every mapped table in the target database, losing the rows they held.
            new SchemaExport(cfg).Create(create, create);
        }

        /// <summary>
        /// otwarcie źródła danych równocześnie tworzy sesje
        /// </summary>
        /// <returns></returns>
        public static ISession CreateSession()
        {
            // Needs a prior successful CreateFactory; while sessionFactory is still null this call
            // throws NullReferenceException. The caller owns the returned session and must dispose
            // it, as the methods below do with using.
            return sessionFactory.OpenSession();
        }

        /// <summary>
        /// funkcja do uruchomienia za pomocą przekazanego sktyptu SQL
        /// </summary>
        /// <param name="cs"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static DataTable ExecuteScriptResult(string cs, string query)
        {
            // Every exception, whether from a bad connection string, an unreachable server or a
            // failing query, is swallowed and reported as a null result. Callers tell a failure
            // from an empty table by testing for null before reading Rows.
            try
            {
                using SqlConnection con = new SqlConnection(cs);
                con.Open();
                // The adapter runs the query on the already open connection and loads the rows of
                // its first result set into resultTable.
                SqlDataAdapter sda = new SqlDataAdapter(query, con);
                DataTable resultTable = new DataTable();
                sda.Fill(resultTable);
                con.Close();
                return resultTable;
            }
            catch (Exception)
            {

                return null;
            }
        }

        /// <summary>
        /// funkcja zwraca wersję serwera i na tej podstawie w kare 
        /// określana jest wersja do tworzenia obiektów bazy danych
        /// </summary>
        /// <param name="cs"></param>
        /// <returns></returns>
        static int GetProductVersion(string cs)
        {
            // The reply is a dotted string such as 11.0.2100.60, and only the part before the
            // first dot is used.
            string script = "SELECT SERVERPROPERTY('productversion')";
            DataTable dt = ExecuteScriptResult(cs, script);
            // A null table means the connection or query failed, so CreateFactory stops with the
            // localized connection error rather than picking a dialect blindly.
            if (dt == null) throw new Exception(MainLang.error_db_conn);
            if (dt.Rows.Count == 0) return 0;
            return Convert.ToInt32(dt.Rows[0][0].ToString().Split('.')[0]);
        }

        /// <summary>
        /// ujęcie nazwy bazy danych w nawiasy kwadratowe
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        static string QuoteName(string name)
        {
            // A name that already starts with [ is taken as quoted and returned unchanged, as are
            // null and empty names.
            if (string.IsNullOrEmpty(name) || name.StartsWith("[")) return name;
            // Inner closing brackets are doubled so the name stays one identifier: Firma becomes
            // [Firma], and Sage]X becomes [Sage]]X].
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// funkcja pobiera wszystkie nazwy baz danych
        /// </summary>
        /// <param name="cs"></param>
        public static Dictionary<string, string> GetDatabaseSage(string cs)
        {
            // The key is the database name and the value is the company short name, or an empty
            // string when STCompanyData has no rows or cannot be read.
            Dictionary<string, string> listDB = new Dictionary<string, string>();
            try
            {
                // GetDBList throws when the server cannot be queried, so a connection failure ends
                // the whole listing rather than returning an empty dictionary.
                List<string> rList = GetDBList(cs);
                foreach (string s in rList)
                {
                    // A database counts only if it carries the extended property
                    // Sage.PL.DatabaseType; one that cannot be probed is skipped. With no wildcard,
                    // LIKE acts here as a comparison under the database collation.
                    string script = $"select COUNT(*) from {QuoteName(s)}.sys.extended_properties WHERE name LIKE 'Sage.PL.DatabaseType'";
                    DataTable dt = ExecuteScriptResult(cs, script);
                    if (dt != null && dt.Rows.Count > 0 && Convert.ToInt32(dt.Rows[0][0].ToString()) > 0)
                    {
                        //pobieramy jeszcze patametr firmy
                        string company = GetCompanyName(cs, s);
                        // Each qualifying database costs one more query for its company name, on
                        // top of the one probe every listed database gets.
                        listDB.Add(s, company);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return listDB;
        }

        /// <summary>
        /// Lists the names of online user databases, leaving out the four system databases. It
        /// throws the localized connection error when the query fails and returns an empty list
        /// when nothing matches.
        /// </summary>
        static List<string> GetDBList(string cs)
        {
            List<string> listDB = new List<string>();
            // LIKE 'ONLINE' has no wildcard, so only databases whose state_desc is ONLINE are
            // kept, and ones that are offline, restoring or recovering drop out.
            string script = "SELECT name FROM master.sys.databases " +
            "WHERE state_desc LIKE 'ONLINE' " +
            "AND name NOT IN('master', 'tempdb', 'model', 'msdb')";
            DataTable dt = ExecuteScriptResult(cs, script);
            if (dt == null) throw new Exception(MainLang.error_db_conn);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    listDB.Add(dt.Rows[i][0].ToString());
                }
            }
            return listDB;
        }

        /// <summary>
        /// funkcja pobiera nazwę firmy z tabeli [SSCommon].[STCompanyData]
        /// </summary>
        /// <param name="cs"></param>
        /// <param name="dbName"></param>
        /// <returns></returns>
        static string GetCompanyName(string cs, string dbName)
        {
            // TOP 1 without ORDER BY takes whichever row the server yields first. A failed query,
            // for example in a database without the SSCommon schema, and an empty table both give
            // an empty string.
            string script = $"SELECT TOP 1 ShortName FROM {QuoteName(dbName)}.SSCommon.STCompanyData";
            DataTable dt = ExecuteScriptResult(cs, script);
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows[0][0].ToString();
            else
                return string.Empty;
            
        }

        /// <summary>
        /// funkcja pobiera wyłącznie aktywnych użytkowników z bazy danych
        /// </summary>
        /// <param name="cs"></param>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public static List<String> GetUsers(string cs, string dbName)
        {
            List<string> listLogin = new List<string>();
            // Lists only logins that are neither hidden nor disabled and whose ActiveTo lies after
            // the server's current time. A NULL ActiveTo fails the comparison, so such users are
            // left out.
            string script = $"SELECT LoginName FROM {QuoteName(dbName)}.SSCommon.STUsers WHERE [Hidden] = 0 AND [Disabled] = 0 AND ActiveTo > GETDATE()";
            DataTable dt = ExecuteScriptResult(cs, script);
            // Unlike GetCompanyName, a failed query here throws the localized connection error
            // rather than yielding an empty list, so an empty result really means no active users.
            if (dt == null) throw new Exception(MainLang.error_db_conn);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                listLogin.Add(dt.Rows[i][0].ToString());
            }
            return listLogin;
        }

        /// <summary>
        /// Counts rows in FK.dokumenty of the given database whose datadok lies in the range and
        /// whose wzorzec equals typ. Both dates are sent as yyyy-MM-dd, and BETWEEN includes both
        /// ends.
        /// </summary>
        public static int GetDocCount(string cs, string dbName, DateTime start, DateTime stop, int typ)
        {
            // The database name is joined in directly through QuoteName, while Format fills in the
            // two dates and typ as a plain integer.
            string script = string.Format("SELECT count(*) FROM " + QuoteName(dbName) +
                ".[FK].[dokumenty] WHERE datadok between '{1}' and '{2}' and wzorzec={3}",
                dbName, start.ToString("yyyy-MM-dd"), stop.ToString("yyyy-MM-dd"),typ);
            DataTable dt = ExecuteScriptResult(cs, script);
            // A null table means failure and throws. A COUNT query returns one row, so the zero
            // fallback only covers an empty table.
            if (dt == null) throw new Exception(MainLang.error_db_conn);
            if (dt.Rows.Count > 0)
                return Convert.ToInt32(dt.Rows[0][0].ToString());
            return 0;
        }

        /// <summary>
        /// Loads every row of the mapped type T in a short-lived session. ToList runs the query
        /// before the session is disposed, so the returned entities are already loaded and
        /// detached.
        /// </summary>
        public static List<T> GetList<T>()
        {
            List<T> list = new List<T>();
            using (ISession session = CreateSession())
            {
                list = session.Query<T>().ToList();
            }

            return list;
        }

        /// <summary>
        /// Returns the IniFile rows whose Sekcja starts with sekcja, or all rows when sekcja is
        /// null. The filter runs in memory after the whole table is loaded, so each call reads the
        /// full table.
        /// </summary>
        public static IList<IniFile> GetIniFile(string sekcja=null)
        {
            IList<IniFile> list = new List<IniFile>();
            using (ISession session = CreateSession())
            {
                list = session.Query<IniFile>().ToList();
                list = list.Where(x=>sekcja == null || x.Sekcja.StartsWith(sekcja)).ToList();
            }

            return list;
        }

        /// <summary>
        /// Returns the first row of T in the order the database yields it. When the table is empty
        /// it returns default(T), which is null for entity classes.
        /// </summary>
        public static T GetFirst<T>()
        {
            using (ISession session = CreateSession())
            {
                return session.Query<T>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Inserts a new entity in its own session and transaction and returns the same object. For
        /// identity-keyed mappings such as DaneKh, NHibernate writes the generated Id into it
        /// during Save.
        /// </summary>
        public static object Save(object objectSave)
        {
            try
            {
                using (ISession session = CreateSession())
                {
                    using (ITransaction transaction = session.BeginTransaction())
                    {
                        session.Save(objectSave);
                        transaction.Commit();
                    }
                }
                return objectSave;
            }
            catch (Exception ex)
            {
                // Rethrows the inner exception when there is one, so callers see the underlying
                // database error rather than NHibernate's wrapper. A transaction disposed without
                // a commit is rolled back.
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else
                    throw ex;
            }
        }

        /// <summary>
        /// Chosen over Save(object) only when the argument's compile-time type is STClassif; a
        /// value typed as object goes to the NHibernate path. It writes straight through the
        /// session's ADO.NET connection, outside any transaction, and stores only ElementId in
        /// SSCommon.STContractorsClassification.
        /// </summary>
        public static object Save(STClassif objectSave)
        {
            try
            {
                using (ISession session = CreateSession())
                {
                    using (var cmd = session.Connection.CreateCommand())
                    {
                        cmd.CommandText = " INSERT INTO [SSCommon].[STContractorsClassification] (ElementId) VALUES (@elementId)";
                        var param = cmd.CreateParameter();
                        param.ParameterName = "@elementId";
                        // ElementId is bound in its string form, and SQL Server converts it to the
                        // column type.
                        param.Value = objectSave.ElementId.ToString();
                        cmd.Parameters.Add(param);
                        cmd.ExecuteNonQuery();
                    }
                }
                return objectSave;
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// metoda pobiera id elementu z tabeli rodzajów elementu dla kategori KONTRAHENT
        /// </summary>
        public static int GetKontrahentElemKind()
        {
            // Stays 0 when no element kind matches, and callers receive that 0.
            int result = 0;
            try
            {
                using (ISession session = CreateSession())
                {
                    using (var cmd = session.Connection.CreateCommand())
                    {
                        // Looks up the element kind whose BaseTableName is Contractors. Without
                        // wildcards, LIKE compares under the database collation.
                        cmd.CommandText = "SELECT ElementKindId FROM [SSCommon].[STElementKinds] WHERE BaseTableName like 'Contractors'";
                        var reader = cmd.ExecuteReader();
                        if (reader.HasRows)
                        {
                            // When several rows match, each one overwrites result, so the last row
                            // read is returned.
                            while (reader.Read())
                            {
                                result = reader.GetInt32(0);
                            }
                        }
                        reader.Close();
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Metoda zwrace parametr JPKVat
        /// </summary>
        /// <param name="name">nazwa parametru - zobacz dokumentację sage tabela [SSCommon].[STElementKinds]</param>
        /// <returns></returns>
        public static STElements[] GetJpkVat(string name)
        {
            using (ISession session = CreateSession())
            {                
                // Contains becomes a LIKE '%name%' search, and First takes the first matching
                // kind. When no kind matches, First throws InvalidOperationException rather than
                // returning an empty array.
                var grName = session.Query<STElementKinds>().First(x => x.Name.Contains(name));
                // Returns every element of that kind, which may be an empty array.
                return session.Query<STElements>().Where(x => x.ElementKindId == grName.ElementKindId).ToArray();
            }
        }

        /// <summary>
        /// Pobranie dokumentów danego typu w danym roku
        /// </summary>
        /// <param name="idrok">ID roku</param>
        /// <param name="typ">Typ dokumentu</param>
        public static List<Dokumenty> GetDoc(int idrok, string typ)
        {
            using (ISession session = CreateSession())
            {
                // Skrot must equal typ under the database collation, and the list is built before
                // the session closes.
                return session.Query<Dokumenty>().Where(x => x.RokId == idrok && x.Skrot.Equals(typ)).ToList();
            }
        }

        public static Dokumenty GetDocById(int idDok, int idRok)
        {
            using (ISession session = CreateSession())
            {
                // Finds a document by its composite key of Id and RokId. First throws
                // InvalidOperationException when no document has that key.
                return session.Query<Dokumenty>().First(x => x.RokId == idRok && x.Id == idDok);
            }
        }

        public static List<Zapisy> GetKontaByDoc(int idDok, string rok)
        {
            using (ISession session = CreateSession())
            {
                return session.Query<Zapisy>().Where(x => x.Dokument == idDok).ToList();
            }
        }

        /// <summary>
        /// Writes the changes of a detached entity in a fresh session and transaction. It never
        /// throws: failures end up in Error, so callers must read Error after the call to learn
        /// whether the update happened.
        /// </summary>
        public static void Update(object objectSave)
        {
            // Cleared first so that a message from an earlier failed call is not taken as this
            // call's result.
            Error = string.Empty;
            try
            {
                using (ISession session = CreateSession())
                {
                    using (ITransaction transaction = session.BeginTransaction())
                    {
                        session.Update(objectSave);
                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                Error = ex.Message;
            }
        }

        /// <summary>
        /// Deletes the entity in its own session and transaction. It returns true on commit and
        /// false on any failure, leaving the failure's message in Error.
        /// </summary>
        public static bool Remove(object objectSave)
        {
            Error = string.Empty;
            try
            {
                using (ISession session = CreateSession())
                {
                    using (ITransaction transaction = session.BeginTransaction())
                    {
                        session.Delete(objectSave);
                        transaction.Commit();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
            }
            return false;
        }
    }
}
