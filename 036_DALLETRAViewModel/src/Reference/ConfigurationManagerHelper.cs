/*
 * Reads typed values from the application's appSettings section. A missing key yields the caller's
 * default. If the converter reports an error, the result is default(T) instead, so
 * GetAppSetting<int>(key, 5) gives 0, not 5.
 */
namespace DALLETRA.ViewModel.Reference
{
    using System.Configuration;
    using DALLETRA.TypeConversion;

    internal static class ConfigurationManagerHelper
    {
        public static T GetAppSetting<T>(string key)
        {
            return GetAppSetting(key, default(T));
        }

        public static T GetAppSetting<T>(string key, T defaultValue)
        {
            string settingValue = ConfigurationManager.AppSettings[key];
            if (settingValue == null)
                return defaultValue;

            bool isError;
            T result = (T)ConverterFactory.Convert(settingValue, typeof(T), out isError);
            if (!isError)
                return result;

            return default(T);
        }
    }
}
