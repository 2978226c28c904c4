namespace DALLETRA.Extensions
{
    using System;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Provides Assembly extension methods.
    /// </summary>
    public static class AssemblyExtensions
    {
        static readonly string s_mi2AssemblyPrefix = "DALLETRA";
        /// <summary>
        /// Public key tokens Microsoft signs its framework assemblies with.
        /// </summary>
        static readonly string[] s_microsoftPublicKeyTokens = { "b77a5c561934e089", "b03f5f7f11d50a3a", "31bf3856ad364e35", "cc7b13ffcd2ddd51", "adb9793829ddae60" };

        /// <summary>
        /// Determines if the assembly is one of the DALLETRA-Framework libraries.
        /// </summary>
        public static bool IsMI2Assembly(this Assembly assembly)
        {
            var name = assembly.GetName().Name;
            return name.StartsWith(s_mi2AssemblyPrefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// Determines if the assembly was published by Microsoft, by its company attribute or its public key token.
        /// </summary>
        public static bool IsMicrosoftAssembly(this Assembly assembly)
        {
            var company = GetAttribute<AssemblyCompanyAttribute>(assembly);
            if (company != null && company.Company != null && company.Company.IndexOf("Microsoft", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }
            var token = assembly.GetName().GetPublicKeyToken();
            if (token == null || token.Length == 0)
            {
                return false;
            }
            var tokenText = string.Concat(token.Select(b => b.ToString("x2")));
            return s_microsoftPublicKeyTokens.Contains(tokenText);
        }

        /// <summary>
        /// Gets the file version of the assembly, or its assembly version if no file version is set.
        /// </summary>
        public static string GetFileVersion(this Assembly assembly)
        {
            var attribute = GetAttribute<AssemblyFileVersionAttribute>(assembly);
            return attribute != null ? attribute.Version : assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// Gets the product name of the assembly, or an empty string if none is set.
        /// </summary>
        public static string GetProductName(this Assembly assembly)
        {
            var attribute = GetAttribute<AssemblyProductAttribute>(assembly);
            return attribute != null ? attribute.Product : string.Empty;
        }

        static T GetAttribute<T>(Assembly assembly)
            where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(assembly, typeof(T), false);
        }
    }
}
