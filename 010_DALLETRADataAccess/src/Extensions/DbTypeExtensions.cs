using System;
using System.Data;

namespace DALLETRA.DataAccess.Extensions
{
  /// <summary>
  /// Maps the DbType of a configured parameter to the CLR type its values take.
  /// </summary>
  public static class DbTypeExtensions
  {
    /// <summary>
    /// Several DbTypes share one CLR type. ANSI, fixed-length and Xml all give string; Currency and
    /// VarNumeric give decimal; Date and DateTime2 give DateTime.
    /// </summary>
    public static Type Convert( this DbType dbType )
    {
      switch ( dbType )
      {
        case DbType.AnsiString:
        case DbType.AnsiStringFixedLength:
        case DbType.String:
        case DbType.StringFixedLength:
        case DbType.Xml:
          return typeof( string );
        case DbType.Binary:
          return typeof( byte[] );
        case DbType.Byte:
          return typeof( byte );
        case DbType.Boolean:
          return typeof( bool );
        case DbType.Currency:
        case DbType.Decimal:
        case DbType.VarNumeric:
          return typeof( decimal );
        // Date has no date-only CLR counterpart here and maps to DateTime like the others.
        case DbType.Date:
        case DbType.DateTime:
        case DbType.DateTime2:
          return typeof( DateTime );
        case DbType.DateTimeOffset:
          return typeof( DateTimeOffset );
        case DbType.Double:
          return typeof( double );
        case DbType.Guid:
          return typeof( Guid );
        case DbType.Int16:
          return typeof( short );
        case DbType.Int32:
          return typeof( int );
        case DbType.Int64:
          return typeof( long );
        case DbType.SByte:
          return typeof( sbyte );
        case DbType.Single:
          return typeof( float );
        // Time maps to TimeSpan, the time of day as a span since midnight.
        case DbType.Time:
          return typeof( TimeSpan );
        case DbType.UInt16:
          return typeof( ushort );
        case DbType.UInt32:
          return typeof( uint );
        case DbType.UInt64:
          return typeof( ulong );
        // Object and any value not listed above, including a number outside the enum, give object
        // instead of throwing.
        default:
          // DbType.Object
          return typeof( object );
      }
    }
  }
}
