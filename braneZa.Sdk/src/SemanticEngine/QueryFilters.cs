/*
 * Builds the WHERE-clause text for a query from per-field filter values, writing parameter
 * placeholders instead of the values themselves. QueryFilters maps field names to
 * QueryFilterValues lists, creating each list on first access from the repository field
 * definitions. GetFilterString works through three levels: each QueryFilterValue yields one
 * condition, each list joins its conditions into one group, and the dictionary ANDs the groups.
 * One ParameterDict is passed through every call, so each distinct value gets a single "@ParamN"
 * name that the whole string shares.
 */
namespace TorriRa.SemanticEngine
{
    using System;
    using System.Collections.Generic;
    using TorriRa.BusinessLayer.Repository;
    using TorriRa.Repository;

    public class QueryFilters : Dictionary<string, QueryFilterValues>
    {
        RepositoryFields _repositoryFields;

        // internal constructors prevents any derived classes from being instantiated outside of the defining assembly
        internal QueryFilters(RepositoryFields repositoryFields)
        {
            _repositoryFields = repositoryFields;
        }

        /// <summary>
        /// Joins the non-empty group of every field with " AND " in key order; fields whose list
        /// yields nothing are skipped, and an empty map gives an empty string.
        /// </summary>
        public string GetFilterString(ParameterDict parameters)
        {
            string filterString = string.Empty;
            foreach (String key in Keys)
            {
                string valueString = this[key].GetFilterString(parameters);
                if (!string.IsNullOrEmpty(valueString))
                {
                    if (!string.IsNullOrEmpty(filterString))
                        filterString += " AND ";
                    filterString += valueString;
                }
            }

            return filterString;
        }

        /// <summary>
        /// Hides the base indexer so that reading an unknown field adds an empty list bound to that
        /// field's definition, letting callers write filters[name].Add(...) without adding the
        /// field first.
        /// </summary>
        public new QueryFilterValues this[string fieldName]
        {
            get
            {
                if (!ContainsKey(fieldName))
                    Add(fieldName, new QueryFilterValues(_repositoryFields[fieldName] as QueryField));
                return base[fieldName];
            }
        }
    }

    public class QueryFilterValues : List<QueryFilterValue>
    {
        private QueryField _repositoryField;

        // internal constructors prevents any derived classes from being instantiated outside of the defining assembly
        internal QueryFilterValues(QueryField repositoryField)
        {
            _repositoryField = repositoryField;
        }

        internal QueryField RepositoryField { get { return _repositoryField; } }

        public string GetFilterString(ParameterDict parameters)
        {
            string filterString = string.Empty;            

            if (_repositoryField.FieldType == QueryField.QueryFieldType.DatabaseField)
            {
                foreach (QueryFilterValue qfv in this)
                {
                    string condition = qfv.GetFilterString(_repositoryField, parameters);
                    if (!string.IsNullOrEmpty(filterString))
                        filterString += " OR " + condition;
                    else
                        filterString = condition;
                }
                if (!string.IsNullOrEmpty(filterString))
                    filterString = "(" + filterString + ")";
            }
            else
            {
                // For XML metadata fields, exact matches become predicates inside one
                // Metadata.exist path test, while other comparisons are gathered separately and
                // ANDed after it as a parenthesised OR group.
                string andConditions = string.Empty;
                string orConditions = string.Empty;

                foreach (QueryFilterValue qfv in this)
                {
                    string condition = qfv.GetFilterString(_repositoryField, parameters);

                    if (qfv.ComparisonType == QueryFilterValue.QueryFilterType.exactMatch)
                    {
                        // These conditions end up inside an XQuery predicate, where the operator
                        // is the lowercase or.
                        if (!string.IsNullOrEmpty(andConditions))
                            andConditions += " or " + condition;
                        else
                            andConditions = condition;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(orConditions))
                            orConditions += " OR " + condition;
                        else
                            orConditions = condition;
                    }
                }

                // Exact values "x" and "y" with an empty ParameterDict give
                // Metadata.exist('Path[@Attr=sql:variable("@Param0") or
                // @Attr=sql:variable("@Param1")]') = 1, with Path and Attr taken from FieldPath
                // and ValueAttribute.
                if (!string.IsNullOrEmpty(andConditions))
                    filterString = "Metadata.exist('" + _repositoryField.FieldPath + "[" + andConditions + "]') = 1";

                if (!string.IsNullOrEmpty(orConditions))
                {
                    if (!string.IsNullOrEmpty(filterString))
                        filterString += " AND ";
                    filterString = filterString + '(' + orConditions + ')';
                }
            }

