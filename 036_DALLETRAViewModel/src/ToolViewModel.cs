/*
 * Wraps a required tool and exposes its toolbar name, image name and sequence. When the tool is
 * not an IToolbarTool, it falls back to an empty name, a null image name and int.MinValue.
 */
using DALLETRA.MvvmCore;
using DALLETRA.Common;

namespace DALLETRA.ViewModel
{
    /// <summary>Provides functionality for a Tool ViewModel.</summary>
    public class ToolViewModel : ViewModelBase
    {
        private Services.Contracts.ITool m_tool;

        public ToolViewModel(Services.Contracts.ITool tool)
        {
            this.Tool = tool;
        }

        public Services.Contracts.ITool Tool
        {
            get
            {
                return m_tool;
            }
            private set
            {
                // The constructor goes through this setter, so a null tool is rejected at
                // construction.
                ArgumentValidator.CheckForNullReference(value, "value");
                m_tool = value;
            }
        }

        public string Name
        {
            get
            {
                var tool = Tool as Services.Contracts.IToolbarTool;
                return tool == null ? string.Empty : tool.Name;
            }
        }

        public string ImageName
        {
            get
            {
                var tool = Tool as Services.Contracts.IToolbarTool;
                return tool == null ? null : tool.ImageName;
            }
        }

        public int Sequence
        {
            get
            {
                var tool = Tool as Services.Contracts.IToolbarTool;
                // int.MinValue makes a non-toolbar tool compare at or below every toolbar tool's
                // sequence.
                return tool == null ? int.MinValue : tool.Sequence;
            }
        }
    }
}
