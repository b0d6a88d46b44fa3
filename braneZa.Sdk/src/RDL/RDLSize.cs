using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using System.ComponentModel;

namespace TorriRa.RDL
{
	/// <summary>
	/// Size class for styles that require a size  (e.g. width or height)
	/// </summary>
	public class RDLSize : INotifyPropertyChanged
	{
		#region Events
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion
		
		#region Variables
		internal static readonly IFormatProvider NumericFormatProvider = CultureInfo.InvariantCulture;
		internal static ILogger LOGGER = LogManager.Instance.GetLogger(typeof(RDLSize));

		private double _Size;
		#region Min/Max
		/// <summary>
		/// The default range is unbounded; only the range constructors narrow it.
		/// </summary>
		private double _Max = Double.MaxValue;
		private double _Min = Double.MinValue;
		#endregion
		private RdlUnitType _UnitType;
		#endregion

		#region Constructors
		public RDLSize()
		{
		}

		/// <summary>
		/// Copies the size but not the range.
		/// </summary>
		public RDLSize(RDLSize rdlSize, RdlUnitType type)
		{
			_UnitType = type;
			_Size = rdlSize._Size;
		}

		/// <summary>
		/// Constructs the Report language definition corresponding to the given type. 
		/// Generates a <code>RdlException</code> if error occurred
		/// when parsing the XmlNode
		/// </summary>
		internal RDLSize(Report rpt, XmlNode xNode)
		{
			_Size = CreateRDLSize(xNode.InnerText);
		}

		internal RDLSize(Report rpt, XmlNode xNode, double max, double min, RdlUnitType rangeType) 
		{
			_Max = max;
			_Min = min;
			_Size = CreateRDLSize(xNode.InnerText);
		}

		/// <summary>
		/// Constructs the Report language definition corresponding to the given type. 
		/// Generates a <code>RdlException</code> if error occurred
		/// when parsing the string
		/// </summary>
		public RDLSize(Report rpt, string rdlSize)
		{
			_Size = CreateRDLSize(rdlSize);
		}

		internal RDLSize(Report rpt, string rdlSize, double max, double min, RdlUnitType rangeType) 
		{
			_Max = max;
			_Min = min;
			_Size = CreateRDLSize(rdlSize);
		}
		#endregion
		#region Properties
		public double Size
		{
			get
			{
				return _Size;
			}
			internal set
			{
				RDLSizeValidation(value);
				if (_Size != value)
				{
					_Size = value;
				}
			}
		}

		/// <summary>
		/// Internal unit is hundredths of a millimeter, so 2540 units make 1 inch; for example,
		/// 5080 gives 2 inches.
		/// </summary>
		public double Inches
		{
			get
			{
				return _Size / 2540;
			}

			set
			{
				SetSizePropertyHelper(value * 2540, RdlUnitType.Inches, "Inches");
			}
		}

		public double Pixels
		{
			get
			{
				// Assumes 96 pixels per inch; 2540 units give 96 pixels.
				return _Size / 2540 * 96;
			}

			set
			{
				// Pixels leaves the unit type unchanged, because there is no pixel unit.
				SetSizePropertyHelper(value/96 * 2540, null, "Pixels");
			}
		}

		public double Points
		{
			get
			{
				// Rounded to two decimals, so text written in points may differ slightly from the
				// stored size.
				return Math.Round(_Size / 2540 * 72, 2);
			}

			set
			{
				SetSizePropertyHelper(value/72 * 2540, RdlUnitType.Points, "Points");
			}
		}

		/// <summary>
		/// Can be Inches, Centimeters, Millimeters, Points, or Picas.
		/// </summary>
		public RdlUnitType UnitType
		{
			get
			{
				return _UnitType;
			}
			set
			{
				_UnitType = value;
			}
		}
		#endregion

		private void OnPropertyChanged(string propertyName, double ratio)
		{
			PropertyChangedEventHandler Handler = PropertyChanged;
			if (Handler != null)
			{
				Handler(this, new RDLSizePropertyChangedEventArgs(propertyName, ratio));
			}
		}

		internal object Clone()
		{
			// Parsing "0 pt" only sets up the object; the size, unit and range are overwritten
			// afterwards.
			RDLSize Clone = new RDLSize(Report.ReportForClone, "0 pt");
			Clone._Size = this._Size;
			Clone._UnitType = this._UnitType;
			Clone._Max = this._Max; ;
			Clone._Min = this._Min;
			return Clone;
		}

