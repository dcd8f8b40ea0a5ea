-- Stand-in for Microsoft SQL Server written for this project: the accounting database that DbCore and
-- the maps read, in its plainest form (run with --seed stubs/SqlServer/seed.sql). Batches end at GO.
CREATE DATABASE FK_DEMO
GO
USE FK_DEMO
GO
CREATE SCHEMA FK
GO
CREATE SCHEMA SSCommon
GO
INSERT INTO sys.extended_properties (name, value) VALUES ('Sage.PL.DatabaseType', 'FK');

CREATE TABLE FK.FROK (RokId INT NOT NULL PRIMARY KEY, katalog NVARCHAR(255), poczatek DATETIME, koniec DATETIME);
CREATE TABLE FK.DaneKh (id INT IDENTITY(1,1) NOT NULL, nazwa NVARCHAR(255), nip NVARCHAR(50), kraj NVARCHAR(50),
    miejscowosc NVARCHAR(255), ulica NVARCHAR(255), dom NVARCHAR(50), lokal NVARCHAR(50), kodPocztowy NVARCHAR(20),
    poczta NVARCHAR(255), baza SMALLINT NOT NULL DEFAULT 0, kontrahent INT);
CREATE TABLE FK.def_dok (id INT NOT NULL, rokId INT NOT NULL, dSkrot NVARCHAR(50), dWzor INT, dNazwa NVARCHAR(255),
    rejestr INT, dZs SMALLINT, PRIMARY KEY (id, rokId));
CREATE TABLE FK.defRej (Id INT NOT NULL PRIMARY KEY, rNazwa NVARCHAR(255), rZs SMALLINT, defAbc SMALLINT, defStawka FLOAT);
CREATE TABLE FK.dokumenty (id INT IDENTITY(1,1) NOT NULL, rokId INT NOT NULL, uid UNIQUEIDENTIFIER NOT NULL DEFAULT (NEWID()),
    zrodlo TINYINT, skrot NVARCHAR(50), tabela INT, waluta NVARCHAR(10), okresDK SMALLINT, kontrahent INT, nazwa NVARCHAR(255),
    numer INT, wzorzec INT, errors INT, tresc NVARCHAR(255), datawpr DATETIME, datadok DATETIME, dataokr DATETIME,
    dataOper DATETIME, datawpl DATETIME, idRozrach INT, kwota DECIMAL(19,2), wkwota DECIMAL(19,2), kwotaZRow DECIMAL(19,2),
    typkursu TINYINT, sygnatura NVARCHAR(255), nip NVARCHAR(50), automat SMALLINT, flag SMALLINT, numerDK INT,
    saldoPoczRK FLOAT, saldoZapRK FLOAT, przeksKR INT, kwotaPozaRej FLOAT, kurs DECIMAL(19,6), kursEuro DECIMAL(19,6),
    flagi INT, templateId INT, okres INT, eStatus INT, SDstatus INT, danekh INT, rodzajDK SMALLINT,
    uniqueZrodloNotKsiegi UNIQUEIDENTIFIER, numerKsiegowania INT, atrJpkV7 NVARCHAR(255), mppFlags SMALLINT);
CREATE TABLE FK.INIFILE (Sekcja NVARCHAR(255) NOT NULL, Klucz NVARCHAR(255) NOT NULL, plik NVARCHAR(255), napis NVARCHAR(4000),
    PRIMARY KEY (Sekcja, Klucz));
CREATE TABLE FK.kursy (Id INT NOT NULL PRIMARY KEY, data DATETIME, symbol NVARCHAR(50), waluta NVARCHAR(10), tabela NVARCHAR(50),
    zakup DECIMAL(19,6), sprz DECIMAL(19,6), uzyte BIT);
CREATE TABLE FK.plankont (id INT NOT NULL, rokId INT NOT NULL, analit TINYINT, skrot NVARCHAR(100), nazwa NVARCHAR(200),
    syntet INT, wart1 INT, wart2 INT, wart3 INT, wart4 INT, wart5 INT, typ1 INT, typ2 INT, typ3 INT, typ4 INT, typ5 INT,
    listek BIT, PRIMARY KEY (id, rokId));
