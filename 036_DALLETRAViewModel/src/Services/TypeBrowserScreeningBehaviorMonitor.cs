/*
 * Screening-behaviour monitor for the type browser, created as a single shared runtime service. It
 * passes the mediator to its base and supplies only the message key TypeBrowserScreeningRequired.
 */
using System;
using System.ComponentModel.Composition;
using DALLETRA.MvvmCore.Contracts;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.Services
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Runtime, "TypeBrowserScreeningBehaviorMonitor", typeof(IScreeningBehaviorMonitor))]
    internal sealed class TypeBrowserScreeningBehaviorMonitor : MediatorScreeningBehaviorMonitor
    {
        [ImportingConstructor]
        public TypeBrowserScreeningBehaviorMonitor(IMediator mediator)
            : base(mediator)
        {
        }

        protected override String MediatorMessageKey
        {
            get { return "TypeBrowserScreeningRequired"; }
        }
    }
}
