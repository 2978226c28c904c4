/*
 * Mirrors the active scroll viewer's visual content, panel size, viewport size and scroll offsets
 * into bindable properties for a bird's-eye view. Offset changes made here are written back to the
 * viewer. A SetActiveScrollViewer mediator message switches the tracked viewer: the old one is
 * unsubscribed, the new one is subscribed, and all of its state is copied. After that, each
 * PropertyChanged from the viewer refreshes only the matching property. OnDiscarding removes the
 * last subscription.
 */
using System;
using MEF = System.ComponentModel.Composition;
using System.Windows.Media;
using System.Windows;
using DALLETRA.MvvmCore;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.ToolHandlers;
using DALLETRA.MvvmCore.Contracts;
using Resx = DALLETRA.Resources;

namespace DALLETRA.ViewModel
{
    [ExportViewModel("DALLETRA.ViewModel.BirdsEyeViewModel")]
    [MEF.PartCreationPolicy(MEF.CreationPolicy.NonShared)]
    internal sealed class BirdsEyeViewModel : WorkspaceViewModelBase
    {
        /// <summary>
        /// The viewer currently mirrored; null until the first SetActiveScrollViewer message, and
        /// replaced or cleared by each later one.
        /// </summary>
        private IScrollViewer m_scrollViewer;
        private Visual m_content;
        private double m_contentWidth;
        private double m_contentHeight;
        private double m_viewportWidth;
        private double m_viewportHeight;
        private double m_horizontalOffset;
        private double m_verticalOffset;

        [MEF.ImportingConstructor]
        public BirdsEyeViewModel(IMediator mediator)
            : base(mediator)
        {
            this.Title = Resx.TextResources.Title_BirdsEyeView;
        }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            // Each SetActiveScrollViewer message switches the mirrored viewer; a null payload
            // detaches it and clears the content.
            registrar.Add<object>("ShowBirdsEyeView", this.Show);
            registrar.Add<IScrollViewer>("SetActiveScrollViewer", this.SetScrollViewer);
        }

        private void SetScrollViewer(IScrollViewer scrollViewer)
        {
            // The old viewer is unsubscribed before the field is overwritten; otherwise its
            // PropertyChanged would keep driving this view model after the switch.
            this.Unsubscribe(m_scrollViewer);
            m_scrollViewer = scrollViewer;
            this.Subscribe(scrollViewer);
            this.SetProperties(scrollViewer);
        }

        private void SetProperties(IScrollViewer scrollViewer)
        {
            // For a null viewer only VisualContent is cleared; the sizes and offsets keep their
            // last values.
            if (scrollViewer == null)
            {
                this.VisualContent = null;
                return;
            }

            this.SetVisualContent(scrollViewer);
            this.SetContentWidthAndHeight(scrollViewer);
            this.SetViewportWidthAndHeight(scrollViewer);
            // Offsets are assigned last, through their public setters, which push any changed
            // value back to the viewer just adopted.
            this.HorizontalOffset = scrollViewer.HorizontalOffset;
            this.VerticalOffset = scrollViewer.VerticalOffset;
        }

        private void Subscribe(IScrollViewer scrollViewer)
        {
            if (scrollViewer != null)
            {
                scrollViewer.PropertyChanged += this.ScrollViewer_PropertyChanged;
            }
        }

        private void Unsubscribe(IScrollViewer scrollViewer)
        {
            if (scrollViewer != null)
            {
                scrollViewer.PropertyChanged -= this.ScrollViewer_PropertyChanged;
            }
        }

        private void ScrollViewer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The handler reads m_scrollViewer rather than sender, so it always reflects the
            // viewer currently tracked; other property names are ignored.
            switch (e.PropertyName)
            {
                case "ScrollViewerContent":
                    {
                        this.SetVisualContent(m_scrollViewer);
                    }
                    break;
                case "PanelSize":
                    {
                        this.SetContentWidthAndHeight(m_scrollViewer);
                    }
                    break;
                case "ViewportBounds":
                    {
                        this.SetViewportWidthAndHeight(m_scrollViewer);
                    }
                    break;
                case "HorizontalOffset":
                    {
                        this.HorizontalOffset = m_scrollViewer.HorizontalOffset;
                    }
                    break;
                case "VerticalOffset":
                    {
                        this.VerticalOffset = m_scrollViewer.VerticalOffset;
                    }
                    break;
                default:
                    break;
            }
        }

        private void SetVisualContent(IScrollViewer scrollViewer)
        {
            // Content that is not a Visual yields null, the same as having no viewer.
            this.VisualContent = scrollViewer == null ? null : scrollViewer.ScrollViewerContent as Visual;
        }

        private void SetContentWidthAndHeight(IScrollViewer scrollViewer)
        {
            this.ContentWidth = scrollViewer.PanelSize.Width;
            this.ContentHeight = scrollViewer.PanelSize.Height;
        }

        private void SetViewportWidthAndHeight(IScrollViewer scrollViewer)
        {
            this.ViewportWidth = scrollViewer.ViewportBounds.Width;
            this.ViewportHeight = scrollViewer.ViewportBounds.Height;
        }

        public Visual VisualContent
        {
            get
            {
                return m_content;
            }
            private set
            {
                this.SetProperty(ref m_content, value, () => this.VisualContent);
            }
        }

        public double ContentWidth
        {
            get
            {
                return m_contentWidth;
            }
            private set
            {
                this.SetProperty(ref m_contentWidth, value, () => this.ContentWidth);
            }
        }

        public double ContentHeight
        {
            get
            {
                return m_contentHeight;
            }
            private set
            {
                this.SetProperty(ref m_contentHeight, value, () => this.ContentHeight);
            }
        }

        public double ViewportWidth
        {
            get
            {
                return m_viewportWidth;
            }
            private set
            {
                if (this.SetProperty(ref m_viewportWidth, value, () => this.ViewportWidth))
                {
                    // viewport width was changed - horizontal offset has changed implicitly by ScrollViewer
                    base.OnPropertyChanged(() => this.HorizontalOffset);
                }
            }
        }

        public double ViewportHeight
        {
            get
            {
                return m_viewportHeight;
            }
            private set
            {
                if (this.SetProperty(ref m_viewportHeight, value, () => this.ViewportHeight))
                {
                    // viewport height was changed - vertical offset has changed implicitly by ScrollViewer
                    base.OnPropertyChanged(() => this.VerticalOffset);
                }
            }
        }

        public double HorizontalOffset
        {
            get
            {
                return m_horizontalOffset;
            }
            set
            {
                // SetProperty is used as a changed flag: the value goes to the viewer only when it
                // differs from the stored one, so the viewer's echoing HorizontalOffset
                // notification assigns the same value and stops there.
                if (this.SetProperty(ref m_horizontalOffset, value, () => this.HorizontalOffset))
                {
                    m_scrollViewer.HorizontalOffset = value;
                }
            }
        }

        public double VerticalOffset
        {
            get
            {
                return m_verticalOffset;
            }
            set
            {
                // Same write-back as HorizontalOffset, for the vertical axis.
                if (this.SetProperty(ref m_verticalOffset, value, () => this.VerticalOffset))
                {
                    m_scrollViewer.VerticalOffset = value;
                }
            }
        }

        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            // Detaches from the current viewer so its PropertyChanged no longer reaches this
            // discarded view model.
            this.Unsubscribe(m_scrollViewer);
        }
    }
}
