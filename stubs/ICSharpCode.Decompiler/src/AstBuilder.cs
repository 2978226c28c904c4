// Stand-in for ICSharpCode.Decompiler 2.x AstBuilder: collects Cecil type definitions and hands their
// decompiling to the served ICSharpCode.Decompiler 11.x (CSharpDecompiler), which reads the module's
// file itself; types are matched by metadata token in their own module.
extern alias Decompiler11;

using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata.Ecma335;
using Mono.Cecil;
using Decompiler11::ICSharpCode.Decompiler.CSharp;
using Decompiler11::ICSharpCode.Decompiler.Metadata;
using DecompilerSettings = Decompiler11::ICSharpCode.Decompiler.DecompilerSettings;

namespace ICSharpCode.Decompiler.Ast
{
    public class AstBuilder
    {
        private readonly DecompilerContext m_context;
        private readonly List<TypeDefinition> m_types = new List<TypeDefinition>();

        public AstBuilder(DecompilerContext context)
        {
            m_context = context;
        }

        public void AddType(TypeDefinition typeDef)
        {
            m_types.Add(typeDef);
        }

        /// <summary>
        /// Each type is decompiled from its own module, the modules in the order their first type
        /// was added.
        /// </summary>
        public void GenerateCode(ITextOutput output)
        {
            foreach (var types in m_types.GroupBy(t => t.Module))
            {
                var handles = types.Select(t => MetadataTokens.TypeDefinitionHandle((int)t.MetadataToken.RID));
                output.Write(CreateDecompiler(types.Key).DecompileTypesAsString(handles));
            }
        }

        private static CSharpDecompiler CreateDecompiler(ModuleDefinition module)
        {
            string fileName = module.FullyQualifiedName;

            var file = new PEFile(fileName);
            var resolver = new UniversalAssemblyResolver(fileName, false, file.DetectTargetFrameworkId());

            // The search directories given to the Cecil resolver apply to 11.x as well.
            var cecilResolver = module.AssemblyResolver as BaseAssemblyResolver;
            if (cecilResolver != null)
            {
                foreach (string directory in cecilResolver.GetSearchDirectories())
                {
                    resolver.AddSearchDirectory(directory);
                }
            }

            return new CSharpDecompiler(file, resolver, new DecompilerSettings());
        }
    }
}
