/*
 * Keeps registered adapters in an ObjectRegister under Int32 identifiers, handing out the
 * identifier from Register and resolving it later by type. Try lookups return null on a miss,
 * while Get lookups route through CheckExists and throw InvalidOperationException instead.
 */
using System;


namespace DALLETRA.FrameworkAdapter
{
   internal sealed class AdapterCache
   {
      private ObjectRegister m_register;


      public AdapterCache()
      {
         m_register = new ObjectRegister();
      }


      public Int32 Register(Object obj)
      {
         return m_register.Register(obj);
      }


      public OneTimeExecutionAdapter TryGetRegisteredOneTimeExecutionAdapter(Int32 id)
      {
         // The as cast yields null when the stored item has another type, so a
         // RepeatedInvocationAdapter under this id looks the same as an absent entry.
         return m_register.TryGetRegisteredItem(id) as OneTimeExecutionAdapter;
      }


      public OneTimeExecutionAdapter GetRegisteredOneTimeExecutionAdapter(Int32 id)
      {
         OneTimeExecutionAdapter adapter = TryGetRegisteredOneTimeExecutionAdapter(id);
         CheckExists (adapter, id);
         return adapter;
      }


      public RepeatedInvocationAdapter TryGetRegisteredRepeatedInvocationAdapter(Int32 id)
      {
         return m_register.TryGetRegisteredItem(id) as RepeatedInvocationAdapter;
      }


      public RepeatedInvocationAdapter GetRegisteredRepeatedInvocationAdapter(Int32 id)
      {
         RepeatedInvocationAdapter adapter = TryGetRegisteredRepeatedInvocationAdapter(id);
         CheckExists (adapter, id);
         return adapter;
      }


      public Object GetRegisteredItem(Int32 id)
      {
         Object obj = m_register.TryGetRegisteredItem(id);
         CheckExists (obj, id);
         return obj;
      }


      /// <summary>
      /// T is inferred from the argument's static type, so the message names the declared type;
      /// from GetRegisteredItem it reads 'Object', not the stored item's type.
      /// </summary>
      private void CheckExists<T>(T obj, Int32 id)
      {
         if (obj == null)
         {
            throw new InvalidOperationException (
               String.Format ("No adapter of type '{0}' has been registered with an identifier equal to {1}.",
                              typeof (T).Name,
                              id));
         }
      }


      public void DeregisterAdapter(Int32 id)
      {
         m_register.DeregisterItem(id);
      }


      public void DiscardContainedAdapters()
      {
         m_register.DiscardAllRegisteredItems();
      }
   }
}
