// Stand-in for ICSharpCode.Decompiler 2.x AstBuilder: collects Cecil type definitions and hands their
// decompiling to the served ICSharpCode.Decompiler 11.x (CSharpDecompiler), which reads the module's
// file itself; types are matched by metadata token.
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

        public void GenerateCode(ITextOutput output)
        {
            ModuleDefinition module = m_context.CurrentModule;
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

            var decompiler = new CSharpDecompiler(file, resolver, new DecompilerSettings());
            var handles = m_types.Select(t => MetadataTokens.TypeDefinitionHandle((int)t.MetadataToken.RID));

            output.Write(decompiler.DecompileTypesAsString(handles));
        }
    }
}
