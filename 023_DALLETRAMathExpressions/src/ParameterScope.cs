/*
 * Registry that maps each name to a single Parameter object. Create(string) normalises and checks
 * a name, then returns the existing parameter or a new one. The static Create(Operand) rebuilds a
 * scope from a tree's parameters and rejects a tree that holds two different objects with
 * equivalent names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using DALLETRA.Extensions;
using DALLETRA.Common;

namespace DALLETRA.MathExpressions {
    public sealed class ParameterScope {
        private Dictionary<string, Parameter> m_parameters;

        public ParameterScope() {
            //Representations are symbols, so "PI" and "pi" are treated as the same parameter.
            StringComparer comparer = StringComparer.Create(CultureInfo.InvariantCulture, true);
            m_parameters = new Dictionary<string, Parameter>(comparer);
        }
        /// <summary>
        /// Repeated requests such as "x" and "X" return the same object, which lets several
        /// occurrences compile to one lambda argument.
        /// </summary>
        public Parameter Create(string representation) {
            ArgumentValidator.CheckForNullReference(representation, "representation");
            // The stored key is the value after ExceptWhitespace, and the empty-string and
            // first-letter checks apply to that value, not to the raw input.
            representation = representation.ExceptWhitespace();
            ArgumentValidator.CheckForEmptyString(representation, "representation");
            this.CheckFirstCharacterIsAlpha(representation);
            Parameter parameter;
            if (!m_parameters.TryGetValue(representation, out parameter)) {
                parameter = new Parameter(representation);
                m_parameters[representation] = parameter;
            }
            return parameter;
        }
        private void CheckFirstCharacterIsAlpha(string representation) {
            if (!representation.FirstCharacterIsAlpha()) {
                throw new ArgumentException("The representation must begin with a letter.");
            }
        }
        public static ParameterScope Create(Operand operand) {
            IEnumerable<Parameter> parameters = operand.IdentifyParameters();
            ParameterScope scope = new ParameterScope();
            foreach (Parameter parameter in parameters) {
                // IdentifyParameters already removes repeats of the same object, so a clash here
                // means distinct Parameter objects share a name, for example ones made by two
                // different scopes.
                if (!scope.Register(parameter)) {
                    throw new InvalidOperationException("Two or more parameters with equivalent representations were found.  All parameter representations must be unique.");
                }
            }
            return scope;
        }
        /// <summary>
        /// Overwrites any existing entry and reports whether the key was new.
        /// </summary>
        private bool Register(Parameter p) {
            string representation = p.Representation;
            bool isNewEntry = !m_parameters.ContainsKey(representation);
            m_parameters[representation] = p;
            return isNewEntry;
        }
    }
}
