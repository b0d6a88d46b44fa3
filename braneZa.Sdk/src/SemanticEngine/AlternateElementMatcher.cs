/*
 * Finds candidate replacements for a report dependency among the elements of the dependency's
 * ReportToUse. CreateMatcher picks a matcher by dependency type. Each matcher's
 * FindAlternateElements compares the original element's stored semantic metadata with the report's
 * elements and wraps every compatible one as an RdlSemanticElement marked SaveType.Save. Data sets
 * qualify when every sub-dependency exists among their fields with the same name and type. Report
 * parameters qualify on data type and multi-value setting.
 */
using System.Collections.Generic;
using TorriRa.BusinessLayer.Repository;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.SemanticEngine
{
	internal abstract class AlternateElementMatcher
	{
		static ILogger LOGGER = LogManager.Instance.GetLogger("AlternateElementMatcher");

		protected Dependency _dependency = null;
		/// <summary>
		/// Kept per instance and never cleared, so a second call on the same matcher appends to
		/// what the first call found.
		/// </summary>
		protected IList<ISemanticElement> _alternateElements = new List<ISemanticElement>();

		protected AlternateElementMatcher(Dependency dependency)
		{
			this._dependency = dependency;
		}

		/// <summary>
		/// Only DataSet and ReportParameter dependencies get a matcher. Any other type, including
		/// data sources, yields null, so callers must check for null.
		/// </summary>
		public static AlternateElementMatcher CreateMatcher(Dependency dependency)
		{
			switch (dependency.DependencyType)
			{
				case ReportElementType.DataSet:
					return new DataSetMatcher(dependency);
				case ReportElementType.ReportParameter:
					return new ReportParameterMatcher(dependency);
			}
			return null;
		}


		public abstract IList<ISemanticElement> FindAlternateElements();
	}

	internal class DataSetMatcher : AlternateElementMatcher
	{
		public DataSetMatcher(Dependency dependency)
			: base(dependency)
		{ }

		public override IList<ISemanticElement> FindAlternateElements()
		{
			// Returns null here, unlike the empty list returned when the metadata has the wrong
			// type.
			ISemanticElement originalRdlSemanticElement = this._dependency.OriginalElement;
			if (originalRdlSemanticElement.RepositoryObject == null)
				// the dependency resolves to something not in the repository
				return null;

			DataSetMetadata originalSemanticProperties = this._dependency.OriginalElement.MetaData.SemanticProperties as DataSetMetadata;
			if (originalSemanticProperties != null)
			{
				foreach(RDL.DataSet alternateRdlDataset in this._dependency.ReportToUse.DataSets)
				{
					// Skips the original data set itself, so it never appears as its own
					// alternate.
					if(this._dependency.ObjectId != alternateRdlDataset.ObjectId)
					{
						// check all fields
						bool failedTest = false;
						// Every sub-dependency must find a field in the candidate. For example,
						// with sub-dependencies "Amount" and "Date", a data set with only "Amount"
						// fails. The check stops at the first sub-dependency with no match. With
						// no sub-dependencies at all, every other data set passes.
						foreach (ISubDependency alternateSemanticProperty in this._dependency.SubDependencies)
						{
							// search path index for matching fields in alternateRdlDataset
							bool foundField = false;
							foreach (Field field in alternateRdlDataset.Fields)
							{
								// A name match alone is not enough. The name must also appear in
								// the original metadata's fields, and that field's DataType must
								// equal the candidate field's TypeName.
								if (alternateSemanticProperty.Name == field.Name
										&& originalSemanticProperties.Fields.ContainsKey(alternateSemanticProperty.Name)
										&& originalSemanticProperties.Fields[alternateSemanticProperty.Name].DataType == field.TypeName)
								{
									foundField = true; // found a field
									break;
								}
							}
							if (!foundField)
							{
								failedTest = true; // failed here
								break;
							}
						}

						// we found something!
						if(!failedTest)
						{
							this._alternateElements.Add(new RdlSemanticElement(alternateRdlDataset, SaveType.Save));
						}
					}
				}
			}

			return this._alternateElements;
		}
	}

	internal class DataSourceMatcher : AlternateElementMatcher
	{
		public DataSourceMatcher(Dependency dependency)
			: base(dependency)
		{ }

		public override IList<ISemanticElement> FindAlternateElements()
		{
			// This matcher always reports no alternates.
			return null;
		}
	}

	internal class ReportParameterMatcher : AlternateElementMatcher
	{
		public ReportParameterMatcher(Dependency dependency)
			: base(dependency)
		{ }

		public override IList<ISemanticElement> FindAlternateElements()
		{
			ISemanticElement originalRdlSemanticElement = this._dependency.OriginalElement;
			if (originalRdlSemanticElement.RepositoryObject == null)
				// the dependency resolves to something not in the repository
				return null;

			ReportParameterMetadata originalSemanticProperties = this._dependency.OriginalElement.MetaData.SemanticProperties as ReportParameterMetadata;
			if (originalSemanticProperties != null)
			{
				foreach (RDL.ReportParameter alternateRdlParameter in this._dependency.ReportToUse.ReportParameters)
				{
					// The parameter's data type enum is compared through its string form against
					// the type string stored in the metadata. The original parameter itself is
					// excluded by its ObjectId.
					if (this._dependency.ObjectId != alternateRdlParameter.ObjectId
						&& originalSemanticProperties.DataType == alternateRdlParameter.DataType.ToString()
						&& originalSemanticProperties.MultiValue == alternateRdlParameter.MultiValue)
					{
						this._alternateElements.Add(new RdlSemanticElement(alternateRdlParameter, SaveType.Save));
					}
				}
			}

			return this._alternateElements;
		}
	}
}
