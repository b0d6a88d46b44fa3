/*
 * Expands a label mask into display text for one series and point of the chart, and looks up
 * localized strings. BuildLabelText first picks a mask: the caller's mask, one supplied by the
 * gallery type, or an override or resource string keyed by gallery and data shape. It then walks
 * the mask one character at a time, copying plain text and replacing each percent escape with data
 * values, labels, totals or percentages. GetStringOverride, GetResourceString and
 * GetFormattedString supply the strings, and CheckLicense turns runtime license flags into a
 * status string and a hex code.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using System.Text;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Resources;
using System.Windows.Forms;
using System.Threading;
using System.Security;
using System.Runtime.Serialization;
using System.Drawing.Drawing2D;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	/// <summary>
	/// A <see cref="Chart"/> is the top-level object that bundles the state
	/// required to render a full chart.
	/// </summary>
	public partial class Chart: Control, IDeserializationCallback, IFrameClient, IAdornmentHost,
		IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, ISerializable, ISupportInitialize, IChartHost {

		/// <summary>
		/// Negative series or point arguments are raised to 0 for every data lookup, but the
		/// escapes %S and %N print the raw arguments, so a -1 still shows as -1.
		/// </summary>
		private string BuildLabelText( string mask, HitType hitType, int series, int point, GetInfoStringFlag infoFlags, string newLine ) {
			IData values = this.data;
			int seriesIndex = System.Math.Max( series, 0 );
			int pointIndex = System.Math.Max( point, 0 );
			SeriesAttributes seriesAttr = this.GetSeriesAttributes( seriesIndex );
			Axis axisX = seriesAttr.AxisX;
			Axis axisY = seriesAttr.AxisY;
			ValueFormat formatX = axisX.GetActiveFormat();
			ValueFormat formatY = axisY.GetActiveFormat();
			Gallery gallery = seriesAttr.Gallery;
			GalleryProp props = seriesAttr.TypeProp;
			int pointCount = values.Points;
			// Start values are used only when YFrom holds data and the gallery type also allows
			// it.
			bool iniValues = values.YFrom.HasData && ( props & GalleryProp.UseIniValues ) != 0;
			int firstSeries = -1;
			bool multiGallery = this.globalAttributes.HasMultiFlag( MultiFlag.Gallery );
			CultureInfo culture = this.Culture;
			// With formatY.Decimals of 2, percentages use the format "N2", so 12.345 is printed as
			// 12.35 in the chart's culture.
			string percentFormat = "N" + formatY.Decimals.ToString( System.Globalization.CultureInfo.InvariantCulture );
			bool hasX = values.X.HasData;
			StringBuilder sb = new StringBuilder( 128 );
			if( mask == null ) {
				if( ( props & GalleryProp.InfoString ) != 0 ) {
					// The hit type is cast straight into the attribute flags, and the X and
					// start-value bits are added to it, so the gallery type can return a mask that
					// suits both the hit and the data.
					GalleryAttrFlag attrFlag = (GalleryAttrFlag)hitType;
					if( hasX ) {
						attrFlag |= GalleryAttrFlag.XData;
					}
					if( iniValues ) {
						attrFlag |= GalleryAttrFlag.IniData;
					}
					mask = (string)seriesAttr.GalleryType.GetAttr( (int)seriesAttr.Gallery, GalleryAttribute.InfoString, (int)attrFlag, null );
				} else {
					// The branches are tested in order, so a percentage gallery takes
					// Mask.Percentage even when it has X data or start values.
					string key;
					if( ( props & GalleryProp.Percentage ) != 0 ) {
						key = "Mask.Percentage";
					} else if( gallery == Gallery.OpenHighLowClose || gallery == Gallery.Candlestick ) {
						key = "Mask.OHLC";
					} else if( gallery == Gallery.HighLowClose ) {
						key = "Mask.HLC";
					} else if( iniValues ) {
						key = "Mask.Ini";
					} else if( hasX ) {
						key = "Mask.XY";
					} else if( hitType == HitType.Between )
						key = "Mask.Between";
					else
						key = "Mask.Default";
					mask = this.GetStringOverride( key );
				}
			}
			int seriesCount;
			// seriesCount is how many series make up one group (for example, the four series of an
			// OHLC point). The gallery type's value is used first and RequiredSeries is the
			// fallback.
			object numSeriesPaint = seriesAttr.GalleryType.GetAttr( (int)seriesAttr.Gallery, GalleryAttribute.NumSeriesPaint, null, null );
			if( numSeriesPaint != null )
				seriesCount = (int)numSeriesPaint;
			else
				seriesCount = seriesAttr.RequiredSeries;
			// The Hidden sentinel marks a total that has not been computed yet, so each total is
			// computed at most once per call.
			double seriesTotal = Chart.Hidden, pointTotal = Chart.Hidden;
			double minValue, maxValue;
			// Each escape without a digit moves its own counter forward. With pointIndex 4 and
			// pointCount 5, a second %v reads point (4+1)%5 = 0.
			int legendIndex = 0, valueIndex = 0, keyIndex = 0, xIndex = 0, iniIndex = 0;
			int pos = 0;
			int length = mask.Length;
			while( pos < length ) {
				bool missing = false;
				if( mask[pos] != '%' ) {
					if( newLine != null && mask[pos] == '\n' )
						sb.Append( newLine );
					else
						sb.Append( mask[pos] );
				} else {
					pos++;
					char ch = pos < length ? mask[pos] : '\0';
					bool isHex = ( ch >= '0' && ch <= '9' ) || ( ch >= 'a' && ch <= 'f' );
					int offset = -1;
					// A digit after a non-hex escape letter picks a series inside the group. "%v2"
					// gives offset 1, the second series of the group.
					if( !isHex && pos + 1 < length && char.IsDigit( mask[pos + 1] ) ) {
						char digit = mask[pos + 1];
						if( firstSeries == -1 ) {
							if( !multiGallery ) {
								// For a single gallery, groups are aligned blocks: seriesIndex 5
								// with seriesCount 4 gives firstSeries 4. For multiple galleries,
								// the loop walks back while earlier series share this gallery.
								firstSeries = seriesIndex / seriesCount * seriesCount;
							} else {
								firstSeries = seriesIndex;
								while( firstSeries > 0 && this.GetSeriesAttributes( firstSeries - 1 ).Gallery == gallery )
									firstSeries--;
							}
						}
						offset = digit - '1';
						pos++;
						// If the digit names a series beyond the group, output stops and the text
						// built so far is returned.
						if( offset >= seriesCount )
							return sb.ToString();
					}
					ILabelCollection labels;
					string text;
					double value;
					switch( ch ) {
						case '%' :
							sb.Append( '%' );
							break;
						case 'S' :
							sb.Append( series );
							break;
						case 'N' :
							sb.Append( point );
							break;
						case 'L' :
							text = null;
							if( this.pointAttributes != null ) {
								// Text set for this exact series and point comes first. Text set
								// under series -1 for the point is the fallback.
								PointAttributes pointAttr = this.pointAttributes.Find( seriesIndex, pointIndex );
								if( pointAttr != null )
									text = pointAttr.Text;
								if( text == null ) {
									pointAttr = this.pointAttributes.Find( -1, pointIndex );
									if( pointAttr != null )
										text = pointAttr.Text;
								}
							}
							if( text != null )
								sb.Append( text );
							break;
						case 's' :
							labels = values.GetSeriesAttributes();
							if( labels == null ) {
								missing = true;
							} else {
								text = labels[offset >= 0 ? firstSeries + offset : seriesIndex];
								if( text == null || text.Length == 0 )
									missing = true;
								else
									sb.Append( DrawingHelpers.GetInfoString( culture, text, infoFlags ) );
							}
							break;
						case 'l' :
							labels = values.GetValuesLegend( false );
							if( labels == null ) {
								missing = true;
								legendIndex++;
							} else {
								if( offset < 0 )
									offset = legendIndex++;
								// %l without a digit takes the next legend entry on each use,
								// wrapping with modulo pointCount.
								text = labels[( pointIndex + offset ) % pointCount];
								if( text == null || text.Length == 0 )
									missing = true;
								else
									sb.Append( DrawingHelpers.GetInfoString( culture, text, infoFlags ) );
							}
							break;
						case 'k' :
							labels = values.GetValuesLegend( true );
							if( labels != null ) {
								text = labels[( pointIndex + keyIndex ) % pointCount];
								if( text == null || text.Length == 0 )
									missing = true;
								else
									sb.Append( DrawingHelpers.GetInfoString( culture, text, infoFlags ) );
							}
							keyIndex++;
							break;
						case 'x' :
							if( hasX ) {
								// X values are divided by the axis ScaleUnit before formatting, in
								// the same way as Y values for %i and %v.
								sb.Append( formatX.FormatNumber( values.X[seriesIndex, ( pointIndex + xIndex ) % pointCount] / axisX.ScaleUnit ) );
								xIndex++;
							}
							break;
						case 'i' :
							if( iniValues ) {
								sb.Append( formatY.FormatNumber( values.YFrom[seriesIndex, ( pointIndex + iniIndex ) % pointCount] / axisY.ScaleUnit ) );
								iniIndex++;
							}
							break;
						case 'v' :
							if( offset >= 0 ) {
								value = values.Y[firstSeries + offset, pointIndex];
							} else {
								value = values.Y[seriesIndex, ( pointIndex + valueIndex ) % pointCount];
								valueIndex++;
							}
							sb.Append( formatY.FormatNumber( value / axisY.ScaleUnit ) );
							break;
						case 'p' :
						case 't' :
							if( DataValues.IsHiddenValue( seriesTotal ) )
								seriesTotal = values.GetSeriesTotal( seriesIndex, out minValue, out maxValue );
							if( ch == 't' ) {
								sb.Append( formatY.FormatNumber( seriesTotal ) );
							} else {
								// The value is shown as a share of the series total, and a zero
								// total gives 0 instead of a division.
								if( seriesTotal != 0 )
									value = values.Y[offset >= 0 ? firstSeries + offset : seriesIndex, pointIndex] / seriesTotal * 100.0;
								else
									value = 0;
								sb.Append( value.ToString( percentFormat, culture ) );
							}
							break;
						case 'P' :
						case 'T' :
							if( DataValues.IsHiddenValue( pointTotal ) )
								pointTotal = values.GetPointTotal( pointIndex, out minValue, out maxValue );
							if( ch == 'T' ) {
								sb.Append( formatY.FormatNumber( pointTotal ) );
							} else {
								if( pointTotal != 0 )
									value = values.Y[offset >= 0 ? firstSeries + offset : seriesIndex, pointIndex] / pointTotal * 100.0;
								else
									value = 0;
								sb.Append( value.ToString( percentFormat, culture ) );
							}
							break;
						default :
							// A hex character after % writes the '%' and steps back, so that
							// character is copied as plain text on the next pass.
							if( isHex ) {
								sb.Append( '%' );
								pos--;
							}
							break;
					}
				}
				pos++;
				// When a field is empty, the newlines, spaces and dashes after it are skipped,
				// which drops the separators left around the empty field.
				if( missing ) {
					while( pos < length && ( mask[pos] == '\n' || mask[pos] == ' ' || mask[pos] == '-' ) )
						pos++;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// When the license is expired, code stays null. Otherwise code is the flags in hex, so
		/// 0x1A becomes "1A". Expired is tested before Invalid.
		/// </summary>
		internal string CheckLicense( out string code ) {
			code = null;
			LicenseFlags flags = this.license.GetRuntimeFlags();
			int value = (int)flags;
			if( ( flags & LicenseFlags.Expired2 ) != 0 )
				return "LicExpired";
			code = value.ToString( "X", Culture );
			if( ( flags & LicenseFlags.Invalid2 ) != 0 )
				return "LicInvalid";
			return "LicError";
		}

		static internal string GetResourceString( string key ) {
			ResourceManager rm = GetResourceManager( "CfxStrings", null );
			// The set is taken for the current UI culture, creating it if needed and falling back
			// to parent cultures, and it is closed after the single lookup.
			ResourceSet resourceSet = rm.GetResourceSet( System.Threading.Thread.CurrentThread.CurrentUICulture, true, true );
			string rv = resourceSet.GetString( key );
			resourceSet.Close( );
			return rv;
		}
		static internal string GetFormattedString( string key, params object[] args ) {
			string format = GetResourceString( key );
			// The text comes from the UI culture, but arguments are formatted with the current
			// culture, and the two can differ.
			return string.Format( System.Threading.Thread.CurrentThread.CurrentCulture, format, args );
		}
		private string GetStringOverride( string key ) {
			string text = null;
			// Strings from the chart's hashtable override resource strings. The resources are
			// loaded only on the first key that has no override.
			if( this.hashtable != null ) {
				text = (string)this.hashtable[key];
			}
			if( text == null ) {
				if( this.resources == null )
					this.EnsureStringsResources();
				return this.resources.GetString( key );
			}
			return text;
		}

	}
}
