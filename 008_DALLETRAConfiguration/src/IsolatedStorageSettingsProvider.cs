/*
 * Keeps user settings as one dictionary that maps each setting name to its serialized value,
 * stored in a single file in the user's isolated storage for the assembly. The dictionary is
 * loaded from that file on first access and then shared by reads and writes. GetPropertyValues
 * hands back cached serialized values, while SetPropertyValues updates the cache and then rewrites
 * the whole file. Creating the cache, loading it and each file write all take the same lock
 * object.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using DALLETRA.Serialization;


namespace DALLETRA.Configuration {
    class IsolatedStorageSettingsProvider : SettingsProvider {
        static readonly string s_fileName = "settings.config";
        /// <summary>
        /// Volatile so that the unlocked null test in GetCache sees a cache published by another
        /// thread.
        /// </summary>
        volatile Dictionary<string, object> m_cache;
        object m_lockObj = new object();


        public IsolatedStorageSettingsProvider() {
        }


        public override string ApplicationName {
            get { return "DALLETRA.Configuration"; }
            set { }
        }


        public override void Initialize(string name, NameValueCollection col) {
            // The passed name is ignored; the base is always initialized with the fixed
            // ApplicationName.
            base.Initialize(this.ApplicationName, col);
        }


        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection) {
            var values = new SettingsPropertyValueCollection();
            SettingsPropertyValue value;

            foreach (SettingsProperty setting in collection) {
                // Forces binary serialization so the framework treats the cached SerializedValue
                // as binary data.
                setting.SerializeAs = SettingsSerializeAs.Binary;
                value = new SettingsPropertyValue(setting);
                value.IsDirty = false;
                value.SerializedValue = GetSettingValue(setting);
                values.Add(value);
            }

            return values;
        }


        object GetSettingValue(SettingsProperty setting) {
            Dictionary<string, object> cache = GetCache();

            object value;
            // A setting with no cached entry yields null.
            cache.TryGetValue(setting.Name, out value);

            return value;
        }


        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection propvals) {
            foreach(SettingsPropertyValue value in propvals) {
                SetSettingValue(value.Name, value.SerializedValue);
            }

            // Every call rewrites the full dictionary, not only the changed entries.
            PersistCache();
        }


        void SetSettingValue(string name, object value) {
            Dictionary<string, object> cache = GetCache();
            cache[name] = value;
        }


        void PersistCache() {
            Dictionary<string, object> cache = GetCache();
            var gnbf = new GenericNormalisingBinaryFormatter();

            lock (m_lockObj) {
                // FileMode.Create truncates any existing file, so the new serialization replaces
                // it entirely.
                using (IsolatedStorageFile store = GetStore())
                using (IsolatedStorageFileStream ifs = store.OpenFile(s_fileName, FileMode.Create, FileAccess.Write)) {
                    gnbf.Serialize(ifs, cache);
                }
            }
        }


        Dictionary<string, object> GetCache() {
            Dictionary<string, object> cache;

            if (m_cache == null) {
                lock (m_lockObj) {
                    // The second check inside the lock stops two threads that both saw null from
                    // loading the file twice.
                    if (m_cache == null) {
                        m_cache = CreateCache();
                    }
                }
            }

            cache = m_cache;
            return cache;
        }


        Dictionary<string, object> CreateCache() {
            Dictionary<string, object> cache = null;

            // Monitor locks are reentrant, so taking m_lockObj again when called from GetCache
            // does not deadlock.
            lock (m_lockObj) {
                using (IsolatedStorageFile store = GetStore())
                using (IsolatedStorageFileStream ifs = store.OpenFile(s_fileName, FileMode.OpenOrCreate, FileAccess.Read)) {
                    if (ifs.Length > 0) {
                        var gnbf = new GenericNormalisingBinaryFormatter();

                        // If deserialization throws, cache stays null and an empty dictionary is
                        // returned instead.
                        try {
                            cache = gnbf.Deserialize<Dictionary<string, object>>(ifs);
                        } catch {
                        }
                    }
                }
            }

            return cache ?? new Dictionary<string, object>();
        }


        IsolatedStorageFile GetStore() {
            return IsolatedStorageFile.GetUserStoreForAssembly();
        }
    }
}
