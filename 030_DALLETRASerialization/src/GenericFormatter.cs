/*
 * Wraps a default-constructed IFormatter of type F behind IGenericFormatter, passing Binder,
 * Context and SurrogateSelector straight through to that instance and adding typed Serialize and
 * Deserialize calls.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace DALLETRA.Serialization
{
    [Serializable()]
    public class GenericFormatter<F> : IGenericFormatter
        where F: IFormatter, new()
    {
        public GenericFormatter ()
        {
            Formatter = new F();
        }
		
	    public F Formatter 
        {
            get;
            private set;
        }

        public SerializationBinder Binder 
        { 
            get { return Formatter.Binder;  }
            set { Formatter.Binder = value; } 
        }
        
        public StreamingContext Context 
        { 
            get { return Formatter.Context;  }
            set { Formatter.Context = value; } 
        }

        public ISurrogateSelector SurrogateSelector
        {
            get { return Formatter.SurrogateSelector;  }
            set { Formatter.SurrogateSelector = value; } 
        }

        /// <summary>
        /// The cast throws InvalidCastException when the stream holds another type, and a null
        /// result throws when T is a value type.
        /// </summary>
        public T Deserialize<T>(Stream serializationStream)
        {
            return (T)Formatter.Deserialize(serializationStream);
        }

        public void Serialize<T>(Stream serializationStream, T graph)
        {
            Formatter.Serialize(serializationStream, graph);
        }
	}
}
