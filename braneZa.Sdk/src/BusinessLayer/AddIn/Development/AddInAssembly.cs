using System;
using TorriRa.RDL;    
using System.Windows.Forms;


namespace TorriRa.BusinessLayer.AddIn.Development
{
    /// <summary>
    /// All the AddIns assemblies must be derived from this class. These report add-ins will be
    /// plugged into the Report Engine application at runtime.
    ///
    /// Each AddInAssembly implementation should create 2 constructors. One constructor that takes an 
    /// argument of a RDL Report and uses the initialize method to base class with the instance of
    /// the RDL report. This constructor will be called when the AddIn developer directly instantiates
    /// class in code.
    /// The other constructor should call the base class's default constructor only. This is the one
    /// called during reflection instantiation. Report property will be set by the parent report editor
    /// appllication through reflection, after the instance has been created.
    /// </summary>
    [CLSCompliant(true)]
    public abstract class AddInAssembly
    {
        /// <summary>
        /// Reflection loading needs this; Report stays null until the host sets it after creating
        /// the instance.
        /// </summary>
        protected AddInAssembly()
        {
            //no-op, need this constructor so reflection won't complain about missing default constructor
        }

        /// <summary>
        /// For add-ins created directly in code with the report already available.
        /// </summary>
        protected AddInAssembly(TorriRa.RDL.Report report)
        {
            _report = report;
        }

        //Id of this add-in - must be unique and constant between different versions
        public abstract Guid AddInId { get; }
        //Name of this add-in
        public abstract String Name { get; }
        //Description of this add-in
        public abstract String Description { get; }

        //Add-in controls.
        public abstract UserControl[] GetAddInControls();

        /// <summary>
        /// No setter is shown; the host is described as filling this through reflection, so the
        /// field name matters to that code.
        /// </summary>
        private TorriRa.RDL.Report _report;
        public TorriRa.RDL.Report Report
        {
            get { return _report; }
        }
    }
}
