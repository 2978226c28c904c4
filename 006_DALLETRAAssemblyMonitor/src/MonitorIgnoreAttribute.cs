using System;

namespace DALLETRA.AssemblyMonitor
{
  /// <summary>
  /// When defined, the AssemblyMonitor will ignore all subscriber messages related to this assembly.
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Assembly,
    Inherited = false, AllowMultiple = false)]
  [Serializable]
  public sealed class MonitorIgnoreAttribute : Attribute
  {
  }
}
