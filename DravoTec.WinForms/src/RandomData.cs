using System;
using System.ComponentModel;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	#region class RandomData

	/// <summary>
	/// Random data and data source file
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[DisplayName("Data")]
	public class RandomData : IPersistable
	{
		#region attributes
		DataValues data;
		RandomDataStyles style;
		#endregion

		/// <summary>
		/// Creates a new <b>RandomData</b> object
		/// </summary>
		public RandomData()
		{
		}

		internal RandomData(DataValues dataValues)
		{
			data = dataValues;
		}
		
		#region internal members

		Boolean DesignMode 
		{
			get
			{
				return data.Ambient.DesignMode;
			}
		}
		/// <summary>
		/// This is always the last method called after any properties section updates.
		/// </summary>
		public void Update() 
		{
			Apply(0,0,RandomFlags.Invalidate);
		}

		void Apply(Int32 series,Int32 points,RandomFlags flags) 
		{
			// While the Disabled style is set, size changes are ignored, including Series, Points
			// and Reset.
			if ((style & RandomDataStyles.Disabled) != RandomDataStyles.None) return;

			data.ApplyRandomSize(series,points,flags);
		}

		internal void Bind(DataValues dataValues) 
		{
			this.data = dataValues;
		}

		/// <summary>
		/// Debugging feature.
		/// </summary>
		/// <returns>string</returns>
		public override string ToString() 
		{
			return "Data Settings";
		}

		#endregion

		#region public members
		/// <summary>
		/// File name from which to obtain the random series/points data.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(false)]
		[NotifyParentProperty(true)]
		public string File
		{
			get{ return data.RandomDataFile;}
			set{ data.RandomDataFile = value; }
		}

		/// <summary>
		/// Number of series to use in the initial random data.
		/// </summary>
		[DefaultValue(3)]
		[EldevexDescription("Data.Series")]
		[NotifyParentProperty(true)]
		public int Series
		{
			get{ return data.Series; }
			// Zero in Apply means leave that dimension unchanged, so setting Series passes 0 for
			// points.
			set{ Apply(value, 0, RandomFlags.Invalidate); }
		}
												 
		/// <summary>
		/// Number of points to use in the initial random data.
		/// </summary>
		[DefaultValue(10)]
		[EldevexDescription("Data.Points")]
		[NotifyParentProperty(true)]
		public int Points
		{
			get{ return data.Points; }
			set{ Apply(0, value, RandomFlags.Invalidate); }
		}

		/// <summary>
		/// Style of random data.
		/// </summary>
		[DefaultValue(RandomDataStyles.None)]
		[Browsable(false)]
		[NotifyParentProperty(true)]
		public RandomDataStyles Style
		{
			get{ return style;}
			set
			{
				RandomDataStyles old = style;
				style = value;
				// If only the Disabled bit changed, the data is not regenerated; any other style
				// change regenerates it.
				if ((style ^ old) == RandomDataStyles.Disabled) return;
				Apply(0, 0, RandomFlags.Invalidate);
			}
		}

		/// <summary>
		/// Compaction factor of random data.
		/// </summary>
		[EldevexDescription("Data.CompactedBy")]
		[NotifyParentProperty(true)]
		[DefaultValue(0d)]
		public double CompactedBy
		{
			get{ return data.CompactedBy; }
			set{ data.CompactedBy = (value); }
		}

		/// <summary>
		/// Set random data flags to default and number of series and points to 3 and 10, respectively.
		/// </summary>
		public void Reset()
		{
			style = RandomDataStyles.None;
			// Style is cleared first so that Apply is not skipped by the Disabled check.
			Apply(3,10,RandomFlags.Invalidate);
		}
		#endregion

		#region IPersistable members
		void IPersistable.Serialize(bool write, IPersistBase stream)
		{
			// Only the style is persisted; series and points are read back from the data.
			style = (RandomDataStyles) stream.Serialize("RandomDataStyles", style, RandomDataStyles.None);
		}
		#endregion
	}

	#endregion
}
