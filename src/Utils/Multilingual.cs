/*
 * Looks up fixed UI strings by key. Each call picks one of two tables from the current UI culture.
 */
using System.Collections.Generic;
using System.Globalization;

namespace NorvoVo.Utils
{
    /// <summary>
    /// ユーザーの表示言語（英語か日本語）で文言を返す。
    /// </summary>
    public static class Multilingual
    {
        public enum Key
        {
            Exit
        }

        private static readonly Dictionary<Key, string> English = new Dictionary<Key, string>
        {
            { Key.Exit, "Exit" },
        };

        private static readonly Dictionary<Key, string> Japanese = new Dictionary<Key, string>
        {
            { Key.Exit, "終了" },
        };

        public static string Search(Key key)
        {
            // Any language other than Japanese falls back to English. Every key must be present in
            // both tables, or the indexer throws KeyNotFoundException.
            var words = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? Japanese : English;
            return words[key];
        }
    }
}
