/*
 * Base tool that turns tool actions into mediator messages. Subclasses map a ToolAction to a
 * message key with Register. Execute looks up the action, and the stored handler, by default
 * ToolHandler, broadcasts the event info under that key. Each tool adds itself to the tool
 * register during construction and starts with both key-down and key-up mapped to one shared
 * key-press message.
 */
using System.Collections.Generic;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Tools
{
    /// <summary>
    /// Base tool class.
    /// </summary>
    public abstract class Tool : ITool
    {
        Dictionary<ToolAction, KeyedAction> m_handlers = new Dictionary<ToolAction, KeyedAction>();

        protected Tool(IToolRegister toolRegister, IMediator mediator)
        {
            ArgumentValidator.CheckForNullReference(toolRegister, "toolRegister");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");

            // The tool is registered before ToolRegister and Mediator are assigned, so the
            // register sees it while its constructor is still running.
            toolRegister.Register(this);

            ToolRegister = toolRegister;
            Mediator = mediator;

            Register(ToolAction.PreviewKeyDown, "Tool_All_PreviewKeyPress");
            Register(ToolAction.PreviewKeyUp, "Tool_All_PreviewKeyPress");
        }

        /// <summary>
        /// Gets a reference to the tool register.
        /// </summary>
        public IToolRegister ToolRegister
        {
            get;
            private set;
        }

        public IMediator Mediator
        {
            get;
            private set;
        }

        protected void Register(ToolAction action, KeyedAction keyedAction)
        {
            // The indexer replaces any earlier entry, so a subclass that registers an action
            // already mapped here overrides the earlier mapping.
            m_handlers[action] = keyedAction;
        }

        protected void Register(ToolAction action, string actionKey)
        {
            Register(action, new KeyedAction { Key = actionKey, Handler = ToolHandler });
        }

        public virtual string DefaultCursorName
        {
            get
            {
                return "Arrow";
            }
        }

        /// <summary>
        /// Gets a collection of tools that modify the currently active tool.
        /// </summary>
        public virtual ITool[] ToolModifiers
        {
            get { return null; }
        }

        public void Execute(ToolAction action, EventInfoBase eventInfo)
        {
            KeyedAction keyedAction;
            // Actions that have no mapping are ignored.
            if (m_handlers.TryGetValue(action, out keyedAction))
            {
                keyedAction.Handler(keyedAction.Key, eventInfo);
            }
        }

        protected void ToolHandler(string messageKey, EventInfoBase info)
        {
            Mediator.NotifyColleagues(messageKey, info);
        }
    }
}
