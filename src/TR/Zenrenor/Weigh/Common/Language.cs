/*
 * Looks up localized strings: getInfo opens the Resources\Languages file named after
 * Common.language_default, or after the current culture when that is empty, and reads one key from
 * it. selectLanguage records the chosen culture in Common.language_default, so later getInfo calls
 * use it.
 */
using System.IO;
using System.Resources;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace TR.Zenrenor.Weigh.Common
{
    public class Language
    {
        /// <summary>
        /// Obtain the Language
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string getInfo(string key)
        {
            var s = "";
            var languageDefault = "Resource-" + CultureInfo.CurrentCulture.Name + ".resx";

            if (Common.language_default != "")
            {
                languageDefault = "Resource-" + Common.language_default + ".resx";
            }

            var languageLocale = ".\\\\Resources\\\\Languages\\\\" + languageDefault;

            // A culture with no file, e.g. "fr-FR", falls back to the es-MX file.
            if (!File.Exists(languageLocale))
            {
                languageLocale = ".\\\\Resources\\\\Languages\\\\Resource-es-MX.resx";
            }

            using (var resxSet = new ResXResourceSet(languageLocale))
            {
                s = resxSet.GetString(key);
            }
            return s;
        }

        /// <summary>
        /// Returns 0 for "en-US" and 1 otherwise, but stores whatever culture name is given.
        /// </summary>
        public static int selectLanguage(string language)
        {
            var indexLanguage = 1;
            if (language == "en-US")
            {
                indexLanguage = 0;
            }
            else if (language == "es-MX")
            {
                indexLanguage = 1;
            }

            Common.language_default = language;

            return indexLanguage;
        }
    }

}
