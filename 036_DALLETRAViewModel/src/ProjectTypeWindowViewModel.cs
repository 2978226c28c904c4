/*
 * Backs the project-template selection dialog. The constructor wraps the injected template source
 * in a collection view that is sorted and grouped by template group. It also listens for changes
 * to the source, so the view's current item can be moved back to the first entry. The selection
 * drives the description text and whether the dialog may proceed, and a double-click reuses the
 * proceed command. Discarding the dialog detaches the listener that the constructor attached.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Services.Contracts;
using Cinch;
using DALLETRA.MvvmCore.Contracts;



namespace DALLETRA.ViewModel
{
	/// <summary>
	/// NonShared creation gives each dialog its own instance, so the sorted view and the collection
	/// subscription below belong to one dialog only.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ExportViewModel("DALLETRA.ViewModel.ProjectTypeWindowViewModel")]
	class ProjectTypeWindowViewModel : DialogViewModelBase
	{
		ITypeSource<ProjectTemplateViewModel> m_source;

        ProjectTemplateViewModel m_selectedTemplate;

        /// <summary>
        /// Captured when the instance is built, so later collection-change handling is queued to
        /// the dispatcher of the constructing thread.
        /// </summary>
        Dispatcher m_currentDispatcher = Dispatcher.CurrentDispatcher;


		[ImportingConstructor]
		public ProjectTypeWindowViewModel(
			ITypeSource<ProjectTemplateViewModel> source,
			IViewAwareStatus viewAwareStatus,
			IMediator mediator
		) :
			base(viewAwareStatus, mediator)
		{
			ArgumentValidator.CheckForNullReference(source, "source");

			CreateTemplateDoubleClickCommand();

			m_source = source;

			CreateTemplatesView(source);

			Subscribe(source.Items);
		}

        #region Implementation

        /// <summary>
        /// Attaches only when the collection raises change notifications; a plain ICollection is
        /// still shown, but its changes never reset the current item.
        /// </summary>
        void Subscribe(System.Collections.Generic.ICollection<ProjectTemplateViewModel> collection)
        {
            INotifyCollectionChanged coll = collection as INotifyCollectionChanged;

            if (coll != null)
            {
                coll.CollectionChanged += TemplateCollection_CollectionChanged;
            }
        }

        void Unsubscribe(System.Collections.Generic.ICollection<ProjectTemplateViewModel> collection)
        {
            INotifyCollectionChanged coll = collection as INotifyCollectionChanged;

            if (coll != null)
            {
                coll.CollectionChanged -= TemplateCollection_CollectionChanged;
            }
        }

        /// <summary>
        /// Any kind of change (add, remove or reset) makes the first item in sorted order current;
        /// the move is queued with BeginInvoke rather than run inside the notification.
        /// </summary>
        void TemplateCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Action setCurrent =
                () =>
                {
                    ProjectTemplates.MoveCurrentToFirst();
                };

            m_currentDispatcher.BeginInvoke(setCurrent);
        }


        /// <inheritdoc />
        protected override void ViewLoaded()
        {
            base.ViewLoaded();

            // Makes the first template in sorted, grouped order current when the dialog appears;
            // the named list control is then asked to take focus.
            this.ProjectTemplates.MoveCurrentToFirst();

            OnFocusRequested("ProjectTemplateList");
        }
        #endregion

        #region Commands
        
		void CreateTemplateDoubleClickCommand()
        {
            // Goes through ProceedCommand and checks CanExecute first, so a double-click does
            // nothing while no template is selected.
            TemplateDoubleClickCommand = new RelayCommand(
				o =>
				{
					if (this.ProceedCommand.CanExecute(null))
					{
						this.ProceedCommand.Execute(null);
					}
				}
			);
		}
		#endregion

		public ICommand TemplateDoubleClickCommand
		{
			get; private set;
		}

		#region Presentation function

		/// <summary>
        /// Creates a collection view on the project templates neccesary
        /// to support the grouping and sortng required by the view.
		/// </summary>
		private void CreateTemplatesView(ITypeSource<ProjectTemplateViewModel> source)
		{
            CollectionViewSource src = new CollectionViewSource();
            
            src.Source = source.Items;

            // Sorting by group name first keeps the members of each group together for the
            // grouping below; templates within a group are then ordered by name.
            src.SortDescriptions.Add(
				new SortDescription("TemplateGroupName", ListSortDirection.Ascending)
			);

			src.SortDescriptions.Add(
				new SortDescription("TemplateName", ListSortDirection.Ascending)
			);

            src.GroupDescriptions.Add(
				new PropertyGroupDescription("TemplateGroupName")
			);

			this.ProjectTemplates = src.View;
		}

        public ICollectionView ProjectTemplates
		{
			get; private set;
		}

        public virtual ProjectTemplateViewModel SelectedTemplate
		{
			get
			{
				return m_selectedTemplate;
			}

			set
			{
                m_selectedTemplate = value;
                OnPropertyChanged(() => this.SelectedTemplate);
                // The description is derived from the selection, so it is notified on every set,
                // and it reads as an empty string rather than null when nothing is selected.
                OnPropertyChanged(() => this.SelectedTemplateDescription);
			}
		}

		public string SelectedTemplateDescription
		{
            get
            {
                ProjectTemplateViewModel selectedTemplate = this.SelectedTemplate;

                return selectedTemplate != null ? selectedTemplate.Attribute.Description : string.Empty;
            }
		}
		#endregion

		#region Overrides and Event Handlers
		protected override bool CanProceed(object param = null)
		{
            return this.SelectedTemplate != null;
		}

		protected override void OnDiscarding()
		{
			base.OnDiscarding();
            // Detaches the handler that the constructor attached, so the template source stops
            // holding a reference to this dialog.
            Unsubscribe(m_source.Items);
		}
		#endregion
	}
}
