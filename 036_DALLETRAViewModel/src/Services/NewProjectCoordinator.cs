/*
 * Coordinates creating a new project. SelectAndCreate asks the project selector for details and,
 * when they come back as a ProjectTypeWindowViewModel, instantiates the selected template's type.
 * A generic type definition is first closed by asking the type selector; a null answer means no
 * project is made. Instantiation failures are reported through the mediator as a warning message
 * box, so callers receive either a project named with the default name or null.
 */
namespace DALLETRA.ViewModel.Services
{
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.MvvmCore.Contracts;
    using System;
    using System.IO;
    using System.ComponentModel.Composition;
    using DALLETRA.Resources;
    using DALLETRA.Extensions;

    /// <summary>
    /// Cunducts the INewProjectCoordinator activity.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Global, typeof(INewProjectCoordinator))]
    internal sealed class NewProjectCoordinator : INewProjectCoordinator
    {
        private INewProjectSelector m_newProjectSelector;
        private ITypeSelector m_typeSelector;
        private IMediator m_mediator;

        [ImportingConstructor]
        public NewProjectCoordinator(INewProjectSelector newProjectSelector, ITypeSelector typeSelector, IMediator mediator)
        {
            ArgumentValidator.CheckForNullReference(newProjectSelector, "newProjectSelector");
            ArgumentValidator.CheckForNullReference(typeSelector, "typeSelector");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");

            m_newProjectSelector = newProjectSelector;
            m_typeSelector = typeSelector;
            m_mediator = mediator;
        }

        public IProject SelectAndCreate()
        {
            // Any result that isn't a ProjectTypeWindowViewModel, null included, fails the as-cast
            // and leads to a null return.
            var arg = m_newProjectSelector.SelectNewProjectDetails() as ProjectTypeWindowViewModel;

            IProject project = null;

            if (arg != null)
            {
                // SelectedTemplate is dereferenced without a check, so the returned view model
                // must have a template selected.
                project = CreateProject(arg.SelectedTemplate.Type);
            }

            return project;
        }

        private IProject CreateProject(Type type)
        {
            IProject project = null;

            if (type.IsGenericTypeDefinition)
            {
                // An open generic type can't be instantiated, so the type selector supplies a
                // closed one; if it returns null, project stays null.
                type = m_typeSelector.SelectType(type);
            }

            if (type != null)
            {
                try
                {
                    // If the new object isn't an IProject, the as-cast gives null and setting Name
                    // throws NullReferenceException. The catch then reports it like any other
                    // creation failure.
                    project = Activator.CreateInstance(type) as IProject;
                    project.Name = GetDefaultProjectName();
                }
                catch
                {
                    var arg = new MessageBoxMediatorMessage(
                        TextResources.MessageBox_Caption_CreateProject,
                        string.Format(TextResources.MessageBox_Text_FailedToCreateInstanceFromType, type.GetUserFriendlyName(true)));

                    // After this notification the method still returns normally, with project
                    // null.
                    m_mediator.NotifyColleagues<IMessageBoxMediatorMessage>("MessageBox_Warning_Ok", arg);
                }
            }

            return project;
        }

        /// <summary>
        /// Gets the new project name found in the localised resources.
        /// </summary>
        /// <returns>Project name in the localised resources or 'MyProject' if resources are empty.</returns>
        private string GetDefaultProjectName()
        {
            // Because of Trim, a resource holding only whitespace also falls back to MyProject.
            string defaultName = TextResources.DefaultNewProjectName.Trim();

            if (string.IsNullOrEmpty(defaultName))
            {
                defaultName = "MyProject";
            }

            return defaultName;
        }

        private void UpdateCurrentDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                try
                {
                    Directory.SetCurrentDirectory(path);
                }
                catch
                {
                    // We could not set the path, continue.
                }
            }
        }
    }
}
