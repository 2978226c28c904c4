// Stand-in for MEFedMVVM, written from DALLETRA's callers: the MEF exports of view models (found by
// name through the ViewModelLocator) and of services (found by contract through ordinary imports).
using System;
using System.ComponentModel.Composition;

namespace MEFedMVVM.ViewModelLocator
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ExportViewModelAttribute : ExportAttribute
    {
        public const string ViewModelContractName = "MEFedMVVM.ExportViewModel";

        public ExportViewModelAttribute(string name)
            : base(ViewModelContractName, typeof(object))
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class ExportServiceAttribute : ExportAttribute
    {
        public ExportServiceAttribute(ServiceType serviceType, Type contractType)
            : base(contractType)
        {
            ServiceType = serviceType;
        }

        public ExportServiceAttribute(ServiceType serviceType, string contractName, Type contractType)
            : base(contractName, contractType)
        {
            ServiceType = serviceType;
        }

        public ServiceType ServiceType { get; private set; }
    }

    /// <summary>
    /// A service whose instance belongs to one view: the locator creates a fresh one for each view
    /// model it composes and hands it that view.
    /// </summary>
    public interface IContextAware
    {
        void InjectContext(object context);
    }
}
