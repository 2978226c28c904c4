/*
 * A plain collection of T: its items plus add, remove and clear.
 */
using System.Collections.Generic;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ITypeSource<T>
    {
        System.Collections.Generic.ICollection<T> Items {get;}
        void Add(T item);
        void Remove(T item);
        void Clear();
    }
}
