/*
 * Loads the appSettings section of a given assembly's own config file into a string dictionary.
 * The file path is the assembly's CodeBase with ".config" appended. The constructor reads it once,
 * and DictionarySectionHandler turns the first appSettings element into key/value pairs, which are
 * copied in. Any exception while loading is swallowed and recorded in Failed, keeping whatever
 * entries were added before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Xml;

namespace DALLETRA.Common
{
    [Serializable]
    public class AssemblyAppSettings : Dictionary<string, string>
    {
        private const string c_appConfigNodeName = "appSettings";

        /// <summary>
        /// If there is no entry assembly, the null reaches ReadConfig, where reading CodeBase
        /// throws inside the try block, so Failed is set.
        /// </summary>
        public AssemblyAppSettings() : this(Assembly.GetEntryAssembly())
        {
        }

        public AssemblyAppSettings(Assembly assembly)
        {
            ReadConfig(assembly);
        }

        private void ReadConfig(Assembly assembly)
        {
            try
            {
                var configLocation = string.Format("{0}.config", assembly.CodeBase);
                XmlDocument xmlDoc = new XmlDocument();
                // Clearing the resolver on both the document and the reader stops external
                // resources such as DTDs from being fetched while loading.
                xmlDoc.XmlResolver = null;
                using (var reader = new XmlTextReader(configLocation) { XmlResolver = null })
                {
                    xmlDoc.Load(reader);
                }
                // The "//" path matches an appSettings element at any depth, and only the first
                // match is used.
                var appSettings = xmlDoc.SelectSingleNode(string.Format("//{0}", c_appConfigNodeName));
                if (appSettings != null)
                {
                    DictionarySectionHandler handler = new DictionarySectionHandler();
                    var collection = (IDictionary)handler.Create(null, null, appSettings);

                    foreach (string s in collection.Keys)
                    {
                        Add(s, (string)collection[s]);
                    }
                }
            }
            catch
            {
                Failed = true;
            }
        }

        /// <summary>
        /// This hides the base indexer, so a missing key gives null only when accessed through an
        /// AssemblyAppSettings reference; through Dictionary it still throws.
        /// </summary>
        public new string this[string key]
        {
            get
            {
                string value;
                if (!TryGetValue(key, out value))
                {
                    return null;
                }
                return value;
            }
            set { base[key] = value; }
        }

        public bool Failed { get; private set; }
    }
}
