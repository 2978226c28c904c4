using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

using Mono.Cecil;

using ICSharpCode.Decompiler;
using ICSharpCode.Decompiler.Ast;

namespace DALLETRA.Disassembler
{
    public sealed class TypeEncoder
    {
        /// <summary>
        /// Keyed by the module's full file path, so each file is read once per encoder.
        /// </summary>
        private readonly Dictionary<string, ModuleDefinition> m_typeModules = new Dictionary<string, ModuleDefinition>();

        public TypeEncoder()
        {
        }

        public byte[] Encode(Type[] types, Encoding encoding)
        {

            // Returning early keeps First() below from throwing on an empty sequence.
            if (!types.Any())
            {
                return new byte[0];
            }

            // The query is lazy: First() and the foreach each run GetTypeDefinition, and the cache
            // keeps that from rereading files.
            var defs = types.Select(t => GetTypeDefinition(t));

            // The context uses the first type's module for every type added.
            var context = new DecompilerContext(defs.First().Module);
            var builder = new AstBuilder(context);
            foreach (var def in defs)
            {
                builder.AddType(def);
            }

            using (var writer = new StringWriter())
            {
                builder.GenerateCode(new PlainTextOutput(writer));
                string s = writer.ToString();
                return encoding.GetBytes(s);
            }
        }

        private TypeDefinition GetTypeDefinition(Type type)
        {
            ModuleDefinition module;

            string fileName = type.Module.FullyQualifiedName;

            if (!m_typeModules.TryGetValue(fileName, out module))
            {

                string folder = Path.GetDirectoryName(fileName);

                var resolver = new DefaultAssemblyResolver();
                // This lets Cecil resolve referenced assemblies that sit beside the module file.
                resolver.AddSearchDirectory(folder);

                var parameters = new ReaderParameters
                {
                    AssemblyResolver = resolver
                };

                module = ModuleDefinition.ReadModule(fileName, parameters);
                m_typeModules[fileName] = module;
            }

            // The reflection metadata token identifies the type inside its module, so the same
            // token finds the matching Cecil definition.
            return (TypeDefinition)module.LookupToken(type.MetadataToken);
        }
    }
}
