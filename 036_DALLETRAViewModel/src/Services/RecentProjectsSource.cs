/*
 * Keeps the list of recently used projects, newest first, stored as serialized bytes in the
 * application settings. The list is loaded in the constructor. A project is added whenever the
 * directory coordinator reports a new current project path. The list is written back on the
 * ApplicationClosing message, trimmed to the largest count any caller has fetched. Opening an
 * entry first asks the dirty monitor whether the current project can close, then loads the file
 * through the project store. The result goes to the assimilator, or the user is offered removal of
 * the entry if loading fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.Serialization;
using System.Runtime.Serialization;
using DALLETRA.ViewModel.Properties;
using DALLETRA.Common;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore;
using System.IO;
using DALLETRA.Resources;
using System.Windows;
using DALLETRA.Events;

namespace DALLETRA.ViewModel.Services
{
    [ExportService(ServiceType.Both, typeof(IRecentProjectsSource))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class RecentProjectsSource : Discardable, IRecentProjectsSource
    {
        private IMediator m_mediator;
        private IProjectStore m_store;
        private IProjectAssimilator m_assimilator;
        private IMessageBoxHelper m_helper;
        private IDirectoryCoordinator m_coordinator;
        private IDirtyMonitor m_monitor;
        /// <summary>
        /// Largest maxNumber ever passed to Fetch. While it is null, Save writes the whole list.
        /// </summary>
        private int? m_highestRequestedMaxNumber;
        private List<ProjectInfo> m_list;

        [ImportingConstructor]
        public RecentProjectsSource(IMediator mediator, IProjectStore store, IProjectAssimilator assimilator, IMessageBoxHelper helper, IDirectoryCoordinator coordinator, [Import("DirtyProjectMonitor")]IDirtyMonitor monitor)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(store, "store");
            ArgumentValidator.CheckForNullReference(assimilator, "assimilator");
            ArgumentValidator.CheckForNullReference(helper, "helper");
            ArgumentValidator.CheckForNullReference(coordinator, "coordinator");
            ArgumentValidator.CheckForNullReference(monitor, "monitor");

            m_mediator = mediator;
            m_store = store;
            m_assimilator = assimilator;
            m_helper = helper;
            m_coordinator = coordinator;
            m_monitor = monitor;

            mediator.RegisterHandler<object>("ApplicationClosing", Save);

            coordinator.CurrentProjectPathChanged += Coordinator_CurrentProjectPathChanged;
            Load();
        }

        /// <summary>
        /// The display name is the file name without its extension; for example, a path ending in
        /// "Plant.proj" gives "Plant".
        /// </summary>
        private void Coordinator_CurrentProjectPathChanged(object sender, DALLETRA.Events.EventArgs<string> e)
        {
            var fullPath = e.Data;
            var fileName = Path.GetFileNameWithoutExtension(fullPath);
            var info = new ProjectInfo(fileName, fullPath);
            Add(info);
        }

        /// <summary>
        /// Missing settings data, or data that fails to deserialize, falls back to an empty list.
        /// Deserialization errors are swallowed.
        /// </summary>
        private void Load()
        {
            var data = Settings.Default.RecentProjects;
            if (data != null)
            {
                try
                {
                    m_list = SerializationUtil.DeserializeFromBytes<List<ProjectInfo>>((byte[])data, new StreamingContext(StreamingContextStates.Persistence));
                }
                catch
                {
                }
            }

            if (m_list == null)
            {
                m_list = new List<ProjectInfo>();
            }
        }

        /// <summary>
        /// Calling Fetch(5) and then Fetch(3) leaves the mark at 5. Take returns fewer items if the
        /// list is shorter, and returns an empty array for zero or a negative count.
        /// </summary>
        public ProjectInfo[] Fetch(int maxNumber)
        {
            if (!m_highestRequestedMaxNumber.HasValue || maxNumber > m_highestRequestedMaxNumber.Value)
            {
                m_highestRequestedMaxNumber = maxNumber;
            }
            return m_list.Take(maxNumber).ToArray();
        }

        /// <summary>
        /// Removing first moves an existing entry to the front instead of listing it twice. The
        /// match uses ProjectInfo's equality, so List.Remove drops only the first equal entry.
        /// </summary>
        public void Add(ProjectInfo info)
        {
            RemoveInternal(info);
            m_list.Insert(0, info);
            OnRecentProjectsChanged();
        }

        /// <summary>
        /// A null Project on the store's result counts as a failed load. The entry is removed only
        /// if the user answers Yes in the callback.
        /// </summary>
        public void Open(ProjectInfo info)
        {
            if (!m_monitor.CanClose())
            {
                return;
            }

            var result = m_store.Load(info.FullPath, true);
            if (result.Project == null)
            {
                var title = TextResources.UIApplicationName;
                var message = string.Format(TextResources.MessageBox_Text_CannotOpenRecentProjectFile, info.FileName);
                m_helper.Show("MessageBox_Question_YesNo", title, message, (r) =>
                {
                    if (r == MessageBoxResult.Yes)
                    {
                        Remove(info);
                    }
                });
            }
            else
            {
                m_assimilator.Assimilate(result);
            }
        }

        public void Remove(ProjectInfo info)
        {
            RemoveInternal(info);
            OnRecentProjectsChanged();
        }

        private void RemoveInternal(ProjectInfo info)
        {
            m_list.Remove(info);
        }

        public event EventHandler RecentProjectsChanged;
        private void OnRecentProjectsChanged()
        {
            var handler = RecentProjectsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns -1 when info is not in the list.
        /// </summary>
        public int GetPosition(ProjectInfo info)
        {
            return m_list.IndexOf(info);
        }

        /// <summary>
        /// Runs on ApplicationClosing. If serialization throws, the error is swallowed and the
        /// settings keep their previous value.
        /// </summary>
        private void Save(object param)
        {
            List<ProjectInfo> list;
            if (m_highestRequestedMaxNumber.HasValue)
            {
                list = new List<ProjectInfo>(m_list.Take(m_highestRequestedMaxNumber.Value));
            }
            else
            {
                list = m_list;
            }
            try
            {
                var data = SerializationUtil.SerializeToBytes(list, new StreamingContext(StreamingContextStates.Persistence));
                Settings.Default.RecentProjects = data;
            }
            catch
            {
            }
        }

        protected override void OnDiscarding()
        {
            m_mediator.UnregisterHandler<object>("ApplicationClosing", Save);
            m_coordinator.CurrentProjectPathChanged -= Coordinator_CurrentProjectPathChanged;
        }
    }
}
