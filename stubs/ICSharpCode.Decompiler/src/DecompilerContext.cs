// Stand-in for ICSharpCode.Decompiler 2.x DecompilerContext: only the members DALLETRA calls.
using Mono.Cecil;

namespace ICSharpCode.Decompiler
{
    /// <summary>
    /// The module whose types are being decompiled.
    /// </summary>
    public class DecompilerContext
    {
        public DecompilerContext(ModuleDefinition currentModule)
        {
            CurrentModule = currentModule;
        }

        public ModuleDefinition CurrentModule { get; private set; }
    }
}
