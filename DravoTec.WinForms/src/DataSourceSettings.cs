/*
 * Holds a chart's data-binding settings and copies rows from a bound source into the chart's data
 * arrays. Assigning DataSource picks a provider through DetectDataProvider, hooks that provider's
 * change event and may reload at once. RefreshChart sets the Updating flag around DoLoadData, so
 * change events raised while rows are read do not trigger repaints. DoLoadData walks the
 * provider's rows and uses the field map to send each column to Y values, X values, from-values,
 * labels, key labels or series and point indices. It can also transpose rows and series.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.DataProviders;

namespace DravoTec.WinForms
{
	#region public class DataSourceSettings
	/// <summary>
	/// In Chart, it represents the data-binding properties of the Chart control.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class DataSourceSettings : IPersistable, IAssignDataProvider
	{
		/// <summary>
		/// Returned by the LabelSeparator getter while labelSeparator is null.
		/// </summary>
		private const string DefaultLabelSeparator = " - ";

		private object dataSource;
		/// <summary>
		/// Provider currently bound; DoLoadData returns without changes while this is null.
		/// </summary>
		private IDataProvider providerBound;
		private Chart chart;
		private DataChangedEventHandler dataChanged;
		/// <summary>
		/// Bit set of the private UpdateFlags; Updating suppresses the repaint in OnDataChanged.
		/// </summary>
		private UpdateFlags updateFlags;
		/// <summary>
		/// Created lazily by the Fields getter; null or empty means DoLoadData builds a map from
		/// the provider's item properties.
		/// </summary>
		private FieldMapCollection fields;
		private DataSourceStyles flags;
		private string labelSeparator;

		public DataSourceSettings()
		{
			// Kept in a field so AttachProviderEvents and DetachProviderEvents subscribe and
			// unsubscribe with the same delegate.
			dataChanged = new DataChangedEventHandler(OnDataChanged);
			flags = DataSourceStyles.RewindBeforeReading;
			// Null makes the LabelSeparator getter fall back to DefaultLabelSeparator.
			labelSeparator = null;
		}

		internal DataSourceSettings(Chart chart) : this()
		{
			this.chart = chart;
		}

		void IPersistable.Serialize(bool read, IPersistBase io)
		{
			io.Serialize("LabelSeparator", ref labelSeparator);
			// RewindBeforeReading is passed as the default, matching the constructor's initial
			// flags.
			flags = (DataSourceStyles)io.Serialize("Flags", flags, DataSourceStyles.RewindBeforeReading);
			fields = (FieldMapCollection)io.Serialize("Fields", fields, "FieldMapCollection", ObjFlags.New);
		}

		internal void SetChart(Chart chart) { this.chart = chart; }

		IDataProvider IAssignDataProvider.DataProvider { set { providerBound = value; } }
		internal IDataProvider DataProvider { get { return (providerBound); } }

		/// <summary>
		/// Uses the bound provider, or detects one from dataSource when none is bound; when the
		/// provider wraps another through IDataProviderEx, the inner provider is returned instead.
		/// </summary>
		internal IDataProvider ResolveDataProvider()
		{
			// bind the chart to the selected provider
			IDataProvider provider = providerBound;
			if (provider == null)
				provider = DetectDataProvider(dataSource, chart);

			IDataProviderEx provEx = provider as IDataProviderEx;
			if (provEx != null && provEx.DataProvider != null)
				return (provEx.DataProvider);
			return (provider);
		}

		internal void ReattachProvider()
		{
			// Unhooking before replacing providerBound keeps the old provider from calling
			// OnDataChanged once it is no longer used.
			DetachProviderEvents();
			providerBound = DetectDataProvider(dataSource, chart);
			AttachProviderEvents();
		}

		internal IDataProvider DetectProviderFor(object dataSource)
		{
			// With a null chart the binding-context step is skipped, so only provider, reader,
			// table, view and data set sources are recognised.
			return (DetectDataProvider(dataSource, null));
		}

		/// <summary>
		/// Returns the data provider for the specific data source
		/// </summary>
		/// <param name="dataSource">The data source for this operation</param>
		/// <param name="chart">Chart associated for this operation</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IDataProvider DetectDataProvider(object dataSource, Chart chart)
		{
			// The order of checks decides the provider. Because the binding-context check comes
			// before the DataTable check, a DataTable assigned while the chart has a
			// BindingContext gets a BindingManagerDataProvider rather than a DataTableProvider.
			if (dataSource == null)
				return (null);

			IDataProvider p = dataSource as IDataProvider;
			if (p != null)
			{
				IDataProviderEx provEx = p as IDataProviderEx;
				if (provEx != null && chart != null)
				{
					object ds = provEx.GetDataSource(chart);
					// The returned manager is discarded; the lookup only makes the chart's binding
					// context create or fetch a manager for the wrapped source.
					GetBindingManager(ds, chart);
				}
				return (p);
			}

			IDataReader idr = dataSource as IDataReader;
			if (idr != null)
				return new DataReaderProvider(idr);

			// consider this a databinding scenario when the binding context knows the source
			if (chart != null)
			{
				BindingManagerBase bmngr = GetBindingManager(dataSource, chart);
				if (bmngr != null)
					return (new BindingManagerDataProvider(bmngr, dataSource));
			}

			DataTable dt = dataSource as DataTable;
			if (dt != null)
				return (new DataTableProvider(dt));

			DataView dv = dataSource as DataView;
			if (dv != null)
				return (new DataViewProvider(dv));

			DataSet dataSet = dataSource as DataSet;
			// Only the first table of a data set is read.
			if (dataSet != null)
				return (new DataTableProvider(dataSet.Tables[0]));

			return (null);
		}

		private static BindingManagerBase GetBindingManager(object dataSource, Control control)
		{
			BindingManagerBase bmngr = null;
			BindingContext bc = control.BindingContext;
			if (bc != null)
			{
				if (dataSource != null)
				{
					// The WinForms BindingContext indexer creates a manager when the source has
					// none yet.
					bmngr = bc[dataSource];
				}
			}
			return (bmngr);
		}


		/// <summary>
		/// Unboxing casts need the boxed value to be exactly the type named by the code. For
		/// example, true gives 1, a DateTime gives its OLE date in days, and Empty or Object fields
		/// give 0.
		/// </summary>
		private double TypeConvert(TypeCode fieldTypeCode, object value)
		{
			bool b;
			switch (fieldTypeCode)
			{
				case TypeCode.Boolean:
					b = (bool)value;
					return (b ? 1 : 0);
				case TypeCode.Char: return (char)value;
				case TypeCode.SByte: return (sbyte)value;
				case TypeCode.Byte: return ((byte)value);
				case TypeCode.Int16: return ((short)value);
				case TypeCode.UInt16: return ((ushort)value);
				case TypeCode.Int32: return ((int)value);
				case TypeCode.UInt32: return ((uint)value);
				case TypeCode.Int64: return ((long)value);
				case TypeCode.UInt64: return ((ulong)value);
				case TypeCode.Single: return ((float)value);
				case TypeCode.Double: return ((double)value);
				// Text is parsed with the chart's culture; text that does not parse throws out of
				// DoLoadData.
				case TypeCode.String: return (double.Parse((string)value, chart.Culture));
				case TypeCode.Decimal: return (decimal.ToDouble((decimal)value));
				case TypeCode.DateTime: return (DrawingHelpers.ToOleDate((DateTime)value));		// value is in days
				// the following types are not convertible into a double, a empty position is returned
				case TypeCode.Empty:
				case TypeCode.Object:
				default: return (0);
			}

		}

		private static string TypeConvert(TypeCode typeCode, object val, Axis axis)
		{
			// labels are built from dates and strings, anything else uses its default text
			if (typeCode == TypeCode.DateTime)
			{
				DateTime dt = (DateTime)val;
				ValueFormat af = axis.LabelsFormat;
				// Axis formats ordered before Date fall back to the short date string; date
				// formats use the axis format and its culture.
				if (af.Format < AxisFormat.Date)
					return (dt.ToShortDateString());
				else
					return (af.FormatDateTime(dt, af.Culture));

			}
			else if (typeCode == TypeCode.String)
			{
				return ((string)val);
			}
			else
				return (val.ToString());
		}


		private void OnDataChanged(object sender, DataChangedEventArgs e)
		{
			// Changes raised during RefreshChart are ignored, because the reload already repaints
			// through EndUpdate.
			if ((updateFlags & UpdateFlags.Updating) == 0)
				chart.Repaint((RepaintFlags)0x4020);
		}

		internal void DetachProviderEvents()
		{
			// Only providers flagged with ChangedEvent raise DataChanged, so others are never
			// subscribed.
			if (providerBound != null && (providerBound.Flags & DataProviderFlags.ChangedEvent) != 0)
			{
				providerBound.DataChanged -= dataChanged;
			}
		}
		internal void AttachProviderEvents()
		{
			if (providerBound != null && (providerBound.Flags & DataProviderFlags.ChangedEvent) != 0)
			{
				providerBound.DataChanged += dataChanged;
			}
		}


		internal void RefreshChart()
		{
			chart.BeginUpdate();
			// The flag is set after BeginUpdate and cleared before EndUpdate, so every provider
			// event in between is skipped.
			updateFlags |= UpdateFlags.Updating;        // don't generate events while data is transfered
			try
			{
				DoLoadData();
			}
			finally
			{
				// The flag is cleared even when DoLoadData throws.
				updateFlags &= ~UpdateFlags.Updating;       // generate events again
				chart.EndUpdate();
			}
		}

		internal void DoLoadData()
		{
			IDataEx data = ((IDualData)chart).RawData;
			IDataAmbient dataAmb = chart;

			if (providerBound == null)
				return;

			FieldMapCollection fldMap = fields;
			IDataProviderEx dp = providerBound as IDataProviderEx;
			if (dp != null)
				fldMap = dp.TransformFieldMap(fields);

			int prevRow = -1;
			// Rewinding to -1 makes the first MoveNext land on the first row, and prevRow stays
			// -1. Otherwise reading starts after the current row, and that row is restored at the
			// end.
			if ((flags & DataSourceStyles.RewindBeforeReading) != 0)
				providerBound.Position = -1;
			else
				prevRow = providerBound.Position;

			// An empty source clears the data; design mode or a provider that asks for it then
			// shows random data.
			if (!providerBound.MoveNext())
			{
				data.Clear();
				if (chart.IsDesignMode || (dp != null && dp.ForceRandomData))
					chart.RandomData.Update();
				return;
			}

			PropertyDescriptorCollection props = providerBound.GetItemProperties();
			DataProviderFlags providerFlags = providerBound.Flags;
			if (fldMap == null || fldMap.Count == 0)
			{
				fldMap = new FieldMapCollection(this);
				fldMap.BuildFieldMaps(props);
			}

			bool transpose = (flags & DataSourceStyles.Transpose) != 0;
			// When false, Value and XValue fields do not move the index within a row; series and
			// point positions then come only from ColumnHeading and RowHeading fields.
			bool dynamicIndex = (dp != null ? dp.DynamicSeriesIndex : true);

			int keyLabelsPerPoint = 0, labelsPerPoint = 0, yValuesPerPoint = 0, xValuesPerPoint = 0, yFromValuesPerPoint = 0;
			bool dateXValues = false;
			foreach (FieldMap fld in fldMap)
			{
				switch (fld.Usage)
				{
					case FieldUsage.Label: ++labelsPerPoint; break;
					case FieldUsage.Value: ++yValuesPerPoint; break;
					case FieldUsage.XValue:
						++xValuesPerPoint;
						PropertyDescriptor xpd = props.Find(fld.Name, true);
						if (xpd != null && Type.GetTypeCode(xpd.PropertyType) == TypeCode.DateTime)
							dateXValues = true;
						break;
					case FieldUsage.KeyLabel: ++keyLabelsPerPoint; break;
					case FieldUsage.FromValue: ++yFromValuesPerPoint; break;
				}
			}

			// One X column with several Y columns always reads untransposed.
			if (xValuesPerPoint == 1 && yValuesPerPoint > 1)
				transpose = false;

			if ((flags & DataSourceStyles.KeepScale) == 0)
				dataAmb.ResetAxesScale();

			IDataArray yValues = data.Y;
			Axis axisX = dataAmb.GlobalAttributes.axisX;
			ILabelCollection labels = null, keyLabels = null;

			// With KeepLabels set the label collections stay null, so Label and KeyLabel fields
			// are not written in that mode.
			if ((flags & DataSourceStyles.KeepLabels) == 0)
			{
				// Transposing swaps roles: point labels go to series attributes, and series names
				// go to the values legend.
				labels = (transpose ? data.GetSeriesAttributes() : data.GetValuesLegend(false));
				labels.Clear();
				keyLabels = (transpose ? data.GetSeriesAttributes() : data.GetValuesLegend(true));
				keyLabels.Clear();
			}

			data.Clear();
			int pointCount = providerBound.Count;
			// Example: Count 10 with 3 Value fields transposed gives 3 points and 10 series. An
			// unknown Count of -1 gives one series when transposed and 0 points when not.
			if (transpose)
			{
				int seriesCount = (pointCount == -1 ? 1 : pointCount);
				pointCount = yValuesPerPoint;
				yValuesPerPoint = seriesCount;
			}
			else if (pointCount == -1)
				pointCount = 0;

			if (chart.ShouldSerializeConditionalAttributes())
				chart.ConditionalAttributes.SuspendUpdate();

			IDataArray xValuesArray = null;
			if (xValuesPerPoint > 0)
			{
				xValuesArray = data.X;
				// A single X column is marked shared.
				xValuesArray.Shared = xValuesPerPoint == 1;
				if (dateXValues && !axisX.LabelsFormat.IsDateTime)
					axisX.LabelsFormat.Format = AxisFormat.Date;
			}
			if (!dateXValues && axisX.LabelsFormat.IsDateTime)
				axisX.LabelsFormat.Format = AxisFormat.None;

			IDataArray yFromValuesArray = (yFromValuesPerPoint > 0 ? data.YFrom : null);

			// Sizes are set before any value is written by index.
			data.Series = yValuesPerPoint;
			data.Points = pointCount;
			if (dp != null && (providerBound.Flags & DataProviderFlags.RequiredDataSize) != 0)
			{
				dp.Series = yValuesPerPoint;
				dp.Points = pointCount;
			}

			TypeCode dbNullCode = Type.GetTypeCode(DBNull.Value.GetType());
			StringBuilder labelBuilder = new StringBuilder(512);
			StringBuilder keyLabelBuilder = new StringBuilder(512);
			int ySeries = 0, xSeries = 0, yPoint = 0, xPoint = 0, labelIndex = 0;

			do
			{
				// for every column transform the field into a value adequate for the internal structures
				object current = providerBound.Current;
				foreach (FieldMap fld in fldMap)
				{
					PropertyDescriptor pd = props.Find(fld.Name, true);
					if (pd == null)
						continue;

					TypeCode typeCode = Type.GetTypeCode(pd.PropertyType);
					if (dp != null)
						dp.CurrentFieldUsage = fld.Usage;

					object val = pd.GetValue(current);
					// Null and DBNull both count as missing.
					bool isnull = (val == null || Type.GetTypeCode(val.GetType()) == dbNullCode);
					switch (fld.Usage)
					{
						case FieldUsage.Value:
							// A missing Y value is stored as 1e108.
							yValues[ySeries, yPoint] = (isnull ? 1e108 : TypeConvert(typeCode, val));
							if (dynamicIndex)
							{
								if (transpose)
									++yPoint;
								else
									++ySeries;
							}
							break;
						case FieldUsage.FromValue:
							// The indices may already have been advanced by a Value field earlier
							// in the same row, so a FromValue listed after its Value lands on the
							// next series, or the next point when transposed.
							yFromValuesArray[ySeries, yPoint] = (isnull ? 0 : TypeConvert(typeCode, val));
							break;
						case FieldUsage.XValue:
							xValuesArray[xSeries, xPoint] = (isnull ? 1e108 : TypeConvert(typeCode, val));
							if (dynamicIndex)
							{
								if (transpose)
									++xPoint;
								else
									++xSeries;
							}
							break;
						case FieldUsage.KeyLabel:
							if (!isnull && keyLabels != null)
							{
								string keyLabel = TypeConvert(typeCode, val, axisX);
								// One key label per point, untransposed, is written directly;
								// otherwise the parts are joined with LabelSeparator and written
								// after the row.
								if (keyLabelsPerPoint == 1 && !transpose)
									keyLabels[labelIndex] = keyLabel;
								else
								{
									if (keyLabelBuilder.Length != 0)
										keyLabelBuilder.Append(LabelSeparator);
									keyLabelBuilder.Append(keyLabel);
								}
							}
							break;
						case FieldUsage.Label:
							if (!isnull && labels != null)
							{
								string label = TypeConvert(typeCode, val, axisX);
								if (labelsPerPoint == 1 && !transpose)
									labels[labelIndex] = label;
								else
								{
									if (labelBuilder.Length != 0)
										labelBuilder.Append(LabelSeparator);
									labelBuilder.Append(label);
								}
							}
							break;
						case FieldUsage.ColumnHeading:
							// A heading field sets the write position from its own value,
							// truncated to int, for the fields after it in the row.
							ySeries = xSeries = (int)TypeConvert(typeCode, val);
							break;
						case FieldUsage.RowHeading:
							yPoint = xPoint = labelIndex = (int)TypeConvert(typeCode, val);
							break;
					}
				}

				SyncSeriesAttributes(data);

				// Joined labels are flushed once per row, and the builder is emptied for the next
				// row.
				if (labels != null && (labelsPerPoint > 1 || (labelsPerPoint == 1 && transpose)))
				{
					labels[labelIndex] = labelBuilder.ToString();
					labelBuilder.Length = 0;
				}
				if (keyLabels != null && (keyLabelsPerPoint > 1 || (keyLabelsPerPoint == 1 && transpose)))
				{
					keyLabels[labelIndex] = keyLabelBuilder.ToString();
					keyLabelBuilder.Length = 0;
				}

				// Transposed rows fill series one after another; untransposed rows fill points.
				if (transpose)
				{
					++ySeries;
					++xSeries;
					yPoint = xPoint = 0;
				}
				else
				{
					++yPoint;
					++xPoint;
					xSeries = ySeries = 0;
				}
				++labelIndex;
			} while (providerBound.MoveNext());

			// Restores the position saved before reading, which is -1 when rewinding.
			providerBound.Position = prevRow;

			// Series names come from column names only when the provider reports them and
			// KeepSeriesLegend is off.
			if ((flags & DataSourceStyles.KeepSeriesLegend) == 0 && (providerFlags & DataProviderFlags.ColumnNames) != 0)
			{
				ILabelCollection seriesLegend = (transpose ? data.GetValuesLegend(true) : data.GetSeriesAttributes());
				seriesLegend.Clear();

				// Columns supplied by the provider take precedence over the display names of the
				// Value fields.
				PropertyDescriptorCollection postItems = (dp != null ? dp.PostColumnItems() : null);
				if (postItems != null)
				{
					int index = 0;
					foreach (PropertyDescriptor pd in postItems)
						seriesLegend[index++] = pd.DisplayName;
				}
				else
				{
					int index = 0;
					foreach (FieldMap fld in fldMap)
					{
						if (fld.Usage == FieldUsage.Value)
							seriesLegend[index++] = fld.DisplayName;
					}
				}
			}

			// Conditional attributes are resumed and recalculated only after the data is
			// committed.
			data.CommitChanges();
			if (chart.ShouldSerializeConditionalAttributes())
			{
				chart.ConditionalAttributes.ResumeUpdate();
				chart.ConditionalAttributes.Recalculate();
			}
		}

		private void SyncSeriesAttributes(IData data)
		{
			data.GetSeriesAttributes().SyncWithData(data);
		}

		/// <summary>
		/// Finds the table behind a DataTable or a BindingSource; any other value gives null. A
		/// BindingSource over a DataSet uses its DataMember as the table name, or the first table
		/// when the member is empty.
		/// </summary>
		private static DataTable GetDataTable(object value)
		{
			DataTable table = value as DataTable;
			if (table != null)
				return (table);

			BindingSource bindingSource = value as BindingSource;
			if (bindingSource == null)
				return (null);

			DataView view = bindingSource.List as DataView;
			if (view != null)
				return (view.Table);

			DataSet ds = bindingSource.DataSource as DataSet;
			if (ds == null)
				return (null);

			if (string.IsNullOrEmpty(bindingSource.DataMember))
				return (ds.Tables[0]);
			return (ds.Tables[bindingSource.DataMember]);
		}

		/// <summary>
		/// Re-load chart's data from the associated data source
		/// </summary>
		public void ReloadData()
		{
			RefreshChart();
		}

		/// <summary>
		/// Gets the collection of fields describing how each column of the data source is used.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public FieldMapCollection Fields
		{
			get
			{
				// Created on first access, so callers never see null.
				if (fields == null)
					fields = new FieldMapCollection(this);
				return (fields);
			}
		}

		/// <summary>
		/// Gets or sets the options applied when reading the data source.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public DataSourceStyles Style
		{
			get { return (flags); }
			set { flags = value; }
		}

		internal void AssignDataSource(object value)
		{
			dataSource = value;
			providerBound = DetectDataProvider(dataSource, chart);
		}

		/// <summary>
		/// Gets or sets the data source the chart reads its data from.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object DataSource
		{
			get { return (dataSource); }
			set
			{
				object oldDataSource = dataSource;
				// Clears Pending on every assignment.
				updateFlags &= ~UpdateFlags.Pending;
				bool reload = false;

				DataTable table = GetDataTable(value);
				if (table == null)
				{
					DataView view = value as DataView;
					if (view != null)
					{
						table = view.Table;
						// A DataView is replaced by its underlying table before it is stored.
						value = table;
					}
					else
						table = value as DataTable;
				}

				// A table with rows always reloads.
				if (table != null && table.Rows.Count != 0)
					reload = true;

				dataSource = value;
				ReattachProvider();

				if (providerBound != null)
				{
					// Any detected provider triggers a reload, except a binding-manager provider
					// flagged to delay reading until binding.
					if (!(providerBound is BindingManagerDataProvider) || (providerBound.Flags & DataProviderFlags.DelayReadToBind) == 0)
						reload = true;
				}

				// A table with this specific name shows random data instead of loading rows, even
				// when a reload was chosen.
				if (table != null && table.TableName == "DravoTec.Wizard.DataTable")
				{
					chart.RandomData.Update();
					return;
				}

				if (reload)
				{
					RefreshChart();
					return;
				}

				// In design mode with nothing reloaded, replacing an earlier source goes through
				// the chart's design-time handler; a first assignment shows random data.
				if (chart.IsDesignMode)
				{
					if (oldDataSource != null)
						((IDataAmbient)chart).ChangeDataSourceAtDesignTime();
					else
						chart.RandomData.Update();
				}
			}
		}

		/// <summary>
		/// Gets or sets the text placed between values when several fields are combined into one label.
		/// </summary>
		[DefaultValue(DefaultLabelSeparator)]
		public string LabelSeparator
		{
			get
			{
				// Null means the default; an empty string is returned as set.
				if (labelSeparator != null)
					return (labelSeparator);
				return (DefaultLabelSeparator);
			}
			set { labelSeparator = value; }
		}


		private enum UpdateFlags
		{
			Updating = 1,
			Pending = 2,
		}
	}
	#endregion DataSourceSettings
}
