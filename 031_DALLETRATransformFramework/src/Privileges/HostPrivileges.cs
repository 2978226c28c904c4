/*
 * Limits how many sessions each identity may hold at once across the process. A static table maps
 * identity names to a counting token holding that identity's privileges; RequestStartSession
 * fetches privileges on first use and counts up, EndSession counts down and drops the token at
 * zero, so privileges are fetched again for the next session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ServiceModel;

using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Privileges
{
	[Serializable]
	public sealed class HostPrivileges
	{
		private sealed class IdentitySessionToken
		{
			private object m_lockObj = new object();

			private HostPrivileges m_privileges;
			private int m_sessionCount;

			public IdentitySessionToken(HostPrivileges privileges)
			{
				Privileges = privileges;
			}

			public HostPrivileges Privileges
			{
				get
				{
					return m_privileges;
				}
				private set
				{
					ArgumentValidator.CheckForNullReference(value, "value");

					m_privileges = value;
				}
			}

			public int SessionCount
			{
				get
				{
					return m_sessionCount;
				}
			}

			public bool IncrementCount()
			{
				lock (m_lockObj)
				{
					// With a limit of 2, the first two requests raise the count to 1 and 2 and the
					// third is refused.
					var success = (m_sessionCount < m_privileges.ConcurrentSessionLimit);
					if (success)
					{
						m_sessionCount++;
					}
					return success;
				}
			}

			public void DecrementCount()
			{
				lock (m_lockObj)
				{
					// The count never drops below zero, so extra EndSession calls leave it at
					// zero.
					if (m_sessionCount > 0)
					{
						m_sessionCount--;
					}
				}
			}
		}

		private static Dictionary<string, IdentitySessionToken> s_identitySessions = new Dictionary<string, IdentitySessionToken>();

		private int m_concurrentSessionLimit;

		public HostPrivileges()
		{
		}

		public int ConcurrentSessionLimit
		{
			get
			{
				return m_concurrentSessionLimit;
			}
			set
			{
				ArgumentValidator.CheckForIndexOutOfRange(value, 0, "value");

				m_concurrentSessionLimit = value;
			}
		}

		public static bool RequestStartSession(string identityName)
		{
			IdentitySessionToken token;

			lock (s_identitySessions)
			{
				if (s_identitySessions.ContainsKey(identityName))
				{
					token = s_identitySessions[identityName];
				}
				else
				{
					token = GetNewToken(identityName);
					if (token != null)
					{
						// Identities without privileges or with a limit of 0 are refused and never
						// cached, so the privilege lookup runs again on each of their requests.
						if (token.Privileges.ConcurrentSessionLimit > 0)
						{
							s_identitySessions.Add(identityName, token);
						}
						else
						{
							token = null;
						}
					}
				}

				// A refused increment leaves an existing token in the table, so an identity at its
				// limit stays tracked.
				return token != null && token.IncrementCount();
			}
		}

		private static IdentitySessionToken GetNewToken(string identityName)
		{
			var privilegeAcquirer = PrivilegeAcquirer.GetPrivilegeAcquirer();
			var privileges = privilegeAcquirer.GetHostPrivileges(identityName);

			return (privileges != null) ? new IdentitySessionToken(privileges) : null;
		}

		public static void EndSession(string identityName)
		{
			IdentitySessionToken token;

			lock (s_identitySessions)
			{
				if (s_identitySessions.ContainsKey(identityName))
				{
					token = s_identitySessions[identityName];

					token.DecrementCount();
					if (token.SessionCount == 0)
					{
						s_identitySessions.Remove(identityName);
					}
				}
			}
		}
	}
}