CREATE TABLE FK.rejVat (Id INT NOT NULL PRIMARY KEY, def INT, okres DATETIME, rokDok INT, okrDok INT, dId INT, typabc INT,
    datadok DATETIME, dataWS DATETIME, nip NVARCHAR(50), nienaliczany INT, dataKor DATETIME, numerKor NVARCHAR(255),
    stawka FLOAT, brutto DECIMAL(19,2), netto DECIMAL(19,2), dozaplaty DECIMAL(19,2), vat DECIMAL(19,2), ue BIT, usluga BIT,
    Oczek INT, sOczek SMALLINT, bruttoWaluta DECIMAL(19,2), nettoWaluta DECIMAL(19,2), vatWaluta DECIMAL(19,2), RozId INT,
    pozNum INT, numerWl NVARCHAR(255), kontrahent INT, kontrahentJednId INT, kontrahentStalyId INT, atrJpkV7 NVARCHAR(255));
CREATE TABLE FK.rozrachunki (id INT IDENTITY(1,1) NOT NULL, rodzaj INT, dokRok INT, dokId INT, idDlaRozliczen INT, kontrahent INT,
    transNoty INT, potencjalna TINYINT, czyRozliczenie TINYINT, data DATETIME, dataokr DATETIME, dSymbol NVARCHAR(255),
    pozNum INT, kwota DECIMAL(19,2), kwota_w DECIMAL(19,2), waluta NVARCHAR(10), kurs DECIMAL(19,6), strona INT,
    sKurs DECIMAL(19,6), rozKurs DECIMAL(19,6), kursEuro DECIMAL(19,6), idDokRozK INT, Uwagi NVARCHAR(4000), synt INT,
    poz1 INT, poz2 INT, poz3 INT, poz4 INT, poz5 INT, termin DATETIME, dataods DATETIME, datanoty DATETIME,
    dataOstat DATETIME, procent DECIMAL(19,4), typOdsetek TINYINT, rozliczona SMALLINT, ksRozlicz DECIMAL(19,2),
    ksRoznKurs DECIMAL(19,2), doRozlWal DECIMAL(19,2), doRozlZl DECIMAL(19,2), orgStrona SMALLINT, zaliczka SMALLINT,
    zaksTransZal SMALLINT, rokPrzeliczenia SMALLINT, miesPrzeliczenia SMALLINT, kursOtwarcia FLOAT, podstawaRKP FLOAT);
CREATE TABLE FK.tresc (Id INT NOT NULL PRIMARY KEY, skrot NVARCHAR(50), typ SMALLINT NOT NULL, tresc NVARCHAR(255) NOT NULL);
CREATE TABLE FK.waluty (Skrot NVARCHAR(10) NOT NULL PRIMARY KEY, nazwa NVARCHAR(255), id INT);
CREATE TABLE FK.zapisy (id INT IDENTITY(1,1) NOT NULL, rokId INT NOT NULL, uid UNIQUEIDENTIFIER NOT NULL DEFAULT (NEWID()),
    numerDok NVARCHAR(255), nrRozbKP INT, waluta NVARCHAR(10), tabela INT, idDlaRozliczen INT, dokument INT, pozycja INT,
    rozbicie INT, typopisu TINYINT, typRozb TINYINT, kwota DECIMAL(19,2), wkwota DECIMAL(19,2), zapisRownolegly INT,
    strona INT, automat TINYINT, kontoRap TINYINT, dataokr DATETIME, dataZap DATETIME, opis NVARCHAR(255), synt INT,
    poz1 INT, poz2 INT, poz3 INT, poz4 INT, poz5 INT, typkursu INT, kurs DECIMAL(19,6), przeksKR SMALLINT,
    kursEuro DECIMAL(19,6), zapisVat TINYINT, przeks SMALLINT);

CREATE TABLE SSCommon.STCompanyData (Id INT NOT NULL PRIMARY KEY, Name NVARCHAR(255), ShortName NVARCHAR(255), NIP NVARCHAR(50),
    NIP_UE NVARCHAR(50), Vies BIT, ContactGuid UNIQUEIDENTIFIER, REGON NVARCHAR(50));
