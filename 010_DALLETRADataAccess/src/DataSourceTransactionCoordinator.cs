/*
 * Keeps one open connection and transaction per Database, so that all actions run against the same
 * database share a single transaction. Callers pass work through PerformWithinTransaction, then
 * call Complete to commit. Dispose rolls back whatever is still held. Both paths run through the
 * private Complete overload, which empties the map. After Complete has run to the end, Dispose
 * therefore has nothing left to roll back.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DALLETRA.DataAccess
{
  internal sealed class DataSourceTransactionCoordinator : IDisposable
  {
    /// <summary>
    /// An entry is created when its database is first used, and it is removed as it is committed or
    /// rolled back.
    /// </summary>
    private Dictionary< Database, ConnectionTransaction > m_transactions = new Dictionary< Database, ConnectionTransaction >();

    #region Private Class(es)

    private sealed class ConnectionTransaction : IDisposable
    {
      public DbConnection Connection;
      public DbTransaction Transaction;

      /// <summary>
      /// The connection is opened before the transaction starts, because BeginTransaction needs an
      /// open connection.
      /// </summary>
      public ConnectionTransaction( Database database )
      {
        var connection = database.CreateConnection();
        connection.Open();

        this.Connection = connection;
        this.Transaction = connection.BeginTransaction();
      }

      #region IDisposable Members

      public void Dispose()
      {
        this.Connection.Dispose();
      }

      #endregion
    }

    #endregion

    #region Private Delegate Instance(s)

    private static Action< DbTransaction > CommitTransaction = t => t.Commit();
    private static Action< DbTransaction > RollbackTransaction = t => t.Rollback();

    #endregion

    #region Public Method(s)

    public void PerformWithinTransaction( Database database, Action< DbTransaction > action )
    {
      DbTransaction transaction = GetTransaction( database );

      action( transaction );
      return;
    }

    /// <summary>
    /// The first call for a database opens its connection, and later calls return the same
    /// transaction. For example, three actions on one database share one commit.
    /// </summary>
    private DbTransaction GetTransaction( Database database )
    {
      ConnectionTransaction connectionTransaction;

      if ( ! this.m_transactions.TryGetValue( database, out connectionTransaction ) )
      {
        connectionTransaction = new ConnectionTransaction( database );
        this.m_transactions[ database ] = connectionTransaction;
      }

      return connectionTransaction.Transaction;
    }

    public void Complete()
    {
      this.Complete( CommitTransaction );
      return;
    }

    private void Rollback()
    {
      this.Complete( RollbackTransaction );
      return;
    }

    /// <summary>
    /// Each connection is disposed even if its commit or rollback throws. Each entry leaves the
    /// map before it is acted on, so an exception leaves only the later entries for Dispose.
    /// </summary>
    private void Complete( Action< DbTransaction > action )
    {
      // The loop enumerates a copy, because removing entries from the dictionary while enumerating
      // it directly would throw.
      foreach ( var entry in new List< KeyValuePair< Database, ConnectionTransaction > >( this.m_transactions ) )
      {
        var connectionTransaction = entry.Value;
        this.m_transactions.Remove( entry.Key );
        try
        {
          action( connectionTransaction.Transaction );
        }
        finally
        {
          connectionTransaction.Dispose();
        }
      }

      this.m_transactions.Clear();
      return;
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// If Complete was never called, or threw partway through, the transactions still held are
    /// rolled back here.
    /// </summary>
    public void Dispose()
    {
      this.Rollback();
      return;
    }

    #endregion
  }
}
