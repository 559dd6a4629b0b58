// Stand-in for the I2 Localization plug-in (a store plug-in): English terms from the project's
// language source, Resources/I2Languages.csv (Term,English).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> english;

        /// <summary>The term's English text; null when the term is missing.</summary>
        public static string GetTranslation(string Term)
        {
            if (english == null)
            {
                TextAsset source = Resources.Load<TextAsset>("I2Languages");
                english = source.text.Split('\n').Skip(1).Select(l => l.TrimEnd('\r').Split(',', 2))
                    .Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1].Trim('"'));
            }
            return english.TryGetValue(Term, out string text) ? text : null;
        }
    }
}
