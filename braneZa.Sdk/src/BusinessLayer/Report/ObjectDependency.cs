namespace TorriRa.BusinessLayer.Report
{
    /// <summary>
    /// Defines the structure of an object dependency for use in the Report.Validate and Report.FixDependencyErrors functions.
    /// </summary>
    public struct ObjectDependency
    {
        /// <summary>
        /// Stores the type of the dependency.
        /// </summary>
        private ReportElementType _type;

        /// <summary>
        /// Stores the name of the dependency.
        /// </summary>
        private string _name;

        /// <summary>
        /// Stores the scope of the dependency - not currently used.
        /// </summary>
        private string _scope;

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="inType">The type of the dependency</param>
        /// <param name="inName">The name of the dependency</param>
        /// <param name="inScope">The scope of the dependency.  This param may go away and is notcurrently used.</param>
        public ObjectDependency(ReportElementType inType, string inName, string inScope)
        {
            // The fields are set only here, so an instance never changes after construction.
            // default(ObjectDependency) leaves Name and Scope null and Type at the enum's zero
            // value.
            _type = inType;
            _name = inName;
            _scope = inScope;
        }

        /// <summary>
        /// Gets the type of the dependency.
        /// </summary>
        public ReportElementType Type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Gets teh name of the depnendency.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Gets the scope of the dependency. Not currently used.
        /// </summary>
        public string Scope
        {
            get
            {
                return _scope;
            }
        }

        /// <summary>
        /// Two dependencies are equal when their type, name and scope match.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>True if the dependencies are equal.</returns>
        public override bool Equals(object obj)
        {
            // Null and any object that is not a boxed ObjectDependency compare unequal.
            if (obj is ObjectDependency)
            {
                ObjectDependency other = (ObjectDependency)obj;
                // string.Compare is case-sensitive and uses the current culture. Two null strings
                // compare as 0, so dependencies with null names match. Scope still takes part in
                // equality even though it is described as unused.
                if (Type == other.Type && string.Compare(Name, other.Name) == 0 && string.Compare(Scope, other.Scope) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Overriding the GetHashCode function is required to use ObjectDependency instances as Hastable keys.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
