/*
 * Defines the two named root nodes of the field browser tree, one holding a report's data sets and
 * one its parameters; each name is fixed at construction, while its collection can be assigned or
 * replaced later.
 */
using TorriRa.RDL;

namespace TorriRa.UI.Controls {
	public class DataSetsCategory : ITypeCategory {
		private string _name;
		private DataSets _collection;

		public DataSetsCategory(string name) {
			_name = name;
        }

		public string Name {
			get {
				return _name;
			}
		}

		public DataSets Collection {
			get {
				return _collection;
			}
			set {
				_collection = value;
			}
		}
	}

	public class ParametersCategory : ITypeCategory {
		private string _name;
		private ReportParameters _collection;

		public ParametersCategory(string name) {
			_name = name;
		}

		public string Name {
			get { return _name; }
		}

		public ReportParameters Collection {
			get {
				return _collection;
			}
			set {
				_collection = value;
			}
		}
	}
}
