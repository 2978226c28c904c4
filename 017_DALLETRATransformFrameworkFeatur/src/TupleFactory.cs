using System;
using System.Linq;
using System.Collections.Generic;
using DALLETRA.TypeConversion;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// Tuple factory base type
    /// </summary>
    /// <typeparam name="T">The type of the elements of the IEnumerables to which this factory can create tuples from</typeparam>
    internal abstract class TupleFactory<T>
    {
        private bool m_canConvert;
        /// <summary>
        /// One converter per tuple slot, in slot order. Each entry is a DynamicTypeConverter&lt;T,
        /// Ti&gt;, and Convert casts by index, so the order must match the type arguments.
        /// </summary>
        private object[] m_converters;

        /// <summary>
        /// Gets the list element converters as dynamic type converters that convert from the element type
        /// of the IEnumerable this tuple represents to the element types of the tuple
        /// </summary>
        /// <returns>An array of DynamicTypeConverters</returns>
        protected abstract object[] GetConverters();

        /// <summary>
        /// Gets the type of the tuple (super type) this factory represents.
        /// </summary>
        /// <value>The type of the tuple.</value>
        public abstract Type TupleType { get; }

        /// <summary>
        /// Creates a sequence of tuples containing casts of the elements from the items list
        /// </summary>
        /// <param name="items">The IEnumerable of elements to convert.</param>
        /// <param name="tuples">the IEnumerable of Tuples</param>
        /// <returns>True if all tuples were created, false if some were unable to be converted.</returns>
        public abstract bool CreateTuples(IEnumerable<T> items, out object tuples);

        /// <summary>
        /// Creates the next tuple from the given item stored in e.
        /// </summary>
        /// <param name="e">The enumerator.</param>
        /// <param name="moveToFirst">if set to <c>true</c> move (the enumerator) to first element (which is used to build the tuple).</param>
        /// <param name="tuple">The tuple.</param>
        /// <returns>True if the tuple was created successfully, false otherwise</returns>
        public abstract bool CreateTuple(IEnumerator<T> e, bool moveToFirst, out object tuple);

        /// <summary>
        /// Gets the factory for IEnumerables containing the given type of items.
        /// </summary>
        /// <param name="itemTypes">The types of the elements in the lists the factories are for.</param>
        /// <returns>The correct factory for the given item type.</returns>
        public static TupleFactory<T> Create(Type[] itemTypes)
        {
            // Example: {int, string} with T of object builds TupleFactory<object, int, string>,
            // producing Tuple<int, string>.
            Type type = GetTupleFactoryType(itemTypes);
            return (TupleFactory<T>)Activator.CreateInstance(type);
        }
        
        /// <summary>
        /// Maps the number of element types to the factory generic of matching arity, with T always
        /// as the first type argument.
        /// </summary>
        private static Type GetTupleFactoryType(Type[] elementTypes)
        {
            Type tupleGenType;
            int len = elementTypes.Length;
            switch (len)
            {
                // At least one element type is required.
                case 0: throw new ArgumentException();
                case 1: tupleGenType = typeof(TupleFactory<,>); break;
                case 2: tupleGenType = typeof(TupleFactory<,,>); break;
                case 3: tupleGenType = typeof(TupleFactory<,,,>); break;
                case 4: tupleGenType = typeof(TupleFactory<,,,,>); break;
                case 5: tupleGenType = typeof(TupleFactory<,,,,,>); break;
                case 6: tupleGenType = typeof(TupleFactory<,,,,,,>); break;
                case 7: tupleGenType = typeof(TupleFactory<,,,,,,,>); break;
                // For eight or more types, the factory gets ten arguments: T, the first seven
                // types, the tuple type of the remainder, and the factory type for the remainder.
                default: tupleGenType = typeof(TupleFactory<,,,,,,,,,>); break;
            }

            List<Type> types = new List<Type>();
            types.Add(typeof(T));

            if (len < 8)
            {
                types.AddRange(elementTypes);
            }
            else
            {
                // Example: nine types give a remainder of two, which recurses to TupleFactory<T,
                // T8, T9>; Tuple<T8, T9> and that factory type become the last two arguments.
                // Longer lists nest the same way, seven at a time.
                types.AddRange(elementTypes.Take(7));
                Type[] remaining = elementTypes.Skip(7).ToArray();
                Type remainingType = GetTupleFactoryType(remaining);
                // An instance is created only to read its TupleType, so constructing the remainder
                // factory also runs its converter lookup.
                TupleFactory<T> instance = (TupleFactory<T>)Activator.CreateInstance(remainingType);
                types.Add(instance.TupleType);
                types.Add(remainingType);
            }

            return tupleGenType.MakeGenericType(types.ToArray());
        }
        
        /// <summary>
        /// Calls the abstract GetConverters from the base constructor, before any derived
        /// constructor body runs. Overrides must therefore not rely on derived instance state.
        /// </summary>
        protected TupleFactory()
        {
            m_converters = this.GetConverters();
            // A single missing converter disables the whole factory: CanConvert is false and every
            // create call returns false.
            m_canConvert = !m_converters.Any(c => c == null);
        }

        /// <summary>
        /// Gets a value indicating whether this instance can convert the list to the requested tuple
        /// </summary>
        /// <value><c>true</c> if this instance can convert; otherwise, <c>false</c>.</value>
        public virtual bool CanConvert
        {
            get { return m_canConvert; }
        }

        /// <summary>
        /// Converts the current item for slot index, first advancing when moveNext is true. Returns
        /// false only when the converter reports failure.
        /// </summary>
        protected bool Convert<TI>(IEnumerator<T> e, int index, bool moveNext, out TI value)
        {
            // Running out of items is not a failure: the slot gets default(TI). For example, five
            // items grouped in pairs end with (e, default).
            if (moveNext && !e.MoveNext())
            {
                value = default(TI);
                return true;
            }
            T current = e.Current;
            // The cast relies on the converter at index having been built for TI. GetConverters
            // must list converters in the same order as the tuple's type arguments.
            DynamicTypeConverter<T, TI> converter = (DynamicTypeConverter<T, TI>)m_converters[index];
            bool failed;
            value = converter.TryConvert(current, out failed);
            return !failed;
        }
    }

    /// <summary>
    /// Factory for IEnumerables with one generic parameter
    /// </summary>
    /// <typeparam name="T">The type of the elements of the IEnumerables to which this factory can create tuples from</typeparam>
    /// <typeparam name="T1">The type of the first elements of the tuples created.</typeparam>
    internal sealed class TupleFactory<T, T1> : TupleFactory<T>
    {
        public TupleFactory()
        {
        }

        protected override object[] GetConverters()
        {
            return new object[] { ConverterFactory.GetConverter<T, T1>() };
        }

        /// <summary>
        /// Gets the type of the tuple (super type) this factory represents.
        /// </summary>
        /// <value>The type of the tuple.</value>
        public override Type TupleType
        {
            get { return typeof(Tuple<T1>); }
        }
        
        /// <summary>
        /// Creates a sequence of tuples containing casts of the elements from the items list
        /// </summary>
        /// <param name="items">The IEnumerable of elements to convert.</param>
        /// <param name="tuples">the IEnumerable of Tuples</param>
        /// <returns>True if all tuples were created, false if some were unable to be converted.</returns>
        public override bool CreateTuples(IEnumerable<T> items, out object tuples)
        {
            bool canConvert = this.CanConvert;
            if (canConvert)
            {
                var list = new List<Tuple<T1>>();
                IEnumerator<T> e = items.GetEnumerator();
                // The loop advances to each group's first item, so CreateTuple is told not to move
                // again. Each call then consumes one item per slot.
                while (e.MoveNext())
                {
                    object tuple;
                    if (this.CreateTuple(e, false, out tuple))
                    {
                        Tuple<T1> typedTuple = (Tuple<T1>)tuple;
                        list.Add(typedTuple);
                    }
                    else
                    {
                        // One failed conversion discards everything built so far. The result is
                        // then null, never a partial list.
                        canConvert = false; 
                        break;
                    }
                }
                tuples = canConvert ? list.AsEnumerable() : null;
            }
            else
            {
                tuples = null;
            }
            return canConvert;
        }

        /// <summary>
        /// Creates the next tuple from the given item stored in e.
        /// </summary>
        /// <param name="e">The enumerator.</param>
        /// <param name="moveToFirst">if set to <c>true</c> move (the enumerator) to first element (which is used to build the tuple).</param>
        /// <param name="tuple">The tuple.</param>
        /// <returns>True if the tuple was created successfully, false otherwise</returns>
        public override bool CreateTuple(IEnumerator<T> e, bool moveToFirst, out object tuple)
        {
            tuple = null;
            bool canConvert = this.CanConvert;

            if (canConvert)
            {
                T1 t1;

                // With moveToFirst false, the item already under the enumerator is used. With
                // true, it advances first, and an exhausted sequence yields a default value.
                if (this.Convert(e, 0, moveToFirst, out t1))
                {
                    tuple = new Tuple<T1>(t1);
                }
                else
                {
                    canConvert = false;
                }
            }
            return canConvert;
        }


    }

    /// <summary>
    /// Factory for IEnumerables with two generic parameter
    /// </summary>
    /// <typeparam name="T">The type of the elements of the IEnumerables to which this factory can create tuples from</typeparam>
    /// <typeparam name="T1">The type of the first elements of the tuples created.</typeparam>
    /// <typeparam name="T2">The type of the second elements of the tuples created.</typeparam>
    internal sealed class TupleFactory<T, T1, T2> : TupleFactory<T>
    {
        public TupleFactory()
        {
        }

        protected override object[] GetConverters()
        {
            return new object[] { ConverterFactory.GetConverter<T, T1>(), ConverterFactory.GetConverter<T, T2>() };
        }

        /// <summary>
        /// Gets the type of the tuple (super type) this factory represents.
        /// </summary>
        /// <value>The type of the tuple.</value>
        public override Type TupleType
        {
            get { return typeof(Tuple<T1, T2>); }
        }

        /// <summary>
        /// Creates a sequence of tuples containing casts of the elements from the items list
        /// </summary>
        /// <param name="items">The IEnumerable of elements to convert.</param>
        /// <param name="tuples">the IEnumerable of Tuples</param>
        /// <returns>True if all tuples were created, false if some were unable to be converted.</returns>
        public override bool CreateTuples(IEnumerable<T> items, out object tuples)
        {
            bool canConvert = this.CanConvert;
            if (canConvert)
            {
                var list = new List<Tuple<T1, T2>>();
                IEnumerator<T> e = items.GetEnumerator();
                while (e.MoveNext())
                {
                    object tuple;
                    // false: the while condition already moved to this group's first item.
                    if (this.CreateTuple(e, false, out tuple))
                    {
                        Tuple<T1, T2> typedTuple = (Tuple<T1, T2>)tuple;
                        list.Add(typedTuple);
                    }
                    else
                    {
                        canConvert = false;
                        break;
                    }
                }
                // Example: items {a, b, c} give (a, b) and (c, default); a failed conversion
                // anywhere gives null.
                tuples = canConvert ? list.AsEnumerable() : null;
            }
            else
            {
                tuples = null;
            }
            return canConvert;
        }

        /// <summary>
        /// Creates the next tuple from the given item stored in e.
        /// </summary>
        /// <param name="e">The enumerator.</param>
        /// <param name="moveToFirst">if set to <c>true</c> move (the enumerator) to first element (which is used to build the tuple).</param>
        /// <param name="tuple">The tuple.</param>
        /// <returns>True if the tuple was created successfully, false otherwise</returns>
        public override bool CreateTuple(IEnumerator<T> e, bool moveToFirst, out object tuple)
        {
            tuple = null;
            bool canConvert = this.CanConvert;

            if (canConvert)
            {
                T1 t1;
                T2 t2;

                // The first slot honours moveToFirst and later slots always advance. && stops at
                // the first failure, leaving later slots unconsumed.
                if (this.Convert(e, 0, moveToFirst, out t1) &&
                    this.Convert(e, 1, true, out t2))
                {
                    tuple = new Tuple<T1, T2>(t1, t2);
                }
                else
                {
                    canConvert = false;
                }
            }

            return canConvert;
        }
    }

    
    /// <summary>
    /// Factory for IEnumerables with three generic parameter
    /// </summary>
    /// <typeparam name="T">The type of the elements of the IEnumerables to which this factory can create tuples from</typeparam>
    /// <typeparam name="T1">The type of the first elements of the tuples created.</typeparam>
    /// <typeparam name="T2">The type of the second elements of the tuples created.</typeparam>
    /// <typeparam name="T3">The type of the third elements of the tuples created.</typeparam>
    internal sealed class TupleFactory<T, T1, T2, T3> : TupleFactory<T>
    {
        public TupleFactory()
        {
        }

        protected override object[] GetConverters()
        {
            return new object[] { ConverterFactory.GetConverter<T, T1>(), ConverterFactory.GetConverter<T, T2>(), ConverterFactory.GetConverter<T, T3>() };
        }

        /// <summary>
        /// Gets the type of the tuple (super type) this factory represents.
        /// </summary>
        /// <value>The type of the tuple.</value>
        public override Type TupleType
        {
            get { return typeof(Tuple<T1, T2, T3>); }
        }

        /// <summary>
        /// Creates a sequence of tuples containing casts of the elements from the items list
        /// </summary>
        /// <param name="items">The IEnumerable of elements to convert.</param>
        /// <param name="tuples">the IEnumerable of Tuples</param>
        /// <returns>True if all tuples were created, false if some were unable to be converted.</returns>
        public override bool CreateTuples(IEnumerable<T> items, out object tuples)
        {
            bool canConvert = this.CanConvert;
            if (canConvert)
            {
                var list = new List<Tuple<T1, T2, T3>>();
                IEnumerator<T> e = items.GetEnumerator();
                while (e.MoveNext())
                {
                    object tuple;
                    // false: the loop condition has already positioned the enumerator on the
                    // group's first item.
                    if (this.CreateTuple(e, false, out tuple))
                    {
                        Tuple<T1, T2, T3> typedTuple = (Tuple<T1, T2, T3>)tuple;
                        list.Add(typedTuple);
                    }
                    else
                    {
                        canConvert = false;
                        break;
                    }
                }
                // A trailing group shorter than three is padded with defaults. Any conversion
                // failure yields null.
                tuples = canConvert ? list.AsEnumerable() : null;
            }
            else
            {
                tuples = null;
            }
            return canConvert;
        }

        /// <summary>
        /// Creates the next tuple from the given item stored in e.
        /// </summary>
        /// <param name="e">The enumerator.</param>
        /// <param name="moveToFirst">if set to <c>true</c> move (the enumerator) to first element (which is used to build the tuple).</param>
        /// <param name="tuple">The tuple.</param>
        /// <returns>True if the tuple was created successfully, false otherwise</returns>
        public override bool CreateTuple(IEnumerator<T> e, bool moveToFirst, out object tuple)
        {
            tuple = null;
            bool canConvert = this.CanConvert;

            if (canConvert)
            {
                T1 t1;
                T2 t2;
                T3 t3;

                // Three items are consumed per tuple. The evaluation order fixes which item goes
                // to which slot.
                if (this.Convert(e, 0, moveToFirst, out t1) && 
                    this.Convert(e, 1, true, out t2) &&
                    this.Convert(e, 2, true, out t3))
                {
                    tuple = new Tuple<T1, T2, T3>(t1, t2, t3);
                }
                else
                {
                    canConvert = false;
                }
            }

            return canConvert;
        }
    }

    
    /// <summary>
    /// Factory for IEnumerables with four generic parameter
    /// </summary>
    /// <typeparam name="T">The type of the elements of the IEnumerables to which this factory can create tuples from</typeparam>
    /// <typeparam name="T1">The type of the first elements of the tuples created.</typeparam>
    /// <typeparam name="T2">The type of the second elements of the tuples created.</typeparam>
    /// <typeparam name="T3">The type of the third elements of the tuples created.</typeparam>
    /// <typeparam name="T4">The type of the fourth elements of the tuples created.</typeparam>
    internal sealed class TupleFactory<T, T1, T2, T3, T4> : TupleFactory<T>
    {
        public TupleFactory()
        {
        }

        protected override object[] GetConverters()
        {
            return new object[] { 
                ConverterFactory.GetConverter<T, T1>(), ConverterFactory.GetConverter<T, T2>(),
                ConverterFactory.GetConverter<T, T3>(), ConverterFactory.GetConverter<T, T4>()
            };
        }

        /// <summary>
        /// Gets the type of the tuple (super type) this factory represents.
        /// </summary>
        /// <value>The type of the tuple.</value>
        public override Type TupleType
        {
            get { return typeof(Tuple<T1, T2, T3, T4>); }
        }

        /// <summary>
        /// Creates a sequence of tuples containing casts of the elements from the items list
        /// </summary>
        /// <param name="items">The IEnumerable of elements to convert.</param>
        /// <param name="tuples">the IEnumerable of Tuples</param>
        /// <returns>True if all tuples were created, false if some were unable to be converted.</returns>
        public override bool CreateTuples(IEnumerable<T> items, out object tuples)
        {
            bool canConvert = this.CanConvert;
            if (canConvert)
            {
                var list = new List<Tuple<T1, T2, T3, T4>>();
                IEnumerator<T> e = items.GetEnumerator();
                while (e.MoveNext())
                {
                    object tuple;
                    // false because the loop has already advanced to this group's first item.
                    if (this.CreateTuple(e, false, out tuple))
                    {
                        Tuple<T1, T2, T3, T4> typedTuple = (Tuple<T1, T2, T3, T4>)tuple;
                        list.Add(typedTuple);
                    }
                    else
                    {
                        canConvert = false;
                        break;
                    }
                }
                // Four items per tuple; a short final group is padded with defaults. A failure
                // yields null and a false return.
                tuples = canConvert ? list.AsEnumerable() : null;
            }
            else
            {
                tuples = null;
            }
            return canConvert;
        }

        /// <summary>
        /// Creates the next tuple from the given item stored in e.
        /// </summary>
        /// <param name="e">The enumerator.</param>
        /// <param name="moveToFirst">if set to <c>true</c> move (the enumerator) to first element (which is used to build the tuple).</param>
        /// <param name="tuple">The tuple.</param>
        /// <returns>True if the tuple was created successfully, false otherwise</returns>
        public override bool CreateTuple(IEnumerator<T> e, bool moveToFirst, out object tuple)
        {
            tuple = null;
            bool canConvert = this.CanConvert;

            if (canConvert)
            {
                T1 t1;
                T2 t2;
                T3 t3;
                T4 t4;

                // Evaluated left to right, so items map to slots in sequence order. Conversion
                // stops at the first failure.
                if (this.Convert(e, 0, moveToFirst, out t1) && 
                    this.Convert(e, 1, true, out t2) &&
                    this.Convert(e, 2, true, out t3) && 
                    this.Convert(e, 3, true, out t4))
                {
                    tuple = new Tuple<T1, T2, T3, T4>(t1, t2, t3, t4);
                }
                else
                {
                    canConvert = false;
                }
            }

            return canConvert;
        }
    }

    
    /// <summary>
    /// Factory for IEnumerables with five generic parameter
    /// </summary>
    /// <typeparam name="T">The type of the elements of the IEnumerables to which this factory can create tuples from</typeparam>
    /// <typeparam name="T1">The type of the first elements of the tuples created.</typeparam>
    /// <typeparam name="T2">The type of the second elements of the tuples created.</typeparam>
    /// <typeparam name="T3">The type of the third elements of the tuples created.</typeparam>
    /// <typeparam name="T4">The type of the fourth elements of the tuples created.</typeparam>
    /// <typeparam name="T5">The type of the fifth elements of the tuples created.</typeparam>
    internal sealed class TupleFactory<T, T1, T2, T3, T4, T5> : TupleFactory<T>
    {
        public TupleFactory()
        {
        }

        protected override object[] GetConverters()
        {
            return new object[] { 
                ConverterFactory.GetConverter<T, T1>(), ConverterFactory.GetConverter<T, T2>(),
                ConverterFactory.GetConverter<T, T3>(), ConverterFactory.GetConverter<T, T4>(),
                ConverterFactory.GetConverter<T, T5>()
            };
        }

        /// <summary>
        /// Gets the type of the tuple (super type) this factory represents.
        /// </summary>
        /// <value>The type of the tuple.</value>
        public override Type TupleType
        {
            get { return typeof(Tuple<T1, T2, T3, T4, T5>); }
        }

        /// <summary>
        /// Creates a sequence of tuples containing casts of the elements from the items list
        /// </summary>
        /// <param name="items">The IEnumerable of elements to convert.</param>
        /// <param name="tuples">the IEnumerable of Tuples</param>
        /// <returns>True if all tuples were created, false if some were unable to be converted.</returns>
        public override bool CreateTuples(IEnumerable<T> items, out object tuples)
        {
            bool canConvert = this.CanConvert;
            if (canConvert)
            {
                var list = new List<Tuple<T1, T2, T3, T4, T5>>();
                IEnumerator<T> e = items.GetEnumerator();
                while (e.MoveNext())
                {
                    object tuple;
                    // false because the loop has already advanced to this group's first item.
                    if (this.CreateTuple(e, false, out tuple))
                    {
                        Tuple<T1, T2, T3, T4, T5> typedTuple = (Tuple<T1, T2, T3, T4, T5>)tuple;
                        list.Add(typedTuple);
                    }
                    else
                    {
                        canConvert = false;
                        break;
                    }
                }
                // Five items per tuple; a short final group is padded with defaults, and any
                // failure yields null.
                tuples = canConvert ? list.AsEnumerable() : null;
            }
            else
            {
                tuples = null;
            }
            return canConvert;
        }

        /// <summary>
        /// Creates the next tuple from the given item stored in e.
        /// </summary>
        /// <param name="e">The enumerator.</param>
        /// <param name="moveToFirst">if set to <c>true</c> move (the enumerator) to first element (which is used to build the tuple).</param>
        /// <param name="tuple">The tuple.</param>
        /// <returns>True if the tuple was created successfully, false otherwise</returns>
        public override bool CreateTuple(IEnumerator<T> e, bool moveToFirst, out object tuple)
        {
            tuple = null;
            bool canConvert = this.CanConvert;

            if (canConvert)
            {
                T1 t1;
                T2 t2;
                T3 t3;
                T4 t4;
                T5 t5;

                // Slot order follows sequence order; only the first slot may skip advancing.
                if (this.Convert(e, 0, moveToFirst, out t1) && 
                    this.Convert(e, 1, true, out t2) &&
                    this.Convert(e, 2, true, out t3) && 
                    this.Convert(e, 3, true, out t4) &&
                    this.Convert(e, 4, true, out t5))
                {
                    tuple = new Tuple<T1, T2, T3, T4, T5>(t1, t2, t3, t4, t5);
                }
                else
                {
                    canConvert = false;
                }
            }

            return canConvert;
        }
    }

    /// <summary>
    /// Factory for IEnumerables with six generic parameter
    /// </summary>
    /// <typeparam name="T">The type of the elements of the IEnumerables to which this factory can create tuples from</typeparam>
    /// <typeparam name="T1">The type of the first elements of the tuples created.</typeparam>
    /// <typeparam name="T2">The type of the second elements of the tuples created.</typeparam>
    /// <typeparam name="T3">The type of the third elements of the tuples created.</typeparam>
    /// <typeparam name="T4">The type of the fourth elements of the tuples created.</typeparam>
    /// <typeparam name="T5">The type of the fifth elements of the tuples created.</typeparam>
    /// <typeparam name="T6">The type of the sixth elements of the tuples created.</typeparam>
    internal sealed class TupleFactory<T, T1, T2, T3, T4, T5, T6> : TupleFactory<T>
    {
        public TupleFactory()
        {
        }

        protected override object[] GetConverters()
        {
            return new object[] { 
                ConverterFactory.GetConverter<T, T1>(), ConverterFactory.GetConverter<T, T2>(),
                ConverterFactory.GetConverter<T, T3>(), ConverterFactory.GetConverter<T, T4>(),
                ConverterFactory.GetConverter<T, T5>(), ConverterFactory.GetConverter<T, T6>()
            };
        }

        /// <summary>
        /// Gets the type of the tuple (super type) this factory represents.
        /// </summary>
        /// <value>The type of the tuple.</value>
        public override Type TupleType
        {
            get { return typeof(Tuple<T1, T2, T3, T4, T5, T6>); }
        }


        /// <summary>
        /// Creates a sequence of tuples containing casts of the elements from the items list
        /// </summary>
        /// <param name="items">The IEnumerable of elements to convert.</param>
        /// <param name="tuples">the IEnumerable of Tuples</param>
        /// <returns>True if all tuples were created, false if some were unable to be converted.</returns>
        public override bool CreateTuples(IEnumerable<T> items, out object tuples)
        {
            bool canConvert = this.CanConvert;
            if (canConvert)
            {
                var list = new List<Tuple<T1, T2, T3, T4, T5, T6>>();
                IEnumerator<T> e = items.GetEnumerator();
                while (e.MoveNext())
                {
                    object tuple;
                    // false because the loop has already advanced to this group's first item.
                    if (this.CreateTuple(e, false, out tuple))
                    {
                        Tuple<T1, T2, T3, T4, T5, T6> typedTuple = (Tuple<T1, T2, T3, T4, T5, T6>)tuple;
                        list.Add(typedTuple);
                    }
                    else
                    {
                        canConvert = false;
                        break;
                    }
                }
                // Six items per tuple; a short final group is padded with defaults, and any
                // failure yields null.
                tuples = canConvert ? list.AsEnumerable() : null;
            }
            else
            {
                tuples = null;
            }
            return canConvert;
        }

        /// <summary>
        /// Creates the next tuple from the given item stored in e.
        /// </summary>
        /// <param name="e">The enumerator.</param>
        /// <param name="moveToFirst">if set to <c>true</c> move (the enumerator) to first element (which is used to build the tuple).</param>
        /// <param name="tuple">The tuple.</param>
        /// <returns>True if the tuple was created successfully, false otherwise</returns>
        public override bool CreateTuple(IEnumerator<T> e, bool moveToFirst, out object tuple)
        {
            tuple = null;
            bool canConvert = this.CanConvert;

            if (canConvert)
            {
                T1 t1;
                T2 t2;
                T3 t3;
                T4 t4;
                T5 t5;
                T6 t6;

                // Six consecutive items feed the six slots in order. The first failing conversion
                // ends the attempt.
                if (this.Convert(e, 0, moveToFirst, out t1) && 
                    this.Convert(e, 1, true, out t2) &&
                    this.Convert(e, 2, true,  out t3) && 
                    this.Convert(e, 3, true, out t4) &&
                    this.Convert(e, 4, true, out t5) &&
                    this.Convert(e, 5, true, out t6))
                {
                    tuple = new Tuple<T1, T2, T3, T4, T5, T6>(t1, t2, t3, t4, t5, t6);
                }
                else
                {
                    canConvert = false;
                }
            }

            return canConvert;
        }
    }
    
    /// <summary>
    /// Factory for IEnumerables with seven generic parameter
    /// </summary>
    /// <typeparam name="T">The type of the elements of the IEnumerables to which this factory can create tuples from</typeparam>
    /// <typeparam name="T1">The type of the first elements of the tuples created.</typeparam>
    /// <typeparam name="T2">The type of the second elements of the tuples created.</typeparam>
    /// <typeparam name="T3">The type of the third elements of the tuples created.</typeparam>
    /// <typeparam name="T4">The type of the fourth elements of the tuples created.</typeparam>
    /// <typeparam name="T5">The type of the fifth elements of the tuples created.</typeparam>
    /// <typeparam name="T6">The type of the sixth elements of the tuples created.</typeparam>
    /// <typeparam name="T7">The type of the seventh elements of the tuples created.</typeparam>
    internal sealed class TupleFactory<T, T1, T2, T3, T4, T5, T6, T7> : TupleFactory<T>
    {
        /// <summary>
        /// Largest factory that builds a flat tuple. Longer type lists are handled by the
        /// ten-argument factory chosen in GetTupleFactoryType.
        /// </summary>
        public TupleFactory()
        {
        }

        protected override object[] GetConverters()
        {
            return new object[] { 
                ConverterFactory.GetConverter<T, T1>(), ConverterFactory.GetConverter<T, T2>(),
                ConverterFactory.GetConverter<T, T3>(), ConverterFactory.GetConverter<T, T4>(),
                ConverterFactory.GetConverter<T, T5>(), ConverterFactory.GetConverter<T, T6>(),
                ConverterFactory.GetConverter<T, T7>()
            };
        }

        /// <summary>
        /// Gets the type of the tuple (super type) this factory represents.
        /// </summary>
        /// <value>The type of the tuple.</value>
        public override Type TupleType
        {
            get { return typeof(Tuple<T1, T2, T3, T4, T5, T6, T7>); }
        }

        /// <summary>
        /// Creates a sequence of tuples containing casts of the elements from the items list
        /// </summary>
        /// <param name="items">The IEnumerable of elements to convert.</param>
        /// <param name="tuples">the IEnumerable of Tuples</param>
        /// <returns>True if all tuples were created, false if some were unable to be converted.</returns>
        public override bool CreateTuples(IEnumerable<T> items, out object tuples)
        {
            bool canConvert = this.CanConvert;
            if (canConvert)
            {
                var list = new List<Tuple<T1, T2, T3, T4, T5, T6, T7>>();
                IEnumerator<T> e = items.GetEnumerator();
                while (e.MoveNext())
                {
                    object tuple;
                    // false because the loop has already advanced to this group's first item.
                    if (this.CreateTuple(e, false, out tuple))
                    {
                        Tuple<T1, T2, T3, T4, T5, T6, T7> typedTuple = (Tuple<T1, T2, T3, T4, T5, T6, T7>)tuple;
                        list.Add(typedTuple);
                    }
                    else
                    {
                        canConvert = false;
                        break;
                    }
                }
                // Seven items per tuple; a short final group is padded with defaults, and any
                // failure yields null.
                tuples = canConvert ? list.AsEnumerable() : null;
            }
            else
            {
                tuples = null;
            }
            return canConvert;
        }

        /// <summary>
        /// Creates the next tuple from the given item stored in e.
        /// </summary>
        /// <param name="e">The enumerator.</param>
        /// <param name="moveToFirst">if set to <c>true</c> move (the enumerator) to first element (which is used to build the tuple).</param>
        /// <param name="tuple">The tuple.</param>
        /// <returns>True if the tuple was created successfully, false otherwise</returns>
        public override bool CreateTuple(IEnumerator<T> e, bool moveToFirst, out object tuple)
        {
            tuple = null;
            bool canConvert = this.CanConvert;

            if (canConvert)
            {
                T1 t1;
                T2 t2;
                T3 t3;
                T4 t4;
                T5 t5;
                T6 t6;
                T7 t7;

                // Seven consecutive items fill the seven slots in order, stopping at the first
                // failed conversion.
                if (this.Convert(e, 0, moveToFirst, out t1) && 
                    this.Convert(e, 1, true, out t2) &&
                    this.Convert(e, 2, true, out t3) && 
                    this.Convert(e, 3, true, out t4) &&
                    this.Convert(e, 4, true, out t5) && 
                    this.Convert(e, 5, true, out t6) &&
                    this.Convert(e, 6, true, out t7))
                {
                    tuple = new Tuple<T1, T2, T3, T4, T5, T6, T7>(t1, t2, t3, t4, t5, t6, t7);
                }
                else
                {
                    canConvert = false;
                }
            }

            return canConvert;
        }
    }
}
