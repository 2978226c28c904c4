/*
 * Adds a required display name and an image name to Tool, plus an abstract Sequence that each
 * subclass supplies.
 */
using System;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Tools
{
    /// <summary>
    /// Base class for tools placed on a toolbar.
    /// </summary>
    public abstract class ToolbarTool : Tool, IToolbarTool
    {
        protected ToolbarTool(string name, string imageName, IToolRegister toolRegister, IMediator mediator)
            : base(toolRegister, mediator)
        {
            // Null or whitespace-only names become empty and throw; other names are stored
            // trimmed, while imageName is stored as given.
            name = (name ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                throw new ArgumentException("A ToolbarTool's name must not be empty", "name");
            }

            Name = name;
            ImageName = imageName;
        }

        public string Name
        {
            get;
            private set;
        }

        public string ImageName
        {
            get;
            private set;
        }

        public abstract int Sequence { get; }
    }
}
