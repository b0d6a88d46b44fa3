/*
 * Adapts a stored procedure or table-valued function argument to the Parameter contract: its name
 * comes from the bound field, its relation is fixed at Equal, and the DbParameter it carries is
 * exposed through the Parameter property of IHasParameterValue.
 */
using System.Data.Common;
using TorriRa.BusinessLayer.DataAccess.Sql;

namespace TorriRa.RDLReportEngine.DataAccess {
    /// <summary>
    /// Summary description for SPParameterImpl.
    /// </summary>
    internal class SPParameterImpl : Parameter, IHasParameterValue {
        /// <summary>
        /// Backing field for Field property.
        /// </summary>
        private TableField _field;

        /// <summary>
        /// Backing field for Parameters property.
        /// </summary>
        private Parameters _parameters;

        /// <summary>
        /// Backing field for Parameter property.
        /// </summary>
        private DbParameter _value;

        public SPParameterImpl(Parameters parent, TableField field, DbParameter value) {
            _field = field;
            _parameters = parent;
            _value = value;
        }

        public override TableField Field {
            get {
                return _field;
            }
            set {
                _field = value;
            }
        }

        /// <summary>
        /// Always reports Equal; assignments are discarded.
        /// </summary>
        public override RelationType Relation {
            get {
                return RelationType.Equal;
            }
            set {
                // nothing!
            }
        }

        /// <summary>
        /// Read from the field on each call, so renaming the field renames the parameter;
        /// assignments are ignored.
        /// </summary>
        public override string Name {
            get {
                return _field.Name;
            }
            set {
                // nothing!
            }
        }

        /// <summary>
        /// Unlike ParameterImpl, no marker is added: the name is returned bare, without an @ prefix
        /// and without "?".
        /// </summary>
        public override string DBName {
            get {
                return Name;
            }
        }

        public DbParameter Parameter {
            get {
                return _value;
            }
            set {
                _value = value;
            }
        }

        public override Parameters Parameters {
            get {
                return _parameters;
            }
        }
    }
}
