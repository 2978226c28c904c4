/*
 * Specializes TimerBase into a timer with a single interval input and a single output. It supplies
 * the interval plug name "Interval", a default interval of 1000, and an output socket named
 * "Fired". Firing sends no value on that socket.
 */
using System.ComponentModel;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Timers
{
  /// <summary>
  ///  A simple timer that triggers its single output after its interval has elapsed, with no options to reset or restart.
  /// </summary>
  [Feature(ResourceType = typeof(TextResources), DescriptionKey = "Description_Clock",
    TemplateNameKey = "Template_Clock", UserFacing = true), FeatureConnectorDescription("Interval", typeof(TextResources),
    "FCD_Clock_Interval"), FeatureConnectorDescription("Fired", typeof(TextResources), "FCD_Clock_Fired")]
  [System.Serializable]
  public class Clock : TimerBase
  {
    public Clock()
      : base()
    {
    }

    public Clock(string name)
      : base(name)
    {
    }

    /// <summary>
    /// Hides the base property only to attach designer metadata. Storage stays in TimerBase, and
    /// DefaultValue(1000) matches GetDefaultInterval.
    /// </summary>
    [DefaultValue(1000), LocalizedDescription(typeof(TextResources), "LD_Clock_Interval")]
    public new double Interval
    {
      get { return base.Interval; }
      set { base.Interval = value; }
    }

    protected override void SetInterval(double interval)
    {
      // Routes the plug input through the public property, so it follows the same path as a
      // designer edit.
      Interval = interval;
    }

    protected override double GetDefaultInterval()
    {
      return 1000.0;
    }

    protected override string GetIntervalPlugName()
    {
      return "Interval";
    }

    protected override ISocket GetOutputSocket()
    {
      // Builds a new socket through the connector factory rather than looking one up by name.
      return FactoryProvider.GetConnectorFactory().CreateSocket("Fired");
    }

    protected override void TriggerOutputSocket()
    {
      TriggerSocket(OutputSocket);
    }
  }
}
