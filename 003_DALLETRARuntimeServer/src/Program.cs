/*
 * Hosts the ControllerFacade WCF service as a console program. Main first takes any /clid=
 * argument out of the command line. It then builds the host from the application config when no
 * arguments remain, or from address, binding and contract triples when the count is a multiple of
 * three, and otherwise prints usage. The host opens only after CheckLicence passes, and its
 * endpoints are then listed. The program stays open until ENTER is pressed, and a licence that
 * later raises Invalidated closes the host from its event handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using DALLETRA.Extensions;
using DALLETRA.FrameworkAdapter;
using DALLETRA.Common.Wcf;
using DALLETRA.LicenceFacilitator;
using DALLETRA.LoggingApplicationBlockHelper;
using DALLETRA.TransformFramework.ServiceTypes;
using TextResources = DALLETRA.Resources.TextResources;


namespace DALLETRA.RuntimeServer
{
    // =================================================================================================================
    //
    // Program
    //
    internal class Program
    {
        private static readonly string s_labCategory = "Host";

        private static void Main(string[] args)
        {
            // Subscribed before anything else so that failures outside the try block still reach
            // the log.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            try
            {
                LabHelper.Write("Starting Host", s_labCategory, priority: 5, eventType: TraceEventType.Information);

                EndpointInfo[] endpointInfos;
                // Passed by ref because the client id argument is removed from args, so the count
                // checks below see only endpoint arguments.
                var clientId = ExtractClientId(ref args);
                ServiceHost host = null;

                // With no arguments, WCF reads the service and endpoint definitions from the
                // application config.
                if (args.Length == 0)
                {
                    #region Case 0 - Use host specified in config

                    host = GetConfiguredServiceHost();
                    #endregion
                }
                else if (ExtractArguments(args, out endpointInfos))
                {
                    #region Case 1 - Construct host using overrides in args

                    host = GetSelfDescribingServiceHost(endpointInfos);
                    #endregion
                }
                else
                {
                    #region Case 2 - Invalid args
                    LabHelper.Write("Invalid arguments supplied - closing", s_labCategory, priority: 2, eventType: TraceEventType.Error);

                    // display commandline arguments and how to call the program
                    Console.WriteLine("Expected either no arguments or a multiple of three arguments, the first of which represents an address, the second of which represents a binding configuration name and the third of which represents a contract name");
                    IssuePromptAndWait();
                    #endregion
                }

                // host stays null in the invalid-arguments case, so nothing is opened or disposed
                // there.
                if (host != null)
                {
                    // Disposing the host closes it, but only after IssuePromptAndWait returns, so
                    // the services keep running until ENTER is pressed.
                    using (host)
                    {
                        if (CheckLicence(clientId, host))
                        {
                            host.Open();                                                // open the hosted services

                            LabHelper.Write("Host opened", s_labCategory, 5, eventType: TraceEventType.Verbose);

                            AnnounceEndpointDetails(host);
                        }
                        else
                        {
                            AdviseOfLicenceProblem(TextResources.Message_NoServerLicenceFound);
                        }
                        // Reached whether or not the licence check passed, so a licence message
                        // stays visible until the user responds.
                        IssuePromptAndWait();
                    }
                }
            }
            catch (Exception e)
            {
                // The composite message is logged at the highest priority, and the prompt keeps
                // the console open so the failure can be read.
                var msg = e.GetCompositeExceptionMessage();

                LabHelper.Write(msg, s_labCategory, priority: 1, eventType: TraceEventType.Critical);

                IssuePromptAndWait();
            }
        }

        private static void AdviseOfLicenceProblem(string msg)
        {
            LabHelper.Write(msg, s_labCategory, priority: 1, eventType: TraceEventType.Error);

            Console.WriteLine(msg);
        }

        // =================================================================================================================
        // methods which deal with licence compliance
        // =================================================================================================================
        private static bool CheckLicence(Guid clientId, ServiceHost host)
        {
            // The Invalidated handler is attached before the validity check, so a licence that
            // becomes invalid after the host opens still shuts it down.
            var licenceDataCache = new LicenceDataCache();

            var licence = licenceDataCache.CreateLicence();

            if (licence != null)
                licence.Invalidated += (s, e) =>
                {
                    Close(host);

                    AdviseOfLicenceProblem(TextResources.Message_InvalidLicenceTerminate);
                };

            // A null licence returns here, which keeps the final expression from dereferencing
            // null.
            if (licence == null || licence.IsInvalid)
                return false;

            // Whilst a licence may be found it may not contain the current client in the authorised list of client ids

            return licence.Supports(LicenceOption.ServerUsage) && clientId != Guid.Empty && licence.ClientIds.Contains(clientId) || licence.Supports(LicenceOption.ServerSideException);
        }

        private static void Close(ServiceHost host)
        {
            try
            {
                // Close can throw when the host is faulted or in a state that cannot close. Abort
                // then tears it down without waiting.
                host.Close();
            }
            catch
            {
                host.Abort();
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // sender is cast with as, so a sender that is not an AppDomain would make the next
            // line throw inside the handler.
            var appDomain = sender as AppDomain;
            var msg = $"Unhandled exception in AppDomain '{appDomain.FriendlyName}', exception is: '{e.ExceptionObject}'";

            LabHelper.Write(msg, s_labCategory, priority: 1, eventType: TraceEventType.Critical, eventId: 2);
        }

        // Simply displays the addresses of the endpoints on the console to help with user validation
        private static void AnnounceEndpointDetails(ServiceHost host)
        {
            Console.WriteLine("The following endpoints have been configured:");
            Console.WriteLine();

            var serviceEndpoints = host.Description.Endpoints.ToArray();
            var serviceEndpointCount = serviceEndpoints.Count();

            // Endpoints are numbered from 1 with two digits, so the first prints as "01)".
            for (var i = 0; i < serviceEndpointCount; i++)
            {
                var serviceEndpoint = serviceEndpoints[i];

                Console.WriteLine($"  {i + 1:00}) Address:  {serviceEndpoint.Address}", serviceEndpoint.Binding.Name, serviceEndpoint.Contract.ContractType.Name);
                Console.WriteLine($"      Binding:  {serviceEndpoint.Binding.Name}");
                Console.WriteLine($"      Contract: {serviceEndpoint.Contract.ContractType.Name}");
                Console.WriteLine();
            }
            Console.WriteLine();
        }

        private static void IssuePromptAndWait()
        {
            Console.WriteLine("Press ENTER to quit");
            Console.ReadLine();
        }

        private struct EndpointInfo
        {
            public string Address { get; set; }
            public string BindingConfigName { get; set; }
            public string ContractName { get; set; }
        }

        /// <summary>
        /// Looks for a argument of the form /clid={guid}, removes the argument strings from the argument array
        /// and returns the parsed guid.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private static Guid ExtractClientId(ref string[] args)
        {
            // Stays Guid.Empty when no /clid= argument exists or its text does not parse, because
            // TryParse writes Guid.Empty on failure.
            var clientId = Guid.Empty;
            var clientIdArg = "/clid=";
            var clientIdArgument = args.FirstOrDefault(a => a.StartsWith(clientIdArg));

            if (clientIdArgument != null)
            {
                var value = clientIdArgument.Remove(clientIdArg);

                Guid.TryParse(value, out clientId);

                var list = args.ToList();

                // Removes only the first matching argument. For {"/clid=…", addr, cfg, contract},
                // three arguments remain for ExtractArguments.
                list.Remove(clientIdArgument);

                args = list.ToArray();
            }

            return clientId;
        }

        private static bool ExtractArguments(string[] args, out EndpointInfo[] endpointInfos)
        {
            // Main only calls this with at least one argument, so the accepted counts are 3, 6, 9
            // and so on. Four arguments, for example, return false.
            if (args.Length % 3 != 0)
            {
                endpointInfos = null;
                return false;
            }

            // Each triple becomes one endpoint: six arguments yield two EndpointInfo entries, with
            // j stepping through args in order address, binding config name, contract name.
            var count = args.Length / 3;
            endpointInfos = new EndpointInfo[count];
            var j = 0;

            for (int i = 0; i < count; i++)
            {
                var endpointInfo = new EndpointInfo
                {
                    Address = args[j++],
                    BindingConfigName = args[j++],
                    ContractName = args[j++]
                };

                endpointInfos[i] = endpointInfo;
            }

            return true;
        }

        private static ServiceHost GetConfiguredServiceHost()
        {
            // Endpoints, bindings and behaviours for ControllerFacade come from the service's
            // entry in the application config.
            var serviceHost = new ServiceHost(typeof(ControllerFacade));

            return serviceHost;            // without the ability to check behaviours, we must now trust in code to have been built with the proper configuration settings
        }

        private static ServiceHost GetSelfDescribingServiceHost(EndpointInfo[] endpointInfos)
        {
            var serviceHost = new SelfDescribingServiceHost(typeof(ControllerFacade));

            foreach (var endpointInfo in endpointInfos)
            {
                // The binding is built from a named binding configuration, and the endpoint is
                // added by contract name rather than type. Both must be in place before Main calls
                // Open.
                var binding = BindingHelper.CreateBinding(endpointInfo.BindingConfigName);

                serviceHost.AddServiceEndpoint(endpointInfo.ContractName, binding, endpointInfo.Address);
            }

            return serviceHost;
        }
    }
}