            return filterString;
        }
    }

    public class QueryFilterValue
    {
        public enum QueryFilterType { exactMatch, subString, lessThan, greaterThan };
        QueryFilterType _comparisonType;
        String _filterValue;

        public QueryFilterValue(QueryFilterValue.QueryFilterType filterType, string filterValue)
        {
            _comparisonType = filterType;
            _filterValue = filterValue;
        }

        public QueryFilterValue.QueryFilterType ComparisonType { get { return _comparisonType; } }
        public string Value { get { return _filterValue; } }

        internal string GetFilterString(QueryField repositoryField, ParameterDict parameters)
        {
            string conditionString = "";
            string value = Value;

            switch (repositoryField.FieldType)
            {
                case QueryField.QueryFieldType.XMLMetadataValueField:
                    switch (ComparisonType)
                    {
                        case QueryFilterValue.QueryFilterType.subString:
                            {
                                // The key is the upper-cased value, so "abc" and "ABC" share one
                                // placeholder, which the XQuery contains call reads through
                                // sql:variable.
                                conditionString =
                                    repositoryField.Name + ".Value.value('contains(@" + repositoryField.ValueAttribute + ", sql:variable(\"" + parameters[value.ToUpperInvariant()] + "\"))', 'bit') = 1";
                            }
                            break;
                        case QueryFilterValue.QueryFilterType.lessThan:
                            // Ordered comparisons have no XML form, so a lessThan or greaterThan
                            // value on an XML metadata field makes the whole filter string fail
                            // with NotSupportedException.
                            throw new NotSupportedException();
                        case QueryFilterValue.QueryFilterType.greaterThan:
                            throw new NotSupportedException();
                        default:
                            {
                                conditionString =
                                    "@" + repositoryField.ValueAttribute + "=sql:variable(\"" + parameters[value.ToUpperInvariant()] + "\")";
                            }
                            break;
                    }
                    break;
                default:
                    {
                        string comparison = "";
                        switch (ComparisonType)
                        {
                            case QueryFilterValue.QueryFilterType.subString:
                                {
                                    comparison = " LIKE ";
                                    // The wildcards become part of the parameter key, so "b" as a
                                    // substring and "b" as an exact match get different
                                    // placeholders.
                                    value = '%' + value + '%';
                                }
                                break;
                            case QueryFilterValue.QueryFilterType.lessThan:
                                comparison = " < ";
                                break;                            
                            case QueryFilterValue.QueryFilterType.greaterThan:
                                comparison = " > ";
                                break;
                            default:
                                comparison = " = ";
                                break;
                        }
                        conditionString = repositoryField.Name + comparison + parameters[value];
                    }
                    break;
            }            

            return conditionString;
        }
    }

    /// <summary>
    /// Maps each filter value to a placeholder name, so afterwards its pairs give the value behind
    /// every placeholder in the generated string.
    /// </summary>
    public class ParameterDict : Dictionary<String, String>
    {
        public new String this[String key]
        {
            get
            {
                // Names follow insertion order: with two keys already present the next new key
                // gets "@Param2", and repeating a key returns its existing name.
                if (!ContainsKey(key))
                    base[key] = "@Param" + Count;
                return base[key];
            }
        }
    }
}
