/*
 * Builds WCF Binding objects, either from a built-in default or by looking up a named binding in
 * the executable's configuration file. CreateBinding is the entry point. The DefaultBinding name
 * yields a named-pipe binding with an unlimited receive timeout, the largest message size and
 * reader quotas, and transport security with encryption and signing. Any other name is searched
 * for across the configured bindings of every registered binding extension; the first match is
 * instantiated by reflection and has its configuration applied. A name with no match yields null,
 * which GetBindingType passes on as a null type. Nothing is cached, so every call rereads the
 * configuration.
 */
namespace DALLETRA.FrameworkAdapter
{
    using System;
    using System.Net.Security;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Configuration;
    using System.Xml;

    public static class BindingHelper
    {
        /// <summary>
        /// Sentinel name checked by CreateBinding before any configuration lookup, so a configured
        /// binding that happens to use this exact name is never reached.
        /// </summary>
        public static readonly string DefaultBinding = "DefaultBinding";

        public static Binding CreateDefaultBinding()
        {
            // Only the named-pipe variant is returned here, so the default binding is limited to
            // endpoints on the same machine.
            return CreateDefaultNetNamedPipeBinding();
        }

        private static Binding CreateDefaultNetTcpBinding()
        {
            var binding = new NetTcpBinding
                              {
                                  ReceiveTimeout = TimeSpan.MaxValue, //connection will not timeout - min is 00:01:00, max is TimeSpan.MaxValue
                                  MaxReceivedMessageSize = int.MaxValue //allow arbitrarily sized messages (in theory)
                              };
            // A new quotas object replaces the binding's own, so quota values not set here take
            // the defaults of a freshly constructed XmlDictionaryReaderQuotas.
            var quotas = new XmlDictionaryReaderQuotas
                             {
                                 MaxStringContentLength = int.MaxValue,
                                 MaxArrayLength = int.MaxValue
                             };
            binding.ReaderQuotas = quotas;
            binding.Security.Mode = SecurityMode.Transport;
            binding.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
            return binding;
        }

        private static Binding CreateDefaultNetNamedPipeBinding()
        {
            var binding = new NetNamedPipeBinding
                              {
                                  ReceiveTimeout = TimeSpan.MaxValue, //connection will not timeout - min is 00:01:00, max is TimeSpan.MaxValue
                                  MaxReceivedMessageSize = int.MaxValue //allow arbitrarily sized messages (in theory)
                              };
            // Here the binding's existing quotas object is changed in place, so its other quota
            // values stay as the binding created them.
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.Security.Mode = NetNamedPipeSecurityMode.Transport;
            binding.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
            return binding;
        }

        public static Binding CreateBinding(string bindingConfigName)
        {
            Binding binding;
            // Ordinal, case-sensitive comparison: "defaultbinding" is not the default and goes to
            // the configuration lookup instead.
            if (bindingConfigName == DefaultBinding)
            {
                binding = CreateDefaultBinding();
            }
            else
            {
                binding = CreateBindingFromConfigName(bindingConfigName);
            }
            return binding;
        }

        public static Type GetBindingType(string bindingConfigName)
        {
            // A complete binding is built only to read its type, so a configured name costs a
            // configuration read and a reflective instantiation each time.
            var binding = CreateBinding(bindingConfigName);
            if (binding != null)
            {
                return binding.GetType();
            }
            return null;
        }

        private static Binding CreateBindingFromConfigName(string bindingConfigName)
        {
            Binding binding;
            var bindingCollection = FindConfiguredBinding(bindingConfigName);
            if (bindingCollection != null)
            {
                var bindingType = bindingCollection.Item1;
                var configuration = bindingCollection.Item2;

                // BindingType is the section's binding class, for example NetTcpBinding for the
                // netTcpBinding section, and it needs a public parameterless constructor;
                // ApplyConfiguration then copies the element's settings onto the fresh instance.
                binding = (Binding) Activator.CreateInstance(bindingType);
                configuration.ApplyConfiguration(binding);
            }
            else
            {
                binding = null;
            }
            return binding;
        }

        private static Tuple<Type, IBindingConfigurationElement> FindConfiguredBinding(string bindingConfigName)
        {
            // ConfigurationUserLevel.None opens the application's own .exe configuration, not a
            // per-user file.
            var cfg = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            var group = ServiceModelSectionGroup.GetSectionGroup(cfg);
            var bindingSection = group.Bindings;
            // Sections are visited in binding-extension order and the first name match is
            // returned, so an identically named binding in a later section is ignored.
            foreach (ExtensionElement extension in group.Extensions.BindingExtensions)
            {
                var bindingCollection = bindingSection[extension.Name];
                foreach (var config in bindingCollection.ConfiguredBindings)
                {
                    if (config.Name == bindingConfigName)
                    {
                        return new Tuple<Type, IBindingConfigurationElement>(bindingCollection.BindingType, config);
                    }
                }
            }
            return null;
        }
    }
}
