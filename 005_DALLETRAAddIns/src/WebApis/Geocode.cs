using System;

namespace DALLETRA.AddIns.WebApis
{
	/// <summary>
	/// Encapsulates the geographic parameters used for geographic searching.
	/// </summary>
	[Serializable]
	public sealed class Geocode
	{
        /// <summary>
        /// Radius starts at 1 and the setter rejects anything below 1, so it is always at least 1.
        /// </summary>
        private int m_radius = 1; // default

		/// <summary>
		/// Initializes an instance of the of <see cref="Geocode"/> class.
		/// </summary>
		public Geocode() { }

		public double Latitude
		{
			get;
			set;
		}

		public double Longitude
		{
			get;
			set;
		}

		public int Radius
		{
			get
			{
				return m_radius;
			}
			
			set
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("value");
				}

				m_radius = value;
			}
		}

		public RadiusUnits Units
		{
			get;
			set;
		}
	}
}
