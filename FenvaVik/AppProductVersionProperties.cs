using System;

namespace FenvaVik
{
    internal class AppProductVersionProperties
    {
        /// <summary>
        /// Tworzy informację o produkcie i wersji aplikacji, z wyodrębnionchy
        /// właściwościami zebranymi w kolekcji System.Collections.Hashtable.
        /// </summary>
        /// <param name="AppProductVersion">Ciąg znaków opisujących produkt i wersję, zapisany w notacji:
        /// 
        /// [PRODUKT -> Nazwa_produktu] - [WERSJA -> Deklaracja_wersji] - ... kolejne właściwości
        /// </param>
        public AppProductVersionProperties(string AppProductVersion)
        {
            this.set(AppProductVersion);
        }

        /// <summary>
        /// Kolekcja zawierająca wszystkie właściwości opisujące produkt i wersję aplikacji
        /// </summary>
        public System.Collections.Hashtable Properties
        {
            get { return this.properties; }
        }


        /// <summary>
        /// Tablica ciągów zawierający separatory właściwości w ciągu 
        /// opisujących produkt i wersję aplikacji
        /// </summary>
        private readonly string[] separatorBetweenProperties = new string[] { "] - [" };

        /// <summary>
        /// Tablica ciągów zawierający separatory właściwości i ich wartości w ciągu 
        /// opisujących produkt i wersję aplikacji
        /// </summary>
        private readonly string[] separatorBetweenPropertyAndValue = new string[] { " -> " };




        /// <summary>
        /// Wszystkie właściwości, odseparować od nazwy pobranej z metadanych assembly
        /// 
        /// System.Reflection.AssemblyProductAttribute --------------- ALL ALL ALL ALL ALL
        /// 
        /// Format znaków opisujących produkt i wersję aplikacji w metadanych assembly
        /// 
        /// 
        /// [PRODUKT -> Nazwa_produktu]
        /// [MOJE Właściwości ... -> wykluczone z wersji skompilowanej]
        /// 
        /// 
        /// </summary>
        private System.Collections.Hashtable properties;


        /// <summary>
        /// Ladowanie wszystkich właściwość informujących o produkcie i wersji aplikacji.
        /// </summary>
        /// <param name="AppProductVersion">Aplikacje informujące o produkcie i wersji aplikacji</param>
        private void set(string AppProductVersion)
        {
            // Wartość argumentu ma format:
            //
            // [PRODUKT -> Nazwa_produktu] - [MOJE Właściwości ... -> wykluczone z wersji skompilowanej]
            //
            //  Patrz --------------- System.Reflection.AssemblyProductAttribute

            // NIE ma znaków
            // lub NIE ma znaczących znaków
            if (string.IsNullOrEmpty(AppProductVersion))
                return;
            // Only plain spaces count as blank here; tabs or other whitespace pass this check.
            if (string.IsNullOrEmpty(AppProductVersion.Replace(" ", "")))
                return;

            // For "[PRODUKT -> A] - [WERSJA -> 1.0]" this gives "[PRODUKT -> A" and "WERSJA ->
            // 1.0]". Input that is only "] - [" yields no entries, so the length check is still
            // needed.
            string[] properties = AppProductVersion.Split(this.separatorBetweenProperties, StringSplitOptions.RemoveEmptyEntries);
            if (properties.Length <= 0)
                return;

            // The table is created only after these checks pass. For null, empty or space-only
            // input, Properties returns null rather than an empty table.
            this.properties = new System.Collections.Hashtable();

            //  Właściwość: [PRODUKT -> Nazwa_produktu]
            foreach (string propertyAndValue in properties)
            {
                // Jeśli nawet is ma nieznaczące znaki,
                // tylko spacje, to interesują nas znaczące znaki, wiec pomijamy.
                if (string.IsNullOrEmpty(propertyAndValue))
                    continue;
                if (string.IsNullOrEmpty(propertyAndValue.Replace(" ", "")))
                    continue;

                string[] propertyAndValueParse = propertyAndValue.Split(this.separatorBetweenPropertyAndValue, StringSplitOptions.RemoveEmptyEntries);
                // A value that itself contains " -> " splits into more than two parts and is
                // dropped. "X -> " splits to one part once the empty entry is removed, so it is
                // skipped too.
                if (propertyAndValueParse.Length != 2
                     || string.IsNullOrEmpty(propertyAndValueParse[0])
                      || string.IsNullOrEmpty(propertyAndValueParse[0].Replace(" ", ""))
                       || string.IsNullOrEmpty(propertyAndValueParse[1])
                        || string.IsNullOrEmpty(propertyAndValueParse[1].Replace(" ", "")))
                {
                    continue;
                }

                // The first and last pieces keep their outer "[" or "]", so brackets are stripped
                // here. Keys are upper-cased with the current culture and have all spaces removed,
                // so "Wersja" and "WERSJA" become the same key. Hashtable.Add throws
                // ArgumentException on a duplicate key, which aborts the constructor.
                this.properties.Add(propertyAndValueParse[0].ToUpper().Replace(" ", "").Replace("[", "").Replace("]", ""),
                                     propertyAndValueParse[1].Trim().Replace("[", "").Replace("]", ""));
            }
        }



    }
}
