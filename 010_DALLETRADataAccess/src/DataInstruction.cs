/*
 * Builds descriptions of a single Fill or Update step for a data request through static factories,
 * because the private constructor allows no other way to create one. Every property has a private
 * setter, so none can be reassigned once the instance exists. Each factory assigns Name through
 * its setter, so every instruction passes that setter's null check.
 */
using System;
using DALLETRA.Common;

namespace DALLETRA.DataAccess
{
  public sealed class DataInstruction : IDataInstruction
  {
    private string m_name;

    private DataInstruction()
    {
    }

    #region Public Static Method(s)

    public static IDataInstruction CreateFillInstruction(
      string name, string[] tableNames, object[] paramValues = null )
    {
      // A null or empty array is rejected before any instance exists, but paramValues may stay
      // null, as for a fill whose query takes no parameters.
      if ( null == tableNames || 0 == tableNames.Length )
        throw new InvalidOperationException( "At least one table name must be supplied." );

      var instruction = new DataInstruction()
        {
          Name = name,
          Action = DataAction.Fill,
          TableNames = tableNames,
          SelectParameterValues = paramValues,
        };

      return instruction;
    }

    public static IDataInstruction CreateUpdateInstruction( string name, string tableName )
    {
      // The single name is wrapped into a one-element TableNames array, so "orders" becomes {
      // "orders" }.
      ArgumentValidator.CheckForNullReference( tableName, "tableName" );

      var instruction = new DataInstruction()
        {
          Name = name,
          Action = DataAction.Update,
          TableNames = new string[] { tableName },
        };

      return instruction;
    }

    /// <summary>
    /// This overload sets no table names, so TableNames stays null, and any of the three parameter
    /// arrays may also be null.
    /// </summary>
    public static IDataInstruction CreateUpdateInstruction( string name,
      object[] insertParamValues, object[] updateParamValues, object[] deleteParamValues )
    {
      var instruction = new DataInstruction()
        {
          Name = name,
          Action = DataAction.Update,
          InsertParameterValues = insertParamValues,
          UpdateParameterValues = updateParamValues,
          DeleteParameterValues = deleteParamValues,
        };

      return instruction;
    }

    #endregion

    #region IDataInstruction Members

    public string Name
    {
      get
      {
        return this.m_name;
      }

      private set
      {
        ArgumentValidator.CheckForNullReference( value, "value" );
        this.m_name = value;
      }
    }

    public DataAction Action
    {
      get;
      private set;
    }

    public string[] TableNames
    {
      get;
      private set;
    }

    public object[] SelectParameterValues
    {
      get;
      private set;
    }

    public object[] InsertParameterValues
    {
      get;
      private set;
    }

    public object[] UpdateParameterValues
    {
      get;
      private set;
    }

    public object[] DeleteParameterValues
    {
      get;
      private set;
    }

    #endregion
  }
}
