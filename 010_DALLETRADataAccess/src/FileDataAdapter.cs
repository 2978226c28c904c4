/*
 * Abstract DataAdapter base that adds a file path, a fill over several tables, a single-table
 * update, and explicit commit and rollback, all left to subclasses.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DALLETRA.DataAccess
{
  public abstract class FileDataAdapter : DataAdapter
  {
    // For DataAdapter subclasses to call.
    protected FileDataAdapter()
    {
    }

    #region Public method(s)

    public abstract int Fill( DataSet dataSet, String[] tableNames, Object[] paramValues );

    public abstract int Update( DataSet dataSet, String tableName );

    public abstract void Commit();

    public abstract void Rollback();

    public string FilePath
    {
      get;
      private set;
    }

    /// <summary>
    /// FilePath is assigned only here, so an override that skips the base call leaves it unchanged.
    /// </summary>
    public virtual void SetFilePath( string path )
    {
      this.FilePath = path;
      return;
    }

    #endregion
  }
}