		/// <summary>
		/// Given a string like "0 in", returns normalized value (i.e. 0.0).  This normalized
		/// value is in hundredths of a millimeter.
		/// </summary>
		private double CreateRDLSize(string str)
		{
			str = str.Trim();
			// "5.25 in" splits at the last space; "5.25in" takes its last two characters as the
			// unit.
			int lastSpace = str.LastIndexOf(' ');
			string numericStr = "";
			string unitStr = "";
			double numericValue = 0;

			// If not space, must have the form 5.25in
			if (lastSpace != -1)
			{
				numericStr = str.Substring(0, lastSpace).Trim();
				unitStr = str.Substring(lastSpace).Trim();
			}
			else if (str.Length >= 3)
			{
				numericStr = str.Substring(0, str.Length-2).Trim();
				unitStr = str.Substring(str.Length-2).Trim();
			}
			else
			{
				LOGGER.Error("Illegal size '" + str + "' specified.");
				throw new RDLException("RDLEngine.RDLObjects.RDLSize.Format");
			}

			// Allows an optional minus sign and one decimal point only, so exponents, thousands
			// separators and commas are rejected.
			if (Regex.IsMatch(numericStr, @"\A[ ]*[-]?[0-9]*[.]?[0-9]*[ ]*\Z") == false)
			{
				LOGGER.Error("Unknown characters in '" + str + "' specified.  Number must be of form '###.##'.  Local conversion will be attempted.");
				throw new RDLException("RDLEngine.RDLObjects.RDLSize.NumericValueRequired","RDL size");
			}
			// An empty or "." number fails here with a format exception, not an RDLException.
			numericValue = Convert.ToDouble(numericStr, NumberFormatInfo.InvariantInfo);

			// Normalize the size
			double normalizedSize; 
			switch (unitStr)
			{
				case "in":
					normalizedSize = numericValue * 2540;
					_UnitType = RdlUnitType.Inches;
					break;
				case "cm":
					normalizedSize = numericValue * 1000;
					_UnitType = RdlUnitType.Centimeters;
					break;
				case "mm":
					normalizedSize = numericValue * 100;
					_UnitType = RdlUnitType.Millimeters;
					break;
				case "pt":
					normalizedSize = numericValue * (2540.0 / 72);
					_UnitType = RdlUnitType.Points;
					break;
				case "pc":
					normalizedSize = numericValue * (2540.0 / 6); // 1/6"
					_UnitType = RdlUnitType.Picas;
					break;
				default:
					// An unknown unit is read as inches but leaves the unit type unchanged.
					LOGGER.Warn("Unknown sizing unit '" + unitStr + "' specified, assuming inches.");
					normalizedSize = numericValue * 2540; 
					break;
			}

			// 2540 Millimeters per 100 inches. 160 inches is maximum size.
			if (normalizedSize > 406400)
			{
				// ToString reflects the previous size and unit, not the value being capped.
				LOGGER.Warn("Size '" + ToString() + "' is larger than maximum of 160 inches, assuming 160 inches.");
				normalizedSize = 406400;
			}

			return normalizedSize; 
		}

		/// <summary>
		/// Checks after the size property has been changed to ensure that new value is within reasonable
		/// ranges.
		/// </summary>
		/// <param name="normalizedSize">New size in normalized form (i.e. hundredths of a millimeter)</param>
		private void RDLSizeValidation(double normalizedSize)
		{
			// NaN fails both range comparisons, so only the last test catches it.
			if(normalizedSize > _Max)
			{
				LOGGER.Warn("The value assigned to '"+GetType().Name+"' is too large.");
				throw new RDLException("RDLEngine.RDLObjects.RDLSize.TooLarge",GetType().Name);
			}
			else if (normalizedSize < _Min)
			{
				LOGGER.Warn("The value assigned to '"+GetType().Name+"' is too small.");
				throw new RDLException("RDLEngine.RDLObjects.RDLSize.TooSmall",GetType().Name);
			}
			else if (double.IsNaN(normalizedSize))
			{
				LOGGER.Warn("The value assigned to '"+GetType().Name+"' is not a number (NaN).");
				throw new RDLException("RDLEngine.RDLObjects.RDLSize.Invalid",GetType().Name);
			}
		}

		/// <summary>
		/// Returns a string representation of a double value used in RDL
		/// </summary>
		private static string ToRdlSizeString(double value)
		{
			// Uses the invariant culture, so the decimal separator is always "."; for example 2.5
			// prints "2.5" on every system.
			return value.ToString(NumericFormatProvider);
		}

