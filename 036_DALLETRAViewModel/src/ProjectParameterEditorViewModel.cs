using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Data;
using System.Windows.Input;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ResourceProvision;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeEditor.Wpf;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using Cinch;
using MEFedMVVM.ViewModelLocator;


namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Defines the View Model for the Project Parameter Editor.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.ProjectParameterEditorViewModel")]
    internal sealed class ProjectParameterEditorViewModel : ActionableItemsViewModel
    {
        #region Constructors and Finalizer

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectParameterEditorViewModel" /> class.
        /// </summary>
        /// <param name="mediator">The mediator.</param>
        /// <param name="typeEditorSource">The TypeEditor source.</param>
        /// <param name="projectAdder">The project undoable action adder.</param>
        /// <param name="helper">The message helper.</param>
        /// <param name="promptNegationManager">Manager handling prompts for passwords.</param>
        /// <exception cref="ArgumentNullException"><paramref name="mediator" /> <paramref name="typeEditorSource" />
        /// <paramref name="projectAdder" /> <paramref name="helper" /> or <paramref name="promptNegationManager" />
        /// is <see langword="null" />.</exception>
        [ImportingConstructor]
        public ProjectParameterEditorViewModel(
            IMediator mediator,
            ITypeEditorSource typeEditorSource,
            [Import("ProjectUndoableActionAdder", typeof(IUndoableActionAdder))] IUndoableActionAdder projectAdder,
            IMessageBoxHelper helper,
            IPasswordPromptNegationManager promptNegationManager)
            : base(mediator)
        {
            // The mediator goes to the base constructor; the other four dependencies are checked
            // here.
            ArgumentValidator.CheckForNullReference(typeEditorSource, "typeEditorSource");
            ArgumentValidator.CheckForNullReference(projectAdder, "projectAdder");
            ArgumentValidator.CheckForNullReference(helper, "helper");
            ArgumentValidator.CheckForNullReference(promptNegationManager, "promptNegationManager");

            Title = TextResources.Title_ProjectParameterEditor;
            TypeEditorSource = typeEditorSource;
            this.m_projectAdder = projectAdder;
            this.m_helper = helper;
            this.m_promptNegationManager = promptNegationManager;

            this.PerformItemActionOnDoubleClickCommand =
                new SimpleCommand<object, EventToCommandArgs>(this.PerformItemActionOnDoubleClickCommandExecuted);

            // Both views must exist before any identification runs, because
            // IdentifyProjectParameters reads Sources to pick the default project.
            this.CreateSourcesView();
            this.CreateSourceParametersView();
        }

        #endregion


        #region Registration

        /// <summary>
        /// Acquires the mediator message handler information.
        /// </summary>
        /// <param name="registrar">The registrar.</param>
        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            // Handlers are keyed by plain strings, so a key must match the sender's text exactly.
            // A mismatch is not a compile error; the handler simply never runs.
            registrar.Add<object>("ShowProjectParameters", this.Show);
            registrar.Add<SetCurrentProjectInfo>("SetCurrentProject", this.SetProject);
            registrar.Add<bool>("ProjectRunning", this.SetProjectIsRunning);
            registrar.Add<object>("IdentifyProjectParameters", this.IdentifyProjectParameters);
            // A value change only refreshes the existing rows. Projects and parameters are not
            // added or removed here.
            registrar.Add<object>("PropertyValueChanged", this.RefreshProjectParameters);
            // Started and Ended bracket an undo or redo. While inside, both
            // IdentifyProjectParameters and RefreshProjectParameters do nothing.
            registrar.Add<object>("UndoRedoStarted", this.UndoRedoStarted);
            registrar.Add<object>("UndoRedoEnded", this.UndoRedoEnded);
        }

        /// <summary>
        /// Sets the project for the parameter editor.
        /// </summary>
        /// <param name="info">Info about the project.</param>
        private void SetProject(SetCurrentProjectInfo info)
        {
            // The project may be null. The identification below then empties the project list.
            this.m_rootProject = SetCurrentProjectInfo.GetProject(info);
            // Projects are enumerated inside the manager's prompt-free operation rather than being
            // called directly.
            this.m_promptNegationManager.PerformPromptFreeOperation(() => this.IdentifyProjectParameters());
        }

        /// <summary>
        /// Identifies the open projects and parameters.
        /// </summary>
        /// <param name="param">Not used.</param>
        private void IdentifyProjectParameters(object param = null)
        {
            // Do not update while undoing or redoing.
            // The parameters will be refreshed as soon as undo or redo is finished.
            if (this.m_undoRedoInProgress)
            {
                return;
            }

            if (this.m_rootProject == null)
            {
                // The project list is emptied and the selection cleared, which also empties the
                // parameter list.
                this.m_projects.Clear();
                this.SelectedSource = null;
                return;
            }

            // The list is brought in line with the projects by difference, so view models for
            // projects that stay are kept. For example, shown {A, B} and found {B, C} removes A,
            // adds C and keeps B.
            IProject[] entities = this.m_rootProject.IdentifyProjects();
            // ToArray takes a snapshot. Except is lazy, and without the snapshot it would
            // enumerate m_projects while the loops below change it.
            IProject[] itemProjects = this.m_projects.Select(vm => vm.Project).ToArray();

            // Except compares with the projects' own equality and yields each project once.
            IEnumerable<IProject> projectsToRemove = itemProjects.Except(entities);
            IEnumerable<IProject> projectsToAdd = entities.Except(itemProjects);

            foreach (var project in projectsToRemove)
            {
                // First cannot fail, because the project was taken from m_projects itself.
                this.m_projects.Remove(this.m_projects.First(vm => vm.Project == project));
            }

            foreach (var project in projectsToAdd)
            {
                var viewModel = new ParameterSourceViewModel(project, Mediator);
                this.m_projects.Add(viewModel);
            }

            ParameterSourceViewModel source = this.SelectedSource;
            if (source == null || !this.m_projects.Contains(source))
            {
                // A default is picked in the view's order, which is by Name rather than by
                // insertion order.
                this.SelectedSource = this.Sources.OfType<ParameterSourceViewModel>().FirstOrDefault();
            }
            else
            {
                // Update parameters of the selected project. This way they will be immediately refreshed if the selection
                // was not changed.
                // However, if the selection was changed then UpdateSourceParmeters will be called again when the selected project
                // changes.
                this.UpdateSourceParmeters(source);
            }
        }

        /// <summary>
        /// Sets if project is running.
        /// </summary>
        /// <param name="isRunning"><see langword="true" /> if project is running; <see langword="false" /> otherwise.</param>
        private void SetProjectIsRunning(bool isRunning)
        {
            // Only the flag is stored. It is checked by CheckCanUpdate at the moment each edit is
            // attempted.
            this.m_projectIsRunning = isRunning;
        }

        #endregion


        #region Selection of Sources and Related Parameters

        /// <summary>
        /// Gets or sets the selected source.
        /// </summary>
        /// <value>The selected source.</value>
        public ParameterSourceViewModel SelectedSource
        {
            get
            {
                return this.m_selectedSource;
            }

            set
            {
                // Parameters are updated only when SetProperty reports a change, so setting the
                // same source again does not update them.
                if (SetProperty(ref this.m_selectedSource, value, () => SelectedSource))
                {
                    this.UpdateSourceParmeters(value);
                }
            }
        }

        /// <summary>
        /// Updates the source parameters to match the given source.
        /// </summary>
        /// <param name="source">The source.</param>
        private void UpdateSourceParmeters(ParameterSourceViewModel source)
        {
            // A null source empties the parameter list but leaves SelectedParameter as it is.
            if (source == null)
            {
                this.m_parameters.Clear();
                return;
            }

            IProjectParameter[] sourceParameters = source.Project.GetProjectParameters();
            // This is the same snapshot-and-difference update as for projects, so parameter rows
            // that stay keep their view models.
            IProjectParameter[] itemParameters = this.m_parameters.Select(vm => vm.Parameter).ToArray();

            IEnumerable<IProjectParameter> parametersToRemove = itemParameters.Except(sourceParameters);
            IEnumerable<IProjectParameter> parametersToAdd = sourceParameters.Except(itemParameters);

            foreach (var parameter in parametersToRemove)
            {
                this.m_parameters.Remove(this.m_parameters.First(vm => vm.Parameter == parameter));
            }

            // This runs between removal and addition, so only rows kept from before are refreshed.
            this.RefreshProjectParameters();

            foreach (var parameter in parametersToAdd)
            {
                // CheckCanUpdate is handed over as a callback, so the running state is read at
                // edit time rather than when the row is created.
                var viewModel = new ProjectParameterViewModel(parameter, Mediator, this.m_projectAdder, this.CheckCanUpdate);
                this.m_parameters.Add(viewModel);
            }

            // A default is chosen only when nothing is selected; it is the first parameter by
            // Name.
            if (this.SelectedParameter == null)
            {
                this.SelectedParameter = this.SourceParameters.OfType<ProjectParameterViewModel>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Checks whether updating the project parameter is allowed.
        /// </summary>
        /// <returns>True when the project parameter may be updated; false otherwise.</returns>
        private bool CheckCanUpdate()
        {
            // Edits are refused while the project runs, and every refused attempt shows the
            // message box again.
            bool canUpdate = !this.m_projectIsRunning;
            if (!canUpdate)
            {
                this.IssueCannotEditPropertyValueMessage();
            }

            return canUpdate;
        }

        /// <summary>
        /// Displays the message "Cannot edit property values".
        /// </summary>
        private void IssueCannotEditPropertyValueMessage()
        {
            this.m_helper.Show("MessageBox_Info_Ok", TextResources.MessageBox_Caption_Properties,
                TextResources.MessageBox_Text_CannotEditPropertyValues);
        }

        #endregion


        #region Selection of Parameters and Related Editors

        /// <summary>
        /// Gets or sets the selected parameter.
        /// </summary>
        /// <value>The selected parameter.</value>
        public ProjectParameterViewModel SelectedParameter
        {
            get
            {
                return this.m_selectedParameter;
            }

            set
            {
                if (SetProperty(ref this.m_selectedParameter, value, () => SelectedParameter))
                {
                    UpdatePropertyGrid();
                }
            }
        }

        #endregion


        #region Sources

        /// <summary>
        /// Gets the projects as <see cref="ParameterSourceViewModel" /> as
        /// <see cref="ICollectionView" />.
        /// </summary>
        /// <value>The projects as <see cref="ICollectionView" />.</value>
        public ICollectionView Sources { get; private set; }

        /// <summary>
        /// Creates the projects view.
        /// </summary>
        private void CreateSourcesView()
        {
            var viewSource = new CollectionViewSource { Source = this.m_projects };
            // "Name" is resolved by reflection at run time. Renaming the property breaks the
            // sorting without a compile error.
            viewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            // The view stays bound to m_projects, so later additions appear already sorted.
            this.Sources = viewSource.View;
        }

        #endregion


        #region SourceParameters

        /// <summary>
        /// Gets the project's parameters as <see cref="ProjectParameterViewModel" /> as
        /// <see cref="ICollectionView" />.
        /// </summary>
        /// <value>The project's parameters as <see cref="ICollectionView" />.</value>
        public ICollectionView SourceParameters { get; private set; }

        /// <summary>
        /// Creates the project parameters view.
        /// </summary>
        private void CreateSourceParametersView()
        {
            var viewSource = new CollectionViewSource { Source = this.m_parameters };
            // Sorting is by the parameter view model's "Name" property, resolved at run time.
            viewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            this.SourceParameters = viewSource.View;
        }

        #endregion


        #region TypeEditorSource

        /// <summary>
        /// Gets the type editor source.
        /// </summary>
        /// <value>The type editor source.</value>
        public ITypeEditorSource TypeEditorSource { get; private set; }

        #endregion


        #region Undo

        /// <summary>
        /// Called when undo or redo was started.
        /// </summary>
        /// <param name="param">No parameter used.</param>
        private void UndoRedoStarted(object param)
        {
            this.m_undoRedoInProgress = true;
        }

        /// <summary>
        /// Called when undo or redo was completed.
        /// </summary>
        /// <param name="param">No parameter used.</param>
        private void UndoRedoEnded(object param)
        {
            // The flag must be cleared first, or IdentifyProjectParameters would return at once.
            this.m_undoRedoInProgress = false;
            // One full resynchronisation catches up on every update skipped during the undo or
            // redo.
            this.IdentifyProjectParameters();
        }

        /// <summary>
        /// Refreshes the project parameters.
        /// </summary>
        /// <param name="param">Not used.</param>
        private void RefreshProjectParameters(object param = null)
        {
            // Do not update while undoing or redoing.
            // The parameters will be refreshed as soon as undo or redo is finished.
            if (this.m_undoRedoInProgress)
            {
                return;
            }

            foreach (var parameter in this.m_parameters)
            {
                parameter.Refresh();
            }
        }

        #endregion


        #region Perform Item Action

        /// <summary>
        /// Gets a value indicating whether item action can be performed(<see langword="true" />) or not(<see langword="false" />).
        /// </summary>
        /// <value><see langword="true" /> if item action can be performed; otherwise, <see langword="false" />.</value>
        protected override bool CanActionItem
        {
            get { return this.SelectedParameter != null; }
        }

        /// <summary>
        /// Performs item action for current.
        /// </summary>
        protected override void GoToCurrent()
        {
            ProjectParameterViewModel sp = this.SelectedParameter;
            if (sp != null)
            {
                this.PerformItemAction(sp.Parameter);
            }
        }

        /// <summary>
        /// Performs item action for previous.
        /// </summary>
        protected override void GoToPrevious()
        {
            ProjectParameterViewModel sp = this.SelectedParameter;
            if (sp == null)
            {
                return;
            }

            // Order follows the sorted view, not the underlying collection.
            List<ProjectParameterViewModel> ordered = this.SourceParameters.Cast<ProjectParameterViewModel>().ToList();
            if (ordered.Count == 0)
            {
                return;
            }

            // Navigation wraps around: with a, b, c, going back from a selects c.
            int index = ordered.IndexOf(sp);
            if (index <= 0)
            {
                this.SelectedParameter = ordered.Last();
            }
            else
            {
                this.SelectedParameter = ordered[index - 1];
            }

            // The row is focused before the action, so the view follows the new selection.
            this.SelectedParameter.Focus();
            this.PerformItemAction(this.SelectedParameter.Parameter);
        }

        /// <summary>
        /// Performs item action for next.
        /// </summary>
        protected override void GoToNext()
        {
            ProjectParameterViewModel sp = this.SelectedParameter;
            if (sp == null)
            {
                return;
            }

            List<ProjectParameterViewModel> ordered = this.SourceParameters.Cast<ProjectParameterViewModel>().ToList();
            if (ordered.Count == 0)
            {
                return;
            }

            // Navigation wraps around: with a, b, c, going forward from c selects a.
            if (sp == ordered.Last())
            {
                this.SelectedParameter = ordered.First();
            }
            else
            {
                int index = ordered.IndexOf(sp);
                this.SelectedParameter = ordered[index + 1];
            }

            this.SelectedParameter.Focus();
            this.PerformItemAction(this.SelectedParameter.Parameter);
        }

        /// <summary>
        /// Gets the perform item action on double-click command.
        /// </summary>
        /// <value>The perform item action on double-click command.</value>
        public ICommand PerformItemActionOnDoubleClickCommand { get; private set; }

        /// <summary>
        /// Executes the perform item action on double-click command.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void PerformItemActionOnDoubleClickCommandExecuted(EventToCommandArgs args)
        {
            var args0 = args.EventArgs as MouseButtonEventArgs;
            // Only a click count of exactly 2 acts; single and triple clicks are ignored.
            if (args0.ClickCount == 2)
            {
                ProjectParameterViewModel sp = this.SelectedParameter;
                IProjectParameter p = sp == null ? null : sp.Parameter;

                this.PerformItemAction(p);
            }
        }

        /// <summary>
        /// Performs item action for the given parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void PerformItemAction(IProjectParameter parameter)
        {
            // AutoPanAndZoom and AutoSelect come from the base class and choose which message is
            // sent.
            PerformItemAction(parameter, Mediator, AutoPanAndZoom, AutoSelect);
        }

        /// <summary>
        /// Performs item action for the given model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="mediator">The mediator.</param>
        /// <param name="autoPanAndZoom">If set to <see langword="true" /> then perform pan and zoom,
        /// otherwise do nothing.</param>
        /// <param name="autoSelect">If set to <see langword="true" /> then perform selection,
        /// otherwise do nothing.</param>
        private static void PerformItemAction(object model, IMediator mediator, bool autoPanAndZoom, bool autoSelect)
        {
            // With nothing selected, no message is sent.
            if (model == null)
            {
                return;
            }
            // With both options off, no message is sent.
            if (!autoPanAndZoom && !autoSelect)
            {
                return;
            }

            // The receivers take an object array, so the single model is wrapped in one.
            object[] selectedObjects = new object[] { model };

            // Both options send PanZoomAndSelectObjects, pan-and-zoom alone sends
            // PanAndZoomToObjects, and selection alone sends SelectObjects.
            if (autoPanAndZoom)
            {
                if (autoSelect)
                {
                    mediator.NotifyColleagues("PanZoomAndSelectObjects", selectedObjects);
                }
                else
                {
                    mediator.NotifyColleagues("PanAndZoomToObjects", selectedObjects);
                }
            }
            else
            {
                mediator.NotifyColleagues("SelectObjects", selectedObjects);
            }
        }

        #endregion


        #region Override Methods

        /// <summary>
        /// Gets the active undo redo service.
        /// </summary>
        /// <returns>The undo/redo service.</returns>
        protected override IUndoRedo GetActiveUndoRedoService()
        {
            // This is the same adder given to each parameter row, so row edits land on this undo
            // stack.
            return this.m_projectAdder.UndoRedo;
        }

        /// <summary>
        /// Gets the selected objects.
        /// </summary>
        /// <returns>The selected objects, or <see langword="null" /> if no objects are selected.</returns>
        public override object[] GetSelectedObjects()
        {
            ProjectParameterViewModel sp = this.SelectedParameter;
            if (sp != null)
            {
                // The array's runtime type is IProjectParameter[]. Storing any other object into
                // it throws ArrayTypeMismatchException.
                return new IProjectParameter[] { sp.Parameter };
            }

            // Returns null rather than an empty array when nothing is selected.
            return null;
        }

        #endregion


        #region Fields

        /// <summary>
        /// The projects as <see cref="ObservableCollection{T}" />.
        /// </summary>
        private readonly ObservableCollection<ParameterSourceViewModel> m_projects =
            new ObservableCollection<ParameterSourceViewModel>();

        /// <summary>
        /// The project parameters as <see cref="ObservableCollection{T}" />.
        /// </summary>
        private readonly ObservableCollection<ProjectParameterViewModel> m_parameters =
            new ObservableCollection<ProjectParameterViewModel>();

        /// <summary>
        /// The undoable add action service.
        /// </summary>
        private IUndoableActionAdder m_projectAdder;

        /// <summary>
        /// The message helper.
        /// </summary>
        private IMessageBoxHelper m_helper;

        /// <summary>
        /// Manager handling prompts for passwords.
        /// </summary>
        private IPasswordPromptNegationManager m_promptNegationManager;

        /// <summary>
        /// The root project.
        /// </summary>
        private IProject m_rootProject;

        /// <summary>
        /// Whether project is running(<see langword="true" />) or not(<see langword="false" />).
        /// </summary>
        private bool m_projectIsRunning;

        /// <summary>
        /// The selected parameter source.
        /// </summary>
        private ParameterSourceViewModel m_selectedSource;

        /// <summary>
        /// The selected source parameter.
        /// </summary>
        private ProjectParameterViewModel m_selectedParameter;

        /// <summary>
        /// Whether undo/redo is in progress(<see langword="true" />) or not(<see langword="false" />).
        /// </summary>
        private bool m_undoRedoInProgress;

        #endregion
    }
}
