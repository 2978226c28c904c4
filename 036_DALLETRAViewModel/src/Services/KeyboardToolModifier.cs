namespace DALLETRA.ViewModel.Services
{
    using System.ComponentModel.Composition;
    using System.Windows.Input;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;
    using MEFedMVVM.ViewModelLocator;
    using System;

    /// <summary>
    /// Picks an alternative tool from a tool's ToolModifiers array, depending on which modifier
    /// keys are held.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Global, typeof(IToolModifier))]
    internal sealed class KeyboardToolModifier : IToolModifier
    {
        /// <summary>
        /// Left and right variants of a key set the same flag.
        /// </summary>
        [Flags]
        private enum PressedKeys
        {
            None  = 0x0,
            Shift = 0x1,
            Ctrl  = 0x2,
            Alt   = 0x4,
            Space = 0x8,
        }

        public KeyboardToolModifier()
        {
        }

        /// <summary>
        /// Returns the tool to be used depending on the state of the keyboard and the specified tool.
        /// </summary>
        /// <param name="tool">A tool.</param>
        /// <returns>If the given tool does not have any tool modifiers defined or the target member 
        /// does not have a value then the given tool is returned otherwisethe target member of the 
        /// modifier tool is returned.</returns>
        public ITool GetModifiedTool(ITool tool)
        {
            var modifierTools = tool.ToolModifiers;

            if (modifierTools == null || modifierTools.Length == 0)
            {
                return tool;
            }  

            // With no keys held the flags stay None, which maps to -1 and returns the tool
            // unchanged.
            var pressedKeys = PressedKeys.None;

            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                pressedKeys = PressedKeys.Shift;
            }

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                pressedKeys |= PressedKeys.Ctrl;
            }

            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            {
                pressedKeys |= PressedKeys.Alt;
            }

            if (Keyboard.IsKeyDown(Key.Space))
            {
                pressedKeys |= PressedKeys.Space;
            }
            
            // Only exact combinations count. Holding extra keys, for example Shift+Alt, gives -1
            // and returns the original tool.
            int index = GetTargetIndex(pressedKeys);

            // Arrays shorter than six entries are allowed. A missing slot or a null entry falls
            // back to the original tool.
            if (index < 0 || index >= modifierTools.Length)
            {
                return tool;
            }

            return modifierTools[index] ?? tool;
        }

        /// <summary>
        /// Calculates the target index given the pressed keys.
        /// </summary>
        /// <param name="pressedKeys">Which keys were pressed.</param>
        /// <returns>The target index.</returns>
        private int GetTargetIndex(PressedKeys pressedKeys)
        {
            // ToolModifiers index layout: 0 Shift, 1 Ctrl, 2 Alt, 3 Space, 4 Shift+Ctrl, 5
            // Ctrl+Alt. Changing it remaps the modifiers of every tool.
            switch (pressedKeys)
            {
                case PressedKeys.Shift:
                    {
                        return 0;
                    }
                case PressedKeys.Ctrl:
                    {
                        return 1;
                    }
                case PressedKeys.Alt:
                    {
                        return 2;
                    }
                case PressedKeys.Space:
                    {
                        return 3;
                    }
                case PressedKeys.Shift | PressedKeys.Ctrl:
                    {
                        return 4;
                    }
                case PressedKeys.Ctrl | PressedKeys.Alt:
                    {
                        return 5;
                    }                
                default:
                    {
                        return -1;
                    }
            }
        }
    }
}
