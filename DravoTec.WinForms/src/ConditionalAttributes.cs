namespace DravoTec.WinForms {
    using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Design;
    
    using DravoTec.WinForms.Internal;

	/// <summary>
    /// ConditionalAttributes class
	/// <para>The conditional attributes class encapsulates both overall conditional attribute's properties.</para> 
    /// </summary>
    /// <remarks>
    /// <para>The conditional attributes class encapsulates both overall conditional attribute's properties, and an <see cref="Condition"/> conditional expression for each conditional attribute that you add.</para>
    /// </remarks>
    [TypeConverter(typeof(InstanceDescriptorConverter))]
    public class ConditionalAttributes : PointAttributes, IPersistable, IConditionOwner, ILegendItem, IRequiresIndex, ILabelStoreHost {
        private IAttributesCollection m_conditionalAttributesCollection;
        /// <summary>
        /// -1 means the attributes apply to every series.
        /// </summary>
        private int m_series = -1;
        private Condition m_condition;
        private int m_index;

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
        public ConditionalAttributes() : base() {
			this.m_series = -1;
		}

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <param name="color"></param>
		public ConditionalAttributes(double from, double to, Color color) : this() {
			// This condition is created without an owner, so its changes raise no notifications
			// until Serialize reattaches one on read.
			m_condition = new Condition(from, to); 
			Color = color;
		}

        /// <internalonly/>
        void IPersistable.Serialize(bool write, IPersistBase p) {
            SerializeAttributes(write, p);
            p.Serialize("Series", ref m_series, -1);
            // After reading, the owner is reattached so later condition edits raise change
            // notifications again.
            m_condition = (Condition)p.Serialize("Condition", m_condition, "Condition", ObjFlags.None);
            if (!write && m_condition != null)
                m_condition.owner = this;
        }

        /// <internalonly/>
        void IOwnerAware.SetOwner(IAttributesCollection collect) {
            this.m_conditionalAttributesCollection = collect;
        } 

        /// <internalonly/>
		void IConditionOwner.OnConditionChanged() {
			// The collection is recalculated only in design mode; the legend is updated in every
			// mode.
			if (Ambient != null && Ambient.DesignMode)
				Cond();
			InvalidateLayout(RepaintFlags.UpdateLegend);
		}

		PointAttributes ILegendItem.Attributes {
			get {
				return this;
			}
		}

		void IRequiresIndex.SetIndex(int index) {
			this.m_index = index;
		}

		private void Cond() {
			if (m_conditionalAttributesCollection != null)
				((ConditionalAttributesCollection)m_conditionalAttributesCollection).Recalculate();
		}

		/// <internalonly/>
		protected internal override bool SetAttribute(AttributeCode attributeCode, object attributeValue) {
		    // Changing Text also renames this entry in the owning collection at its stored index,
		    // so the index must be set before this runs.
		    if (m_conditionalAttributesCollection != null && attributeCode == AttributeCode.Text) {
		        m_conditionalAttributesCollection.SetName(m_index, (String)attributeValue);
		    }
            return base.SetAttribute(attributeCode, attributeValue);
        }

		internal bool IsVisibleFor(IData data, int series, int point) {
		    // Three things must all hold: a condition exists, the series matches or is -1, and the
		    // data satisfies the condition.
		    return (m_condition != null && (m_series == -1 || m_series == series) && m_condition.Matches(data, series, point));
		}
        [EldevexDescription("ConditionalAttributes.Condition"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Condition Condition {
            get {
                // The getter creates the condition on first access with this as its owner, so it
                // never returns null.
                if (m_condition == null)
                    m_condition = new Condition(this);
                return m_condition;
            }
        }
        /// <summary>
        /// Series property
        /// <para>Series that the conditional attributes are applied to.</para> 
		/// <para>Use this property of the <see cref="ConditionalAttributes"/> class to set a series that will use data conditioning. Specify a <see cref="Condition"/> in the ConditionalAttributes that will set the nature of the overriding colors.</para>
        /// </summary>
        [TypeConverter(typeof(SeriesIndexConverter)), DefaultValue(-1), EldevexDescription("ConditionalAttributes.Series"),
        NotifyParentProperty(true)]
        public int Series {
            get {
                return m_series;
            }
            set {
                m_series = value;
                // The value is kept locally and also passed to the base class, then the collection
                // is recalculated.
                base.Series = value;
                Cond();
            }
        }

        /// <summary>
        /// Gets the name of this object.
        /// </summary>
        /// <returns>The name of this object.</returns>
        public override string ToString() {
            // The display name is the Text attribute, the same name SetAttribute passes to the
            // collection.
            return Text;
        }
    }
}
