// Stand-in for Microsoft SQL Server written for this project: the SQL side. Each SQL Server database is a
// folder of SQLite files, one per schema (dbo is the main file), attached under the schema's name on each
// connection; the T-SQL forms that SQLite lacks are rewritten before SQLite runs them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Błąd zgłaszany klientowi tokenem ERROR, z numerem błędu SQL Server
    /// </summary>
    public class SqlError : Exception
    {
        public int Number { get; }

        public SqlError(string message, int number = 50000) : base(message)
        {
            Number = number;
        }
    }

    /// <summary>
    /// Katalog baz danych serwera w folderze tymczasowym, usuwanym przy zamknięciu
    /// </summary>
    public class Catalog : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "sqlserver-standin-" + Guid.NewGuid().ToString("N"));
        public string Version { get; }

        public Catalog(string version)
        {
            Version = version;
            Directory.CreateDirectory(Root);
            CreateDatabase("master");
        }

        /// <summary>
        /// Nazwa bazy tak, jak została utworzona (nazwy baz nie rozróżniają wielkości liter), lub null
        /// </summary>
        public string Find(string name)
        {
            return Directory.GetDirectories(Root).Select(Path.GetFileName).FirstOrDefault(d => d.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public void CreateDatabase(string name)
        {
            if (Find(name) != null) throw new SqlError("Database '" + name + "' already exists. Choose a different database name.", 1801);
            Directory.CreateDirectory(Path.Combine(Root, name));
            using (var con = new SqliteConnection("Data Source=" + Path.Combine(Root, name, "sys.db") + ";Pooling=False"))
            {
                con.Open();
                var cmd = con.CreateCommand();
                cmd.CommandText = "CREATE TABLE databases (name NVARCHAR(128), state_desc NVARCHAR(60));" +
                    "CREATE TABLE extended_properties (name NVARCHAR(128), value NVARCHAR(4000));" +
                    "CREATE TABLE assemblies (assembly_id INT, name NVARCHAR(128));" +
                    "CREATE TABLE assembly_types (assembly_id INT, assembly_class NVARCHAR(128), is_nullable BIT, is_fixed_length BIT, max_length SMALLINT);" +
                    "CREATE TABLE types (name NVARCHAR(128), is_nullable BIT, max_length SMALLINT, is_table_type BIT);";
                cmd.ExecuteNonQuery();
                // The new name is inserted only into master's databases table, so sys.databases
                // lists databases only when queried from master, whereas SQL Server shows the same
                // server-wide list from every database.
                cmd.CommandText = "ATTACH DATABASE @f AS master; INSERT INTO master.databases (name, state_desc) VALUES (@n, 'ONLINE')";
                cmd.Parameters.AddWithValue("@f", Path.Combine(Root, "master", "sys.db"));
                cmd.Parameters.AddWithValue("@n", name);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Skrypt T-SQL (np. --seed) dzielony na partie liniami z samym GO
        /// </summary>
        public void RunScript(string file)
        {
            using (var session = new Session(this))
            {
                session.Open("master");
                foreach (string batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    string error = session.Execute(batch, null, new TokenWriter(), false);
                    if (error != null) throw new SqlError(file + ": " + error);
                }
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Jedno połączenie klienta: bieżąca baza, połączenie SQLite, transakcja
    /// </summary>
    public class Session : IDisposable
    {
        const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        const string Name = @"(\[[^\]]+\]|[A-Za-z_][\w$#]*)";
        static readonly Regex Literal = new Regex("'(?:[^']|'')*'");
        static readonly Regex Placeholder = new Regex("\u0001(\\d+)\u0002");
        static readonly Regex DropIfExists = new Regex(@"if\s+exists\s*\(\s*select\s+\*\s+from\s+dbo\.sysobjects\b.*?=\s*1\s*\)\s*drop\s+table\b", Opt);
        static readonly Regex NPrefix = new Regex("(?<![\\w@#$])N(?=\u0001)", Opt);
        static readonly Regex Concat = new Regex("\\+(?=\\s*\u0001)|(?<=\u0002\\s*)\\+", Opt);
        static readonly Regex ScopeIdentity = new Regex(@"\bSCOPE_IDENTITY\s*\(\s*\)", Opt);
        static readonly Regex Identity = new Regex(@"\b(?:BIG)?INT(?:EGER)?\s+IDENTITY(?:\s*\(\s*\d+\s*,\s*\d+\s*\))?", Opt);
        static readonly Regex TableKey = new Regex(@",\s*primary\s+key\s*\([^)]*\)", Opt);
        static readonly Regex Top = new Regex(@"\bselect\s+top\s*(?:\(\s*([^)\s]+)\s*\)|(\d+))", Opt);
        static readonly Regex OffsetFetch = new Regex(@"\boffset\s+(\S+)\s+rows?(?:\s+fetch\s+(?:first|next)\s+(\S+)\s+rows?\s+only)?", Opt);
        static readonly Regex ThreePart = new Regex(@"(?<![\w\].])" + Name + @"\s*\.\s*" + Name + @"\s*\.\s*" + Name, Opt);
        static readonly Regex CreateDatabase = new Regex(@"^\s*create\s+database\s+" + Name + @"\s*$", Opt);
        static readonly Regex CreateSchema = new Regex(@"^\s*create\s+schema\s+" + Name, Opt);
        static readonly Regex Use = new Regex(@"^\s*use\s+" + Name + @"\s*$", Opt);

        readonly Catalog catalog;
        readonly HashSet<string> attached = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly List<string> borrowed = new List<string>();
        SqliteConnection con;
        string loginDatabase;
        long transaction;

        public string Database { get; private set; }

        public Session(Catalog catalog)
        {
            this.catalog = catalog;
        }

        /// <summary>
        /// Data bez czasu dla północy, inaczej z czasem: tekst porównuje się jak data w SQL Server,
        /// więc '2024-01-31' obejmuje północ dnia końcowego, a późniejsze godziny już nie
        /// </summary>
        public static string Canonical(DateTime d)
        {
            string s = d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (d.TimeOfDay.Ticks == 0) return s;
            s += d.ToString(" HH:mm:ss", CultureInfo.InvariantCulture);
            long fraction = d.Ticks % TimeSpan.TicksPerSecond;
            return fraction == 0 ? s : s + "." + fraction.ToString("D7").TrimEnd('0');
        }

        public void Open(string database)
        {
            string name = catalog.Find(database);
            if (name == null) throw new SqlError("Cannot open database \"" + database + "\" requested by the login. The login failed.", 4060);
            loginDatabase ??= name;
            Switch(name);
        }

        void Switch(string name)
        {
            con?.Dispose();
            attached.Clear();
            borrowed.Clear();
            transaction = 0;
            Database = name;
            con = new SqliteConnection("Data Source=" + Path.Combine(catalog.Root, name, "dbo.db") + ";Pooling=False;Default Timeout=30");
            con.Open();
            // GETDATE returns local time as text with up to seven fractional digits here, whereas
            // SQL Server's GETDATE is a datetime rounded to increments of 1/300 second.
            con.CreateFunction("GETDATE", () => Canonical(DateTime.Now), false);
            con.CreateFunction("NEWID", () => Guid.NewGuid().ToString(), false);
            // Only 'ProductVersion' gives a value here, the version given at start; any other
            // property gives null, whereas SQL Server answers properties such as Edition or
            // ServerName.
            con.CreateFunction("SERVERPROPERTY", (string p) => p.Equals("productversion", StringComparison.OrdinalIgnoreCase) ? catalog.Version : null);
            // ASSEMBLYPROPERTY gives null for every assembly and property here, while SQL Server
            // returns the requested property of a registered CLR assembly.
            con.CreateFunction("ASSEMBLYPROPERTY", (string a, string p) => (object)null);
        }

        /// <summary>
        /// Ponowne użycie połączenia z puli: transakcja wycofana, baza z logowania
        /// </summary>
        public void Reset()
        {
            if (con != null && (transaction != 0 || Database != loginDatabase)) Switch(loginDatabase);
        }

        public void Dispose()
        {
            con?.Dispose();
        }

        void Run(string sql, params object[] args)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@a" + i, args[i]);
                cmd.ExecuteNonQuery();
            }
        }

        void Attach(string alias, string database, string schema)
        {
            if (attached.Add(alias)) Run("ATTACH DATABASE @a0 AS [" + alias + "]", Path.Combine(catalog.Root, database, schema + ".db"));
        }

        /// <summary>
        /// Schematy bieżącej bazy (także utworzone przez inne połączenia)
        /// </summary>
        void AttachSchemas()
        {
            foreach (string file in Directory.GetFiles(Path.Combine(catalog.Root, Database), "*.db"))
            {
                string schema = Path.GetFileNameWithoutExtension(file);
                if (schema != "dbo") Attach(schema, Database, schema);
            }
        }

        /// <summary>
        /// Żądanie menedżera transakcji; zwraca deskryptor transakcji (8 bajtów)
        /// </summary>
        public byte[] Transaction(ushort request)
        {
            byte[] descriptor = BitConverter.GetBytes(transaction);
            switch (request)
            {
                case 5:
                    Run("BEGIN");
                    transaction = DateTime.UtcNow.Ticks;
                    return BitConverter.GetBytes(transaction);
                case 7:
                    Run("COMMIT");
                    break;
                case 8:
                    try { Run("ROLLBACK"); } catch (SqliteException) { }
                    break;
                default:
                    // Only begin (5), commit (7) and rollback (8) are handled; any other request,
                    // such as a save point, is an error here, while SQL Server accepts it.
                    throw new SqlError("Unsupported transaction manager request " + request);
            }
            transaction = 0;
            return descriptor;
        }

        /// <summary>
        /// Partia SQL lub sp_executesql: zestawy wyników i tokeny DONE/DONEINPROC; zwraca komunikat
        /// błędu albo null
        /// </summary>
        public string Execute(string sql, IList<KeyValuePair<string, object>> parameters, TokenWriter w, bool rpc)
        {
            byte done = rpc ? (byte)0xFF : (byte)0xFD;
            string error = null;
            try
            {
                AttachSchemas();
                var literals = new List<string>();
                string text = Literal.Replace(sql, m => { literals.Add(m.Value); return "\u0001" + (literals.Count - 1) + "\u0002"; });
                text = Regex.Replace(text, "--[^\r\n]*", "");
                text = DropIfExists.Replace(text, "DROP TABLE IF EXISTS");
                text = NPrefix.Replace(text, "");
                text = Concat.Replace(text, "||");
                text = ScopeIdentity.Replace(text, "last_insert_rowid()");
                string[] statements = text.Split(';').Where(s => s.Trim().Length > 0).ToArray();
                for (int i = 0; i < statements.Length; i++)
                {
                    ushort more = (ushort)(rpc || i < statements.Length - 1 ? 0x01 : 0x00);
                    string statement = Placeholder.Replace(Rewrite(statements[i]), m => literals[int.Parse(m.Groups[1].Value)]);
                    var result = new TokenWriter();
                    long count = Statement(statement, parameters, result);
                    byte[] rows = result.ToArray();
                    w.Bytes(rows);
                    if (count < 0) w.Done(done, more, 0, 0);
                    else w.Done(done, (ushort)(more | 0x10), (ushort)(rows.Length > 0 ? 0xC1 : 0), count);
                }
                if (statements.Length == 0 && !rpc) w.Done(done, 0, 0, 0);
            }
            catch (Exception e) when (e is SqliteException || e is SqlError || e is FormatException || e is InvalidCastException || e is OverflowException || e is InvalidOperationException)
            {
                error = e.Message;
                w.Error(error, e is SqlError se ? se.Number : 50000);
                w.Done(done, (ushort)(rpc ? 0x03 : 0x02), 0, 0);
            }
            finally
            {
                if (transaction == 0)
                {
                    foreach (string alias in borrowed) { Run("DETACH DATABASE [" + alias + "]"); attached.Remove(alias); }
                    borrowed.Clear();
                }
            }
            if (rpc)
            {
                w.Byte(0x79);
                w.Int(0);
                w.Done(0xFE, (ushort)(error == null ? 0 : 0x02), 0, 0);
            }
            return error;
        }

        /// <summary>
        /// Formy T-SQL, których SQLite nie zna: TOP, OFFSET/FETCH, IDENTITY, nazwy trzyczłonowe
        /// </summary>
        string Rewrite(string s)
        {
            if (Identity.IsMatch(s)) s = TableKey.Replace(Identity.Replace(s, "INTEGER PRIMARY KEY AUTOINCREMENT"), "");
            Match top = Top.Match(s);
            if (top.Success) s = Top.Replace(s, "select ", 1) + " LIMIT " + (top.Groups[1].Success ? top.Groups[1].Value : top.Groups[2].Value);
            s = OffsetFetch.Replace(s, m => " LIMIT " + (m.Groups[2].Success ? m.Groups[2].Value : "-1") + " OFFSET " + m.Groups[1].Value);
            return ThreePart.Replace(s, m =>
            {
                string database = Existing(Unquote(m.Groups[1].Value));
                string schema = Unquote(m.Groups[2].Value);
                if (database == Database) return "[" + schema + "]." + m.Groups[3].Value;
                string alias = database + "." + schema;
                if (!File.Exists(Path.Combine(catalog.Root, database, schema + ".db"))) throw new SqlError("Invalid object name '" + m.Value + "'.", 208);
                if (!attached.Contains(alias)) borrowed.Add(alias);
                Attach(alias, database, schema);
                return "[" + alias + "]." + m.Groups[3].Value;
            });
        }

        /// <summary>
        /// Nazwa istniejącej bazy; brak bazy to błąd 911, jak w SQL Server
        /// </summary>
        string Existing(string name)
        {
            return catalog.Find(name) ?? throw new SqlError("Database '" + name + "' does not exist. Make sure that the name is entered correctly.", 911);
        }

        static string Unquote(string name)
        {
            return name.StartsWith("[") ? name.Substring(1, name.Length - 2) : name;
        }

        /// <summary>
        /// Jedna instrukcja; zwraca liczbę wierszy (-1, gdy nie jest liczona)
        /// </summary>
        long Statement(string sql, IList<KeyValuePair<string, object>> parameters, TokenWriter w)
        {
            Match m;
            if ((m = CreateDatabase.Match(sql)).Success)
            {
                catalog.CreateDatabase(Unquote(m.Groups[1].Value));
                return -1;
            }
            if ((m = CreateSchema.Match(sql)).Success)
            {
                string schema = Unquote(m.Groups[1].Value);
                if (attached.Contains(schema) || schema == "dbo") throw new SqlError("There is already an object named '" + schema + "' in the database.", 2714);
                Attach(schema, Database, schema);
                Run("CREATE TABLE [" + schema + "].__schema (x INT); DROP TABLE [" + schema + "].__schema");
                return -1;
            }
            if ((m = Use.Match(sql)).Success)
            {
                string database = Existing(Unquote(m.Groups[1].Value));
                Switch(database);
                AttachSchemas();
                w.EnvChange(1, w.BVarChar(database), w.BVarChar(database));
                return -1;
            }
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = sql;
                foreach (var p in parameters ?? new KeyValuePair<string, object>[0]) cmd.Parameters.AddWithValue(p.Key, p.Value);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                        return Regex.IsMatch(sql, @"^\s*(insert|update|delete)\b", Opt) ? reader.RecordsAffected : -1;
                    return Results(reader, w);
                }
            }
        }

        enum Kind { Int, Bit, Float, Decimal, Date, Guid, Text }

        /// <summary>
        /// COLMETADATA i wiersze; typ kolumny wynika z typu zadeklarowanego w tabeli, a dla wyrażeń
        /// z wartości
        /// </summary>
        static long Results(SqliteDataReader reader, TokenWriter w)
        {
            int n = reader.FieldCount;
            var rows = new List<object[]>();
            string[] declared = new string[n];
            while (reader.Read())
            {
                object[] row = new object[n];
                reader.GetValues(row);
                if (rows.Count == 0) for (int i = 0; i < n; i++) declared[i] = reader.GetDataTypeName(i);
                rows.Add(row);
            }
            Kind[] kinds = new Kind[n];
            byte[] sizes = new byte[n];
            w.Byte(0x81);
            w.UShort((ushort)n);
            for (int i = 0; i < n; i++)
            {
                string type = (declared[i] ?? reader.GetDataTypeName(i)).ToUpperInvariant();
                object first = rows.Select(r => r[i]).FirstOrDefault(v => !(v is DBNull));
                if (type == "BLOB") type = first is long ? "INTEGER" : first is double ? "REAL" : "TEXT";
                sizes[i] = 4;
                switch (type)
                {
                    case "INT": case "INTEGER":
                        kinds[i] = Kind.Int;
                        // SQLite stores any integer in an INT column, so values beyond 32 bits are
                        // sent as 8-byte integers under the same column, whereas SQL Server
                        // rejects such values on insert.
                        if (rows.Any(r => r[i] is long v && (v < int.MinValue || v > int.MaxValue))) sizes[i] = 8;
                        break;
                    case "BIGINT": kinds[i] = Kind.Int; sizes[i] = 8; break;
                    case "SMALLINT": kinds[i] = Kind.Int; sizes[i] = 2; break;
                    case "TINYINT": kinds[i] = Kind.Int; sizes[i] = 1; break;
                    case "BIT": kinds[i] = Kind.Bit; break;
                    case "DECIMAL": case "NUMERIC": case "MONEY": case "SMALLMONEY": kinds[i] = Kind.Decimal; break;
                    case "FLOAT": case "REAL": case "DOUBLE": kinds[i] = Kind.Float; break;
                    case "DATETIME": case "DATETIME2": case "DATE": case "SMALLDATETIME": kinds[i] = Kind.Date; break;
                    case "UNIQUEIDENTIFIER": kinds[i] = Kind.Guid; break;
                    default: kinds[i] = Kind.Text; break;
                }
                w.Int(0);
                w.UShort(0x0001);
                switch (kinds[i])
                {
                    case Kind.Int: w.Byte(0x26); w.Byte(sizes[i]); break;
                    case Kind.Bit: w.Byte(0x68); w.Byte(1); break;
                    case Kind.Float: w.Byte(0x6D); w.Byte(8); break;
                    // Every decimal, numeric and money column is described as decimal(38,10) and
                    // its values are rounded to 10 places, whereas SQL Server sends each column's
                    // declared type, precision and scale, e.g. decimal(18,2) or money.
                    case Kind.Decimal: w.Byte(0x6A); w.Byte(17); w.Byte(38); w.Byte(10); break;
                    // All date and time types go out as datetime2(7), whereas SQL Server sends
                    // date, datetime and smalldatetime columns as their own types.
                    case Kind.Date: w.Byte(0x2A); w.Byte(7); break;
                    case Kind.Guid: w.Byte(0x24); w.Byte(16); break;
                    // Every other type, varchar(n) and nchar included, is described as
                    // nvarchar(max) with one fixed collation, whereas SQL Server reports the
                    // declared type, length and the column's own collation.
                    default: w.Byte(0xE7); w.UShort(0xFFFF); w.Bytes(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
                }
                w.Bytes(w.BVarChar(reader.GetName(i)));
            }
            foreach (object[] row in rows)
            {
                w.Byte(0xD1);
                for (int i = 0; i < n; i++) Value(w, kinds[i], sizes[i], row[i]);
            }
            return rows.Count;
        }

        static void Value(TokenWriter w, Kind kind, byte size, object v)
        {
            var inv = CultureInfo.InvariantCulture;
            if (v is DBNull)
            {
                if (kind == Kind.Text) w.Long(-1);
                else w.Byte(0);
                return;
            }
            switch (kind)
            {
                case Kind.Int:
                    w.Byte(size);
                    w.Bytes(BitConverter.GetBytes(Convert.ToInt64(v, inv)).Take(size).ToArray());
                    break;
                case Kind.Bit:
                    w.Byte(1);
                    w.Byte((byte)(Convert.ToInt64(v, inv) != 0 ? 1 : 0));
                    break;
                case Kind.Float:
                    w.Byte(8);
                    w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v, inv)));
                    break;
                case Kind.Decimal:
                    int[] bits = decimal.GetBits(decimal.Round(Convert.ToDecimal(v, inv), 10));
                    var magnitude = ((BigInteger)(uint)bits[2] << 64 | (BigInteger)(uint)bits[1] << 32 | (uint)bits[0]) * BigInteger.Pow(10, 10 - (bits[3] >> 16 & 0xFF));
                    byte[] digits = new byte[16];
                    magnitude.TryWriteBytes(digits, out _, isUnsigned: true);
                    w.Byte(17);
                    w.Byte((byte)(bits[3] < 0 ? 0 : 1));
                    w.Bytes(digits);
                    break;
                case Kind.Date:
                    DateTime d = DateTime.Parse(Convert.ToString(v, inv), inv);
                    w.Byte(8);
                    w.Bytes(BitConverter.GetBytes(d.TimeOfDay.Ticks).Take(5).ToArray());
                    w.Bytes(BitConverter.GetBytes((int)(d.Ticks / TimeSpan.TicksPerDay)).Take(3).ToArray());
                    break;
                case Kind.Guid:
                    w.Byte(16);
                    w.Bytes((v is byte[] b ? new Guid(b) : Guid.Parse(Convert.ToString(v, inv))).ToByteArray());
                    break;
                default:
                    byte[] text = Encoding.Unicode.GetBytes(v is double f ? f.ToString("R", inv) : Convert.ToString(v, inv));
                    w.Long(text.Length);
                    if (text.Length > 0) { w.Int(text.Length); w.Bytes(text); }
                    w.Int(0);
                    break;
            }
        }
    }
}
