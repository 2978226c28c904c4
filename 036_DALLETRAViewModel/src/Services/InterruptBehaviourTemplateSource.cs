/*
 * Builds the interrupt behaviour templates offered to the user, one shared instance for the
 * application. A type given to AddItems becomes an InterruptBehaviourTemplateViewModel only if it
 * is a public, non-abstract IInterruptBehaviour with a default constructor. It must also carry an
 * InterruptBehaviourAttribute marked UserFacing. Each view model records the type and that
 * attribute.
 */
namespace DALLETRA.ViewModel.Services
{
    using System;
    using DALLETRA.Common;
    using DALLETRA.Extensions;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.Contracts;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.MvvmCore.Contracts;
    using System.Linq;
    using System.ComponentModel.Composition;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [MEFedMVVM.ViewModelLocator.ExportService(MEFedMVVM.ViewModelLocator.ServiceType.Global, typeof(ITypeSource<InterruptBehaviourTemplateViewModel>))]
    internal sealed class InterruptBehaviourTemplateSource : TypeSource<InterruptBehaviourTemplateViewModel>
    {
        private IMediator m_mediator;

        [ImportingConstructor]
        public InterruptBehaviourTemplateSource(IAssemblySource assemblySource, IMediator mediator) : base(assemblySource)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            m_mediator = mediator;
        }

        protected override void AddItems(Type type)
        {
            if (typeof(IInterruptBehaviour).IsAssignableFrom(type) && type.IsPublic && type.HasDefaultConstructor() && !type.IsAbstract)
            {
                // With inherit set to false, an attribute declared only on a base class doesn't
                // count. If more than one is returned, only the first is used.
                var attribute = type.GetCustomAttributes<DALLETRA.TransformFramework.InterruptBehaviours.InterruptBehaviourAttribute>(false).FirstOrDefault();

                // Types without the attribute, or with UserFacing false, are skipped without any
                // message.
                if (attribute != null && attribute.UserFacing)
                {
                    var vm = new InterruptBehaviourTemplateViewModel(m_mediator)
                    {
                        Type = type,
                        Attribute = attribute,
                    };

                    Add(vm);
                }
            }        
        }
    }
}