CREATE TABLE SSCommon.STContractors (Id INT IDENTITY(1,1) NOT NULL, Guid UNIQUEIDENTIFIER NOT NULL, Name NVARCHAR(255),
    Shortcut NVARCHAR(255), NIP NVARCHAR(50), PESEL NVARCHAR(50), REGON NVARCHAR(50), NIP_UE NVARCHAR(50),
    ContactGuid UNIQUEIDENTIFIER, VIES BIT, VATPayerActive BIT, MainElement UNIQUEIDENTIFIER);
CREATE TABLE SSCommon.STContractorsClassification (Guid UNIQUEIDENTIFIER NOT NULL DEFAULT (NEWID()) PRIMARY KEY,
    ElementId UNIQUEIDENTIFIER NOT NULL, CDim_ZnacznikKh UNIQUEIDENTIFIER, CDim_RodzajKh UNIQUEIDENTIFIER,
    CDim_KatalogKh UNIQUEIDENTIFIER);
CREATE TABLE SSCommon.STContacts (Id INT IDENTITY(1,1) NOT NULL, Guid UNIQUEIDENTIFIER, Name NVARCHAR(255),
    MainPostOfficeAddress UNIQUEIDENTIFIER);
CREATE TABLE SSCommon.STElementKinds (ElementKindId INT IDENTITY(1,1) NOT NULL, Guid UNIQUEIDENTIFIER, Name NVARCHAR(255),
    BaseTableName NVARCHAR(255));
CREATE TABLE SSCommon.STElements (ElementId INT IDENTITY(1,1) NOT NULL, Guid UNIQUEIDENTIFIER, Title NVARCHAR(255), Active BIT,
    AccountNo NVARCHAR(255), Description NVARCHAR(255), ElementKindId INT, Shortcut NVARCHAR(255), Position INT, ObjVer INT);
CREATE TABLE SSCommon.STPostOfficeAddresses (Id INT IDENTITY(1,1) NOT NULL, Guid UNIQUEIDENTIFIER, ContactGuid UNIQUEIDENTIFIER,
    Street NVARCHAR(255), Commune NVARCHAR(255), District NVARCHAR(255), Place NVARCHAR(255), PostCode NVARCHAR(20),
    PostOffice NVARCHAR(255), ApartmentNo NVARCHAR(50), HouseNo NVARCHAR(50), Province NVARCHAR(255), Country NVARCHAR(255),
    AddressName NVARCHAR(255), PostOfficeBox NVARCHAR(50));
CREATE TABLE SSCommon.STTeleItContacts (Id INT IDENTITY(1,1) NOT NULL, Guid UNIQUEIDENTIFIER, Name NVARCHAR(255),
    ContactGuid UNIQUEIDENTIFIER, Telephone1 NVARCHAR(50), Telephone2 NVARCHAR(50), Telephone3 NVARCHAR(50),
    Email1 NVARCHAR(255), Email2 NVARCHAR(255), WWW NVARCHAR(255));
CREATE TABLE SSCommon.STUsers (Id INT NOT NULL PRIMARY KEY, LoginName NVARCHAR(255), Hidden BIT NOT NULL DEFAULT 0,
    Disabled BIT NOT NULL DEFAULT 0, ActiveTo DATETIME);

INSERT INTO SSCommon.STCompanyData (Id, Name, ShortName, NIP, Vies) VALUES (1, N'Firma Demo Sp. z o.o.', N'Firma Demo', N'5260000000', 0);
INSERT INTO SSCommon.STUsers (Id, LoginName, Hidden, Disabled, ActiveTo) VALUES (1, N'ADMIN', 0, 0, '2099-12-31');
INSERT INTO FK.FROK (RokId, katalog, poczatek, koniec) VALUES (1, N'2026', '2026-01-01', '2026-12-31');
INSERT INTO SSCommon.STElementKinds (Guid, Name, BaseTableName) VALUES (NEWID(), N'Kontrahenci', N'Contractors');
GO
