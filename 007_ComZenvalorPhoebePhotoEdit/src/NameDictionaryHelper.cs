using System.Collections.Generic;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Media;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// Picks the name of a font in the user's language from the names the font carries.
    /// </summary>
    public class NameDictionaryHelper
    {
        private static NameDictionaryHelper s_uniqueInstance = new NameDictionaryHelper();

        private NameDictionaryHelper()
        {
        }

        public static NameDictionaryHelper UniqueInstance
        {
            get { return s_uniqueInstance; }
        }

        /// <summary>
        /// The name for the current UI language first, then its parent language, then en-us,
        /// then the first name the font has.
        /// </summary>
        public string GetDisplayName(LanguageSpecificStringDictionary nameDictionary)
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            while (culture != null && !string.IsNullOrEmpty(culture.Name))
            {
                string name;
                if (nameDictionary.TryGetValue(XmlLanguage.GetLanguage(culture.IetfLanguageTag), out name))
                {
                    return name;
                }
                culture = culture.Parent;
            }
            string enName;
            if (nameDictionary.TryGetValue(XmlLanguage.GetLanguage("en-us"), out enName))
            {
                return enName;
            }
            foreach (KeyValuePair<XmlLanguage, string> pair in nameDictionary)
            {
                return pair.Value;
            }
            return string.Empty;
        }
    }
}
