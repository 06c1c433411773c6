using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace WindLDR.Globals.ResourceManagement
{
    /// <summary>
    /// Texts by key from Strings\Strings_&lt;language&gt;.xml beside the program
    /// (&lt;String Key="..."&gt;text&lt;/String&gt;); English gives what a language lacks.
    /// </summary>
    public class XMLResourceManager
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        private XMLResourceManager(string language)
        {
            foreach (string code in new[] { "EN", language })
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Strings", "Strings_" + code + ".xml");
                if (File.Exists(path))
                {
                    foreach (XElement text in XDocument.Load(path).Root.Elements("String"))
                    {
                        texts[(string)text.Attribute("Key")] = text.Value;
                    }
                }
            }
        }

        public static XMLResourceManager Default { get; private set; } = new XMLResourceManager("EN");

        /// <summary>
        /// Makes the texts of a language code ("EN", "JA", ...) the default ones.
        /// </summary>
        public static void SetLanguage(string language)
        {
            Default = new XMLResourceManager(language);
        }

        /// <summary>
        /// The text of a key, or the key itself when there is none.
        /// </summary>
        public string GetMLString(string key)
        {
            return GetMLString(key, key);
        }

        public string GetMLString(string key, string defaultValue)
        {
            return texts.TryGetValue(key, out string text) ? text : defaultValue;
        }
    }
}
