/*
 * Holds a chart legend's settings (visibility, position, layout, placement inside the plot area
 * and an optional Style), reads them from an XML node and writes them back as RDL. Each of the
 * four simple settings is written only when it differs from its default, and IsDefault applies the
 * same defaults, so a legend that writes no property elements and has no non-default Style reports
 * itself as default. The Style getter creates a Style on first read, while the writing, cloning
 * and owner-update paths check the field directly so they never create one.
 */
using System;
using TorriRa.BusinessLayer.Report;
using System.Data;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Xml;

namespace TorriRa.RDL
{
	/// <summary>
	/// Represents the Legend element.
	/// </summary>
	public sealed class Legend : ReportLink
	{
		#region Fields
		/// <summary>
		/// Default false; WritePropertyRDL and IsDefault both treat false as the default, so only
		/// true is ever written.
		/// </summary>
		private bool _Visible;
		private Style _Style; // optional
		private LegendPosition _Position;
		private Layout _Layout;
		private bool _InsidePlotArea;
		#endregion

		#region Public Interface
		internal Legend(Report r, IReportLink p) : 
			base(r, p)
		{
		}

		/// <summary>
		/// Each element child is matched by name. The simple values go through the property
		/// setters, so a value that differs from the default raises PropertyChanged during parsing,
		/// while Style is stored in the field directly. Non-element children such as whitespace or
		/// comments are skipped, and unrecognised names go to ProcessUnknownElement.
		/// </summary>
		internal Legend(Report r, IReportLink p, XmlNode xNode)
			: base(r, p)
		{
			foreach (XmlNode xNodLoop in xNode.ChildNodes)
			{
				if (xNodLoop.NodeType != XmlNodeType.Element)
					continue;
				switch (xNodLoop.Name)
				{
					case "Visible":
						Visible = RDLUtil.Boolean(xNodLoop.InnerText.Trim());
						break;
					case "Style":
						_Style = new Style(OwnerReport, this, xNodLoop);
						break;                   
                    case "Position":
				        Position = RDLUtil.ConvertToEnum<LegendPosition>(xNodLoop);
				        break;
					case "Layout":
						Layout = RDLUtil.ConvertToEnum<Layout>(xNodLoop);
						break;
					case "InsidePlotArea":
						InsidePlotArea = RDLUtil.Boolean(xNodLoop.InnerText.Trim());
						break;
					default:
						ProcessUnknownElement(xNodLoop);
						break;
				}
			}
		}

		public bool Visible
		{
			get
			{
				return _Visible;
			}
			set
			{
				if (this._Visible != value)
				{
					this._Visible = value;
					base.OnPropertyChanged("Visible");
				}
			}
		}

		/// <summary>
		/// Tells whether a Style exists without creating one, unlike the Style getter.
		/// </summary>
		public bool HasStyle
		{
			get
			{
				return _Style != null;
			}
		}

		public Style Style
		{
			get
			{
				if (_Style == null)
					_Style = new Style(OwnerReport, this);
				return _Style;
			}
		}

		public LegendPosition Position
		{
			get
			{
				return _Position;
			}
			set
			{
				if (_Position == value) return;
				_Position = value;
				OnPropertyChanged("Position");
			}
		}

		public Layout Layout
		{
			get
			{
				return _Layout;
			}
			set
			{
				if (_Layout == value) return;
				_Layout = value;
				OnPropertyChanged("Layout");
			}
		}


		public bool InsidePlotArea
		{
			get
			{
				return _InsidePlotArea;
			}
			set
			{
				if (_InsidePlotArea == value) return;
				_InsidePlotArea = value;
				OnPropertyChanged("InsidePlotArea");
			}
		}

		/// <summary>
		/// Example: a legend with Position RightTop, Layout Column, InsidePlotArea false and
		/// Visible true writes only the Visible element.
		/// </summary>
		protected override void WritePropertyRDL(XmlTextWriter rdlWriter)
		{
			if (Visible)
				rdlWriter.WriteElementString("Visible", RDLUtil.ToString(Visible));
			if (Position != LegendPosition.RightTop)
				rdlWriter.WriteElementString("Position", RDLUtil.ToString(Position));
			if (Layout != Layout.Column)
				rdlWriter.WriteElementString("Layout", RDLUtil.ToString(Layout));
			if (InsidePlotArea)
				rdlWriter.WriteElementString("InsidePlotArea", RDLUtil.ToString(InsidePlotArea));

		}
		protected override void WriteElementRDL(XmlTextWriter rdlWriter)
		{
			// Write out the Style element
			if (_Style != null)
				_Style.WriteRdl(rdlWriter);
		}

        protected internal override bool IsDefault()
        {
            if (InsidePlotArea)
                return false;
            if (Visible)
                return false;
            if (Layout != Layout.Column)
                return false;
            if (Position != LegendPosition.RightTop)
                return false;
            if (_Style != null && !_Style.IsDefault())
                return false;

            return true;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Fields are copied directly, bypassing the setters, so the copy raises no
        /// PropertyChanged. The Style is cloned with the new legend as its parent rather than
        /// shared.
        /// </summary>
        internal override object Clone(IReportLink parentLink)
		{
			DEBUGConstraint();
			Legend l = new Legend(Report.ReportForClone, parentLink);
			l._Visible = _Visible;
			if (_Style != null)
				l._Style = (Style) _Style.Clone(l);
            l._Position = _Position;
            l._Layout = _Layout;
            l._InsidePlotArea = _InsidePlotArea;
			return l;
		}
		#endregion
		
		#region IReportLink overloads
		internal override void UpdateOwner(Report ownerReport)
		{
			DEBUGConstraint();
			base.UpdateOwner (ownerReport);
			if (_Style != null)
				_Style.UpdateOwner(ownerReport);
		}

		public override void UpdateNamedReferences()
		{
			base.UpdateNamedReferences ();
			if (this._Style != null)
				this.Style.UpdateNamedReferences ();
		}

		/// <summary>
		/// Frame 1 of the stack trace is the method that called this one, and its name is traced
		/// together with the element's tag.
		/// </summary>
		protected override void DEBUGConstraint()
		{
			StackTrace st = new StackTrace();
			string methodCalled = st.GetFrame(1).GetMethod().Name;
			Trace.WriteLine("Entering Check Constraint for " + GetTag() + " called by " + methodCalled);
		}
		#endregion
	}
}
