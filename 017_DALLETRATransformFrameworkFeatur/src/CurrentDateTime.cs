/*
 * Sends the current local date, or the date and time, out of one DateTime socket. GetToday sends
 * DateTime.Today, which is midnight of the current day. GetNow sends DateTime.Now, which includes
 * the time of day. The socket reference is cached after its first lookup by name.
 */
using System;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features
{
  /// <summary>
  /// Retrieves the current date or datetime.
  /// </summary>
  [Feature(DescriptionKey = "Description_CurrentDateTime", ResourceType = typeof(TextResources), TemplateNameKey =
    "Template_CurrentDateTime", UserFacing = true), FeatureConnectorDescription("GetToday", typeof(TextResources),
    "FCD_CurrentDateTime_GetToday"), FeatureConnectorDescription("GetNow", typeof(TextResources),
    "FCD_CurrentDateTime_GetNow"), FeatureConnectorDescription("Output", typeof(TextResources),
    "FCD_CurrentDateTime_Output")]
  [Serializable]
  public class CurrentDateTime : ConnectorHost
  {
    /// <summary>
    /// Non-serialized, so it is null after deserialization and OutputSocket looks it up again.
    /// </summary>
    [NonSerialized]
    private ISocket m_outputSocket;

    public CurrentDateTime()
      : base()
    {
    }

    public CurrentDateTime(string name)
      : base(name)
    {
    }

    protected override void AddDefaultPlugs()
    {
      base.AddDefaultPlugs();
      AddPlug("GetToday", GetToday);
      AddPlug("GetNow", GetNow);
    }

    protected override void AddDefaultSockets()
    {
      base.AddDefaultSockets();
      AddSocket<DateTime>("Output");
    }

    protected ISocket OutputSocket
    {
      get
      {
        if (m_outputSocket == null)
        {
          m_outputSocket = GetSocketByName("Output");
        }

        return m_outputSocket;
      }
    }

    protected virtual void GetToday()
    {
      // The time part is always 00:00:00, so two calls on the same day emit equal values.
      Output(DateTime.Today);
    }

    protected virtual void GetNow()
    {
      Output(DateTime.Now);
    }

    /// <summary>
    /// Both plugs share this path, so the socket lookup and trigger exist in one place.
    /// </summary>
    private void Output(DateTime dateTime)
    {
      TriggerSocket(OutputSocket, dateTime);
    }
  }
}
