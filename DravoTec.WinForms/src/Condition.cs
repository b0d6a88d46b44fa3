namespace DravoTec.WinForms {
    using System;
    using System.ComponentModel;
 
    using DravoTec.WinForms.Internal;

    /// <summary>
    /// The class that represents conditional expressions, used for conditional attributes.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Condition : MarshalByRefObject, IPersistable {
        private double m_from, m_to;
        private bool m_fromOpen, m_toOpen, m_inverse, m_active;
        private DataElement m_dataElement;
        /// <internalonly/>
        internal IConditionOwner owner;

        /// <summary>
        /// Creates an instance of this <see cref="Condition"/> class.
        /// </summary>
        public Condition() : this(Double.NegativeInfinity, Double.PositiveInfinity) {}
		/// <summary>
		/// Every condition starts active and tests the Y value; the public constructor passes
		/// infinite bounds so that any finite value matches.
		/// </summary>
		internal Condition(double from, double to) {
			m_from = from;
			m_to = to;
			m_active = true;
			m_dataElement = DataElement.YValue;
		}

        /// <internalonly/>
        internal Condition(IConditionOwner owner) : this() {
            this.owner = owner;
        }

        /// <internalonly/>
        void IPersistable.Serialize(bool write, IPersistBase p) {
            // The defaults given here equal the constructor's initial values, so a condition left
            // at its defaults round-trips to the same state.
            p.Serialize("From", ref m_from, Double.NegativeInfinity);
            p.Serialize("To", ref m_to, Double.PositiveInfinity);
            p.Serialize("FromOpen", ref m_fromOpen, false);
            p.Serialize("ToOpen", ref m_toOpen, false);
            p.Serialize("Inverse", ref m_inverse, false);
            p.Serialize("Active", ref m_active, true);
            // The enum goes through the Enum overload and is cast back, so the stored value has to
            // be a DataElement.
            m_dataElement = (DataElement)p.Serialize("DataElement", m_dataElement, DataElement.YValue);
        }

        /// <summary>
        /// Gets the name of this object.
        /// </summary>
        /// <returns>The name of this object.</returns>
        public override string ToString() {
            return "Condition";
        }

        //
        // Properties
        // 
        /// <summary>
		/// From value.
        /// <para>Gets and sets the value against which you will compare when evaluating conditions.</para>
		/// <para>In the ChartArea demo, see the usage of ConditionalAttributes/ClickOnConditionalPoints/ConditionalAttributesClickOnPoints 4 and ConditionalAttributes/Comparisons/ConditionalAttributesComparisons 1.</para>
        /// </summary>
        [EldevexDescription("Condition.From"),
        NotifyParentProperty(true), DefaultValue(Double.NegativeInfinity)]
        public double From {
            get {
                return m_from;
            }
            set {
            	// Every setter calls Float after storing, so the owner hears about each single
            	// change, even when the value is the same.
            	m_from = value;
	        	Float();
            }
        }

        /// <summary>
        /// FromOpen property
        /// <para>Gets and sets whether the greater equal condition of this expression should be open (greater than) or closed (greater than or equal).</para>
		/// <para>In the ChartArea demo, see the usage of ConditionalAttributes/ClickOnConditionalPoints/ConditionalAttributesClickOnPoints 4 and ConditionalAttributes/ConditionalAttributesIntervalsAndComparisons.</para>
        /// </summary>
        [EldevexDescription("Condition.FromOpen"),
        NotifyParentProperty(true), DefaultValue(false)]
        public bool FromOpen {
            get {
                return m_fromOpen;
            }
            set {
            	// Open means the lower bound itself is excluded: with From 5 and FromOpen true, 5
            	// fails and 5.1 passes.
            	m_fromOpen = value;
	        	Float();
            }
        }

        /// <summary>
        /// To property
        /// <para>To value.</para>
		/// <para>Gets the value against which you will compare in the second operation if canonical comparisons are to be used to evaluate conditions.</para>
		/// <para>In the ChartArea demo, see the usage of ConditionalAttributes/ClickOnConditionalPoints/ConditionalAttributesClickOnPoints 4 and ConditionalAttributes/Comparisons/ConditionalAttributesComparisons 1.</para>
        /// </summary>
        [EldevexDescription("Condition.To"),
        NotifyParentProperty(true), DefaultValue(Double.PositiveInfinity)]
        public double To {
            get { 
                return m_to;
            }
            set {
            	m_to = value;
	        	Float();
            }
        }

        /// <summary>
        /// ToOpen property
        /// <para>Gets and sets whether the less equal condition of this expression should be open (less than) or closed (less than or equal).</para>
		/// <para>In the ChartArea demo, see the usage of ConditionalAttributes/ClickOnConditionalPoints/ConditionalAttributesClickOnPoints 4 and ConditionalAttributes/ConditionalAttributesIntervalsAndComparisons.</para>
        /// </summary>
        [EldevexDescription("Condition.ToOpen"),
        NotifyParentProperty(true), DefaultValue(false)]
        public bool ToOpen {
            get {
                return m_toOpen;
            }
            set {
            	// Open means the upper bound itself is excluded: with To 10 and ToOpen true, 10
            	// fails.
            	m_toOpen = value;
	        	Float();
            }
        }

        /// <summary>
        /// Inverse property
        /// <para>Gets and sets whether the meaning of this expression should be inverted (true for <i>not fit the interval condition</i>).</para>
		/// <para>In the ChartArea demo, see the usage of ConditionalAttributes/ClickOnConditionalPoints/ConditionalAttributesClickOnPoints 4, ConditionalAttributes/ConditionalAttributesIntervalsAndComparisons and ConditionalsGallery/IntervalsAndComparisons.</para>
        /// </summary>
        [EldevexDescription("Condition.Inverse"),
        NotifyParentProperty(true), DefaultValue(false)]
        public bool Inverse {
            get {
                return m_inverse;
            }
            set {
            	// Inverse negates the whole interval test, so it matches values outside the range.
            	m_inverse = value;
	        	Float();
            }
        }
        
        /// <summary>
        /// Active property
        /// <para>Gets and sets whether this condition is active (true to evaluate it, false to discard it).</para>
		/// <para>In the ChartArea demo, see the usage of AnyData, ConditionalAttributes/ClickOnConditionalPoints/ConditionalAttributesClickOnPoints 1, ConditionalAttributes/ClickOnConditionalPoints/ConditionalAttributesClickOnPoints 3, ConditionalAttributes/ClickOnConditionalPoints/ConditionalAttributesClickOnPoints 4, ConditionalAttributes/ClickOnConditionalPoints/ConditionalAttributesClickOnPoints 5, ConditionalAttributes/ConditionalAttributesIntervalsAndComparisons, ConditionalAttributes/Index, ConditionalAttributes/Index 5, ConditionalsGallery/BitwiseOperators, ConditionalsGallery/CompareYToMovingAverage, ConditionalsGallery/Colors, ConditionalsGallery/Index, ConditionalsGallery/IntervalsAndComparisons, ConditionalsGallery/MinMaxConditions, ConditionalsGallery/Series and DataManipulation/DataManipulation 1.</para>
        /// </summary>
        [EldevexDescription("Condition.Active"),
        NotifyParentProperty(true), DefaultValue(true)]
        public bool Active {
            get {
                return m_active;
            }
            set {
            	// An inactive condition makes Matches return false for every point.
            	m_active = value;
	        	Float();
            }
        }
        /// <summary>
        /// DataElement property
        /// <para>Gets and sets which data element (value, X value, initial value) is to compared against the data element specified by this condition.</para>
		/// <para>In the ChartArea demo, see the usage of ConditionalAttributes/ClickOnConditionalPoints/ConditionalAttributesClickOnPoints 4, ConditionalAttributes/ConditionalAttributesIntervalsAndComparisons, ConditionalAttributes/XValueConditions and ConditionalsGallery/BitwiseOperators.</para>
        /// </summary>
        [EldevexDescription("Condition.DataElement"),
        NotifyParentProperty(true), DefaultValue(DataElement.YValue)]
        public DataElement DataElement {
            get {
                return m_dataElement;
            }
            set {
            	m_dataElement = value;
	        	Float();
            }
        }

        /// <summary>
		/// Evaluate method.
        /// <para>Evaluates this condition against the given value. This method uses the From and to values in conjunction with the value passed to evaluate the condition.</para>
        /// </summary>
        public bool Evaluate(double value) {
			bool interval, ti;
		    // Each bound is tested on its own. With From greater than To, no value passes, and
		    // with Inverse set every value passes. A NaN value fails both tests.
		    if (FromOpen)
				interval = value > m_from;
			else
				interval = value >= m_from;
			if (ToOpen)
				ti = value < m_to;
			else
				ti = value <= m_to;
			// By De Morgan this equals !(interval && ti): a value matches when it falls below the
			// lower bound or above the upper one.
			if (Inverse)
				return !interval || !ti;
			return interval && ti;
		}

        /// <summary>
        /// Casts the changed event for the owner of this object.
        /// </summary> 
        private void Float() {
            // A condition without an owner, such as one built by the public constructor, changes
            // without notifying anyone.
            if (owner != null)
                owner.OnConditionChanged();
        }


        /// <internalonly/>
		internal bool Matches(IData data, int series, int point) {
            IDataArray dataArray;
            // NaN marks that no fallback value exists; only the X branch supplies one.
            double value = Double.NaN;
			if (!Active)
				return false;

			switch(DataElement) {
			case DataElement.YValue:
				dataArray = data.Y;
				break;
			case DataElement.XValue:
				dataArray = data.X;
			    // When no X data exists, the X value becomes the 1-based point position, so point
			    // 0 is compared as 1.
			    value = point + 1;
				break;
			case DataElement.IniValue:
				dataArray = data.YFrom;
				break;
			default:
				// Any other element falls back to the YFrom data, just like IniValue.
				dataArray = data.YFrom;
				break;
			}
			// Stored data always takes priority over the position fallback; with no data and no
			// fallback the point never matches.
			if (dataArray.HasData)
				value = dataArray[series, point];
			else if (Double.IsNaN(value))
				return false;
			return Evaluate(value);
        }
    }
}
