using DravoTec.WinForms.Internal;
using System.ComponentModel;

namespace DravoTec.WinForms
{
    /// <summary>
    /// Represents a field in the data source and an associated usage, e.g. how the field is used.
    /// </summary>
    [TypeConverterAttribute(typeof(DravoTec.WinForms.Internal.InstanceDescriptorConverter))]
    public class FieldMap : IPersistable
    {
        /// <summary>
        /// Together with _displayName and _usage, these are the fields read and written by
        /// Serialize.
        /// </summary>
        string _fieldName;
        string _displayName;
        FieldUsage _usage;

        public FieldMap()
        {
        }

        /// <summary>
        /// The display name stays null here, so DisplayName returns the field name until one is
        /// set.
        /// </summary>
        public FieldMap(string fieldName, FieldUsage usage)
        {
            _fieldName = fieldName;
            _usage = usage;
        }

        #region IPersistable Members

        void IPersistable.Serialize(bool writing, IPersistBase p)
        {
            p.Serialize("Name", ref _fieldName);
            p.Serialize("DisplayName", ref _displayName);
            // Usage is passed by value with FieldUsage.Default as its default, and the returned
            // value is stored back.
            _usage = (FieldUsage)p.Serialize("Usage", _usage, FieldUsage.Default);
        }

        #endregion

        /// <summary>
        /// Gets or sets the name of the field.
        /// </summary>
        /// <value>The name of the field.</value>
        public string Name
        {
            set
            {
                _fieldName = value;
            }
            get
            {
                return _fieldName;
            }
        }

        /// <summary>
        /// Gets or sets the name of the field as displayed in the user interface.
        /// </summary>
        /// <value>The name.</value>
        public string DisplayName
        {
            set
            {
                _displayName = value;
            }
            get
            {
                // Falls back to the field name when no display name was set, so the UI always has
                // text to show.
                if (_displayName == null)
                    return _fieldName;
                return _displayName;
            }
        }

        /// <summary>
        /// Gets or sets the usage.
        /// </summary>
        /// <value>The usage.</value>
        public FieldUsage Usage
        {
            set
            {
                _usage = value;
            }
            get
            {
                return _usage;
            }
        }
    }
}
