/*
 * Runs a caller's delegate while a PasswordPromptNegater built over the password provider exists,
 * and disposes that negater as soon as the delegate returns or throws. Shared creation gives one
 * manager per container, and every call uses the same provider.
 */
using System;
using System.ComponentModel.Composition;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;
using System.Diagnostics.CodeAnalysis;

namespace DALLETRA.ViewModel.Services
{
    [ExportService(ServiceType.MefSingleton, typeof(IPasswordPromptNegationManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class PasswordPromptNegationManager : IPasswordPromptNegationManager
    {
        [ImportingConstructor, SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors",
        Justification = "The only calls to virtual methods occur on objects supplied as argurments to this constructor.")]
        public PasswordPromptNegationManager(IPasswordProvider provider) 
        {
            ArgumentValidator.CheckForNullReference(provider, "provider");

            m_provider = provider;
        }

        #region Implementation of IPasswordPromptNegationManager

        public void PerformPromptFreeOperation(Action action)
        {
            // The using block disposes the negater even when the action throws; the exception
            // still reaches the caller.
            using (new PasswordPromptNegater(m_provider))
            {
                action.Invoke();
            }
        }

        #endregion

        #region Fields

        private IPasswordProvider m_provider;

        #endregion
    }
}
