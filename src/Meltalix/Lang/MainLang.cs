namespace Meltalix.Lang
{
    /// <summary>
    /// Zasoby językowe biblioteki: komunikaty zgłaszane wywołującemu
    /// </summary>
    public static class MainLang
    {
        /// <summary>
        /// komunikat o nieudanym połączeniu z bazą danych
        /// </summary>
        public static string error_db_conn = "Nie udało się połączyć z bazą danych.";
    }
}
