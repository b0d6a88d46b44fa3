/*
 * Builds and holds an ordered list of FieldMap entries, each pairing a data source field with the
 * way a chart uses it. FillFromSchema asks the DataSourceSettings' DataProvider for its item
 * properties and hands them to BuildFieldMaps. BuildFieldMaps infers a usage from each property's
 * type code, then adjusts it using the settings' Style flags and the number of fields of each
 * kind. The remaining members pass straight through to an internal ArrayList. The settings must be
 * present, through the constructor or the DataSourceSettings property, before a build, because
 * both BuildFieldMaps and InferFieldMap read _ds.Style.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace DravoTec.WinForms
{
    /// <summary>
    /// Represents an strongly typed collection of <see cref="FieldMap"/> objects.
    /// </summary>
    /// <remarks>
    /// Use the properties and methods of the <b>FieldMapCollection</b> class to add, remove, or find a <see cref="FieldMap"/> within the collection.
    /// </remarks>
    public sealed class FieldMapCollection : ICollection
    {
        ArrayList _list;
        /// <summary>
        /// Stays null when the parameterless constructor is used, until the internal
        /// DataSourceSettings property assigns it.
        /// </summary>
        DataSourceSettings _ds;

        public FieldMapCollection()
        {
            _list = new ArrayList();
        }

        public FieldMapCollection(DataSourceSettings dataSourceSettings)
            : this()
        {
            _ds = dataSourceSettings;
        }

        internal DataSourceSettings DataSourceSettings
        {
            get { return _ds; }
            set { _ds = value; }
        }

        internal void BuildFieldMaps(PropertyDescriptorCollection pdc)
        {
            int i, count = pdc.Count;
            // A rebuild discards every existing entry, including ones added by hand, and reserves
            // one slot per property.
            _list.Clear();
            _list.Capacity = count;
            DataSourceStyles ds = _ds.Style;

            int nValueCount = 0, nXValueCount = 0, nLabelCount = 0;
            
            // is 0 based
            for (i = 0; i < count; ++i)
            {
                PropertyDescriptor prop = pdc[i];
                TypeCode tc = Type.GetTypeCode(prop.PropertyType);
                FieldUsage usage = InferFieldMap(tc);

                // Only the first field inferred as XValue keeps that usage. Later ones become
                // NotUsed, and the same rule applies to labels below.
                if (usage == FieldUsage.XValue)
                {
                    nXValueCount++;
                    if (nXValueCount > 1)
                        usage = FieldUsage.NotUsed;
                }
                else if (usage == FieldUsage.Label)
                {
                    nLabelCount++;
                    if (nLabelCount > 1)
                        usage = FieldUsage.NotUsed;
                }
                else if (usage == FieldUsage.Value)
                {
                    // ReadXValues is checked before ReadYFromValues, so it wins when both flags
                    // are set. Value fields at even positions in the value count (0, 2, 4...) are
                    // reassigned, which pairs them with the next one. For example, three int
                    // fields under ReadXValues give XValue, Value, XValue.
                    if ((ds & DataSourceStyles.ReadXValues) != 0)
                    {
                        if ((nValueCount & 1) == 0)
                            usage = FieldUsage.XValue;
                    }
                    else if ((ds & DataSourceStyles.ReadYFromValues) != 0)
                    {
                        if ((nValueCount & 1) == 0)
                            usage = FieldUsage.FromValue;
                    }
                    // This counts every numeric field, including those just turned into XValue or
                    // FromValue. Those reassigned fields never increase nXValueCount.
                    nValueCount++;
                }

                FieldMap fm = new FieldMap();
                fm.Usage = usage;
                fm.Name = prop.Name;
                fm.DisplayName = prop.DisplayName;
                _list.Add(fm);
            }

            // no values: clear all fields
            if (nValueCount == 0 && (nLabelCount > 0 || nXValueCount > 0))
            {
                foreach (FieldMap fm in _list)
                    fm.Usage = FieldUsage.NotUsed;
                return;
            }

            // values and x-values present: the label field is not needed
            if (nLabelCount > 0 && nXValueCount > 0)
            {
                foreach (FieldMap fm in _list)
                {
                    if (fm.Usage == FieldUsage.Label)
                        fm.Usage = FieldUsage.NotUsed;
                }
            }
        }

        /// <summary>
        /// Boolean counts as numeric, and Char and String count as labels. DateTime becomes a label
        /// only when the DatesAsLabels style is set, and an x-value otherwise. Object, DBNull and
        /// Empty fields are not used.
        /// </summary>
        private FieldUsage InferFieldMap(TypeCode tc)
        {
            switch (tc)
            {
                case TypeCode.Empty:
                case TypeCode.DBNull:
                case TypeCode.Object:
                    return FieldUsage.NotUsed;
                case TypeCode.Char:
                    return FieldUsage.Label;
                case TypeCode.Boolean:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return FieldUsage.Value;
                case TypeCode.DateTime:	
                    if ((_ds.Style & DataSourceStyles.DatesAsLabels) != 0)
                        return FieldUsage.Label;
                    return FieldUsage.XValue;
                case TypeCode.String:
                    return FieldUsage.Label;
                default:
                    return FieldUsage.NotUsed;
            }
        }

        /// <summary>
        /// Gets the <see cref="FieldMap"/> at the specified index.
        /// </summary>
        public FieldMap this[int n]
        {
            get
            {
                return (FieldMap)_list[n];
            }
            set
            {
                _list[n] = value;
            }
        }

        public void FillFromSchema()
        {
            // A missing settings object and a missing provider both raise the same resource
            // message.
            if (_ds == null) throw new InvalidOperationException(Chart.GetResourceString("ErrNoDataSource"));
            if (_ds.DataProvider == null) throw new InvalidOperationException(Chart.GetResourceString("ErrNoDataSource"));
            // The item properties returned by the provider determine the order of the resulting
            // entries.
            PropertyDescriptorCollection pdc = _ds.DataProvider.GetItemProperties();
            BuildFieldMaps(pdc);
        }

        #region ICollection Members

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        public void Clear()
        {
            _list.Clear();
        }

        /// <summary>
        /// This is static so callers can test a reference that may itself be null.
        /// </summary>
        public static bool IsNullOrEmpty(FieldMapCollection fields)
        {
            return fields == null || fields.Count == 0;
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// The untyped interface version. The public CopyTo below accepts only FieldMap arrays.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            _list.CopyTo(array, index);
        }

        object ICollection.SyncRoot
        {
            get { return _list.SyncRoot; }
        }

        bool ICollection.IsSynchronized
        {
            get { return _list.IsSynchronized; }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Entries come back as object and must be cast to FieldMap. The list itself does not
        /// restrict what the indexer setter stores.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion

        #region custom methods

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
            return;
        }

        public int IndexOf(FieldMap obj)
        {
            return _list.IndexOf(obj);
        }

        public bool Contains(FieldMap item)
        {
            return _list.Contains(item);
        }

        public void Remove(FieldMap item)
        {
            _list.Remove(item);
        }

        public void AddRange(FieldMap[] items)
        {
            _list.AddRange(items);
        }

        public void Add(FieldMap item)
        {
            _list.Add(item);
        }

        public void Insert(int index, FieldMap item)
        {
            _list.Insert(index, item);
        }

        public void CopyTo(FieldMap[] items, int index)
        {
            _list.CopyTo(items, index);
        }

        #endregion
    }
}