		private void SetSizePropertyHelper(double updatedSize, Nullable<RdlUnitType> unitType, string propertyName)
		{
			RDLSizeValidation(updatedSize);
			if (_Size != updatedSize)
			{
				// The ratio is new size divided by old size, for example 5080/2540 gives 2; a zero
				// old size reports double.MaxValue.
				double factor = _Size == 0 ? double.MaxValue : updatedSize / _Size;
				_Size = updatedSize;
				OnPropertyChanged(propertyName, factor);
			}
			if (unitType.HasValue)
			{
				_UnitType = unitType.Value;
			}
		}

		#region Operators
		/// <summary>
		/// The result takes the left operand's unit and the default unbounded range.
		/// </summary>
		public static RDLSize operator+(RDLSize A,RDLSize B)
		{
			RDLSize rtn = new RDLSize();
			rtn._UnitType = A._UnitType;
			rtn._Size = A._Size + B._Size;
			return rtn;

		}

		public static RDLSize operator-(RDLSize A,RDLSize B)
		{
			RDLSize rtn = new RDLSize();
			rtn._UnitType = A._UnitType;
			rtn._Size = A._Size - B._Size;
			return rtn;
		}

		public static RDLSize operator*(double scale,RDLSize A)
		{
			RDLSize rtn = new RDLSize();
			rtn._UnitType = A._UnitType;
			rtn._Size = A._Size * scale;
			return rtn;
		}

		public static RDLSize operator*(RDLSize A,double scale)
		{
			RDLSize rtn = new RDLSize();
			rtn._UnitType = A._UnitType;
			rtn._Size = A._Size * scale;
			return rtn;
		}

		public static RDLSize operator/(RDLSize A,double scale)
		{
			RDLSize rtn = new RDLSize();
			rtn._UnitType = A._UnitType;
			rtn._Size = A._Size / scale;
			return rtn;
		}

		public static double operator/(RDLSize A,RDLSize B)
		{
			return A._Size/B._Size;
		}

		public static bool operator<(RDLSize A,RDLSize B)
		{
			return A._Size<B._Size;
		}

		public static bool operator>(RDLSize A,RDLSize B)
		{
			return A._Size>B._Size;
		}
		#endregion

		public void FromString(string rdlSize)
		{
			_Size = CreateRDLSize(rdlSize);
			OnPropertyChanged("Size", 1.0);
		}

		/// <summary>
		/// Dumps the RDL size into a string that can be used in the RDL file (e.g. 5.21pt)
		/// </summary>
		public override string ToString()
		{
			switch(_UnitType)
			{
				case RdlUnitType.Inches:
					return ToRdlSizeString(Inches) + "in";
				case RdlUnitType.Centimeters:
					return ToRdlSizeString(_Size / 1000) + "cm";
				case RdlUnitType.Millimeters:
					return ToRdlSizeString(_Size / 100) + "mm";
				case RdlUnitType.Points:
					return ToRdlSizeString(Points) + "pt";
				case RdlUnitType.Picas:
					// Six picas make one inch and there are 72 points in an inch, so picas are
					// points divided by 12; for example 12 points give 1pc.
					return ToRdlSizeString(Points / 12) + "pc";
				default:
					return "ERROR";
			}
		}

		public override bool Equals(object obj)
		{
			// Sizes within 0.001 units count as equal, but the unit and the range must match
			// exactly.
			return (((Math.Abs((this._Size)-(((RDLSize)obj)._Size)))<0.001) 
				&& (this._UnitType==((RDLSize)obj)._UnitType) 
				&& ((this._Max)==((RDLSize)obj)._Max) 
				&& ((this._Min)==((RDLSize)obj)._Min));
		}

		public override int GetHashCode()
		{
			// The hash is based on object identity, so equal sizes can give different hashes and
			// are not safe as dictionary keys.
			return base.GetHashCode();
		}

		public bool CompareWith(RDLSize obj)
		{
			// Allows a 10-unit tolerance, 0.1 mm, and ignores the unit.
			if (Math.Abs(this._Size - obj._Size) < 10)
				return true;
			else
				return false;
		}

		internal void Import(RDLSize rdlSize)
		{
			// Copies the unit and size but keeps this object's range, and raises no change event.
			_UnitType = rdlSize.UnitType;
			_Size = rdlSize._Size;
		}
	}
	
	class RDLSizePropertyChangedEventArgs : PropertyChangedEventArgs
	{
		private double _Ratio;
		internal RDLSizePropertyChangedEventArgs(string propertyName, double ratio)
			: base(propertyName)
		{
			_Ratio = ratio;
		}
		/// <summary>
		/// Get the scale change value
		/// </summary>
		public double Ratio { get { return _Ratio; } }
	}
}
