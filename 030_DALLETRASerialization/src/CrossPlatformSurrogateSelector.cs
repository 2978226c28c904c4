/*
 * Picks serialization surrogates for generic dictionaries, hash sets and tuples, and passes every
 * other request down an optional chain of selectors. GetSurrogate first checks that the streaming
 * context carries at least one of the listed states. It then matches the type's generic definition
 * or its name. On a match it returns a new surrogate and sets the out selector to this instance.
 * Tuple surrogates are built by closing the TupleSurrogate definition of matching arity over the
 * tuple's own type arguments.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using System;

namespace DALLETRA.Serialization
{
	public class CrossPlatformSurrogateSelector : ISurrogateSelector
	{
		/// <summary>
		/// A context qualifies when it shares any flag with these, so a context with only
		/// CrossProcess, Clone or CrossAppDomain gets no surrogate here.
		/// </summary>
		static readonly StreamingContextStates[] testStates
			= new[]
			{
				StreamingContextStates.CrossMachine,
				StreamingContextStates.File,
				StreamingContextStates.Other,
				StreamingContextStates.Persistence,
				StreamingContextStates.Remoting,
			};

		ISurrogateSelector chainSelector;

		public CrossPlatformSurrogateSelector()
		{
		}

		public void ChainSelector(ISurrogateSelector selector)
		{
			chainSelector = selector;
		}

		public ISurrogateSelector GetNextSelector()
		{
			return chainSelector;
		}

		public ISerializationSurrogate GetSurrogate(Type type,
			StreamingContext context, out ISurrogateSelector selector)
		{
			if (StreamingContextStateIncludes(context.State, testStates))
			{
				if (type.IsGenericType)
				{
					var genType = type.GetGenericTypeDefinition();

					if (genType == typeof(Dictionary<,>))
					{
						selector = this;
						return new DictionarySurrogate();
					}
					else if (genType == typeof(HashSet<>))
					{
						selector = this;
						return new HashSetSurrogate();
					}
					else if (type.Name.StartsWith("Tuple`"))
					{
						selector = this;
						return CreateTupleSurrogate(type.GetGenericArguments());
					}
				}
			}

			// With no chained selector, both the result and the out selector are null; otherwise
			// the chained call overwrites selector with its own answer.
			selector = GetNextSelector();

			return selector == null
				? null
				: selector.GetSurrogate(type, context, out selector);
		}

		static ISerializationSurrogate CreateTupleSurrogate(Type[] genArgTypes)
		{
			var surrogateDef = GetTupleSurrogateGenTypeDef(genArgTypes.Length);
			// For example, Tuple<int,string> yields TupleSurrogate<int,string>; in an
			// eight-argument tuple the last argument is its nested rest tuple.
			var closedSurrogateType = surrogateDef.MakeGenericType(genArgTypes);
			return (ISerializationSurrogate)Activator.CreateInstance(closedSurrogateType);
		}

		static Type GetTupleSurrogateGenTypeDef(int genArgCount)
		{
			switch (genArgCount)
			{
				case 1: return typeof(TupleSurrogate<>);
				case 2: return typeof(TupleSurrogate<,>);
				case 3: return typeof(TupleSurrogate<,,>);
				case 4: return typeof(TupleSurrogate<,,,>);
				case 5: return typeof(TupleSurrogate<,,,,>);
				case 6: return typeof(TupleSurrogate<,,,,,>);
				case 7: return typeof(TupleSurrogate<,,,,,,>);
				case 8: return typeof(TupleSurrogate<,,,,,,,>);
				default:
					throw new ArgumentException(
						"The number of generic arguments does not"
						+ " accord with the known tuple types.");
			}
		}

		static bool StreamingContextStateIncludes(
			StreamingContextStates state, StreamingContextStates[] testStates)
		{
			// This is a bitwise overlap test: StreamingContextStates.All matches, and a state of 0
			// matches nothing.
			return testStates.Any(s => (state & s) > 0);
		}
	}
}
