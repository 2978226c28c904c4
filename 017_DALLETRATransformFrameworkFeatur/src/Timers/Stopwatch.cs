/*
 * Measures elapsed time across start and stop cycles and reports it on the Time socket. Start
 * records the current time and marks the feature busy. Lap reports the running total without
 * stopping. Stop folds the current interval into the stored total and reports it. Reset zeroes the
 * total, and the Busy flag decides whether Start, Lap and Stop do anything.
 */
using System;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Timers
{
	[Serializable]
	[FeatureConnectorDescription("Stop", typeof(TextResources), Constants.FCD_Stopwatch_Stop)]
	[Feature(ResourceType = typeof (TextResources), UserFacing = true, TemplateNameKey = Constants.Template_Stopwatch, DescriptionKey = Constants.Description_Stopwatch)]
	[FeatureConnectorDescription("Lap", typeof(TextResources), Constants.FCD_Stopwatch_Lap)]
	[FeatureConnectorDescription("Start", typeof(TextResources), Constants.FCD_Stopwatch_Start)]
	[FeatureCategory(typeof (TextResources), Constants.Category_Timers)]
	[FeatureConnectorDescription("Time", typeof(TextResources), Constants.FCD_Stopwatch_Time)]
	[FeatureConnectorDescription("Reset", typeof(TextResources), Constants.FCD_Stopwatch_Reset)]
	public class Stopwatch : AbortableConnectorHost
	{
		public Stopwatch() { }
		public Stopwatch(string name) : base(name) { }

		[NonSerialized] private ISocket m_timeSocket; // cached copy of output socket reference
		[NonSerialized] private TimeSpan m_elapsed; // cumulative time elapsed if started/stopped
		[NonSerialized] private DateTime m_start; // time of last start

		protected override void Instantiate()
		{
			base.Instantiate();
			 // in case this feature was loaded
			Reset();
		}
		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			
			AddPlug("Reset", Reset, Inclusions.Execution);
			AddPlug(Constants.PlugName_Start, Start);
			AddPlug(Constants.PlugName_Lap, Lap);
			AddPlug(Constants.PlugName_Stop, Stop);
		}
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			
			AddSocket<TimeSpan>(Constants.SocketName_Time);
		}

		protected ISocket TimeSocket
		{
			get
			{
				if (m_timeSocket == null)
					m_timeSocket = GetSocketByName(Constants.SocketName_Time);
				return m_timeSocket;
			}
		}

		protected override void SetEnabled(bool value, bool broadcastChange)
		{
			bool oldValue = Enabled;
			base.SetEnabled(value, broadcastChange);
			// Disabling a running stopwatch banks the elapsed time without announcing it, so a
			// later Start resumes from that total.
			if (oldValue && !value && Busy)
				StopTiming();
		}

		public override void Reset()
		{
			base.Reset();
			m_elapsed = default(TimeSpan);
			// Restarting the clock here means a Reset while busy keeps timing from zero rather
			// than counting the time before the reset.
			SetStartTime();
		}

		protected virtual void Start()
		{
			// A second Start while busy is ignored, so the original start time is kept.
			if (!Busy)
			{
				Busy = true;
				SetStartTime();
			}
		}
		private void SetStartTime()
		{
			m_start = DateTime.Now;
		}

		protected virtual void Lap()
		{
			if (Busy)
			{
				TimeSpan elapsed = GetElapsedTime();
				AnnounceTime(elapsed);
			}
		}

		protected virtual void Stop()
		{
			if (Busy)
			{
				StopTiming();
				// Without a Reset between runs the totals add up: Start at 0 s and Stop at 5 s
				// reports 5 s; then Start at 10 s and Lap at 12 s reports 7 s.
				AnnounceTime(m_elapsed);
			}
		}

		private void StopTiming()
		{
			Busy = false;
			m_elapsed = GetElapsedTime();
		}

		private void AnnounceTime(TimeSpan time)
		{
			TriggerSocket(TimeSocket, time);
		}

		private TimeSpan GetElapsedTime()
		{
			TimeSpan interval = DateTime.Now.Subtract(m_start);
			return m_elapsed.Add(interval);
		}
	}
} 
