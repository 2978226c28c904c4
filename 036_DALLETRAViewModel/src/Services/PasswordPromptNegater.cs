using System;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Makes a password provider decline every request, without prompting, until disposed; the
    /// provider's previous setting is then restored, so negaters nest. A null provider is left
    /// alone.
    /// </summary>
    internal sealed class PasswordPromptNegater : IDisposable
    {
        private IPasswordProvider m_provider;
        private bool m_previousAutoDecline;

        public PasswordPromptNegater(IPasswordProvider provider)
        {
            m_provider = provider;
            if (provider != null)
            {
                m_previousAutoDecline = provider.AutoDecline;
                provider.AutoDecline = true;
            }
        }

        public void Dispose()
        {
            IPasswordProvider provider = m_provider;
            if (provider != null)
            {
                m_provider = null;
                provider.AutoDecline = m_previousAutoDecline;
            }
        }
    }
}
