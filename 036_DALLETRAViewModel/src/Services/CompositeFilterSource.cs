/*
 * Keeps one shared collection of composite filters, stored in application settings as a serialized
 * byte array. The constructor loads the collection and registers for the ApplicationClosing
 * message, which triggers Save to write it back. Add, Remove and Clear act on the live collection
 * in between. Load and Save swallow every exception, so a failed load ends with an empty
 * collection and a failed save leaves the stored bytes as they were.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Serialization;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    [ExportService(ServiceType.Both, typeof(ICompositeFilterSource))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class CompositeFilterSource : ICompositeFilterSource
    {
        private ICollection<CompositeFilter> m_source;

        [ImportingConstructor]
        public CompositeFilterSource(IMediator mediator)
        {
            ArgumentValidator.CheckForNullReference (mediator, "mediator");

            // Save runs whenever a colleague broadcasts ApplicationClosing; the message payload is
            // ignored.
            mediator.RegisterHandler<Object>("ApplicationClosing", o => this.Save());

            this.Load();
        }

        private void Load()
        {
            Object obj = Properties.Settings.Default.CompositeFilterCacheItems;

            if (obj != null)
            {
                try
                {
                    Byte[] bytes = (obj as Byte[]);

                    m_source =
                        SerializationUtil.DeserializeFromBytes<SynchronisedObservableCollection<CompositeFilter>>
                        (
                            bytes, new StreamingContext(StreamingContextStates.Persistence)
                        );
                }
                catch
                {
                }
            }

            // This covers a missing setting, a deserialization that threw and a null result alike,
            // so Items is never null after construction.
            if (m_source == null)
            {
                m_source = new SynchronisedObservableCollection<CompositeFilter>();
            }
        }

        public ICollection<CompositeFilter> Items
        {
            get
            {
                return (m_source);
            }
        }

        public void Add(CompositeFilter item)
        {
            this.Items.Add(item);
        }

        public void Remove(CompositeFilter item)
        {
            this.Items.Remove(item);
        }

        public void Clear()
        {
            this.Items.Clear();
        }

        public void Save()
        {
            try
            {
                Byte[] bytes =
                    SerializationUtil.SerializeToBytes (m_source, new StreamingContext(StreamingContextStates.Persistence));

                // Only the in-memory setting value is replaced here; no call to Settings.Save is
                // made.
                Properties.Settings.Default.CompositeFilterCacheItems = bytes;
            }
            catch
            {
            }
        }
    }
}
