/*
 * Keeps at most one tool per concrete runtime type and returns it when asked for that exact type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DALLETRA.Common;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.Services
{
    [ExportService(ServiceType.MefSingleton, typeof(IToolRegister))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ToolRegister : IToolRegister
    {
        #region Construction

        public ToolRegister()
        {
        }

        #endregion

        #region Implementation Of IToolRegister

        public void Register(ITool tool)
        {
            ArgumentValidator.CheckForNullReference(tool, "tool");

            // Keyed on the runtime type, so registering another tool of the same type replaces the
            // first. Looking a tool up by a base or interface type does not find it, because
            // GetTool compares typeof(T) exactly.
            m_tools[tool.GetType()] = tool;
        }

        public T GetTool<T>() where T : ITool
        {
            ITool tool;

            if (!m_tools.TryGetValue(typeof(T), out tool))
            {
                // An unregistered type gives default(T), which is null when T is a reference type.
                return default(T);
            }

            return (T)tool;
        }

        #endregion

        #region Fields

        private Dictionary<Type, ITool> m_tools = new Dictionary<Type, ITool>();

        #endregion
    }
}
