/*
 * Creates an instance of a class whose type name is read from the application's appSettings under
 * a given key, using its parameterless constructor.
 */
using System;
using System.Configuration;

namespace DALLETRA.Common
{
    public static class ObjectFactory
    {
        public static T Create<T>(string settingName) where T : class
        {
            return Create<T>(settingName, true);
        }

        /// <summary>
        /// A missing setting throws only when throwOnError is set. A type name that cannot be
        /// resolved always gives null. A failing constructor is rethrown or gives null. An instance
        /// not assignable to T gives null through the "as" cast.
        /// </summary>
        public static T Create<T>(string settingName, bool throwOnError) where T : class
        {
            T obj = null;
            var typeName = ConfigurationManager.AppSettings[settingName];
            if (typeName == null)
            {
                if (throwOnError)
                {
                    throw new ArgumentException("A configuration setting was not found", settingName);
                }
            }
            else
            {
                var type = Type.GetType(typeName, false, false);
                if (type != null)
                {
                    try
                    {
                        obj = Activator.CreateInstance(type) as T;
                    }
                    catch
                    {
                        if (throwOnError)
                        {
                            throw;
                        }
                    }
                }
            }
            return obj;
        }
    }
}
