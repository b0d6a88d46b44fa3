using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;


namespace TorriRa.UI.Appearance {
    /// <summary>
    /// The following XAML is the C# code for the ResourceDictionary. If you want any of these DataTemplates
    /// to be available in any user control, then you need to first make sure the appropriate ResourceDictionary
    /// is initialized. You ask for the ResourceDictionary in the user controls XAML like:
    /// 
    ///  <object.Resources>      
    ///      <ResourceDictionary>
    ///          <ResourceDictionary.MergedDictionaries>
    ///              <ResourceDictionary Source="/braneZa.UI;component/appearance/datatemplates.xaml"/>
    ///          </ResourceDictionary.MergedDictionaries>
    ///      </ResourceDictionary>
    ///  </object.Resources>
    /// 
    /// If you are going to use the DataTemplates or Styles in your code (i.e. you don't intend to reference the
    /// ResourceDictionary in your xaml) go through the static Instance member, which loads the ResourceDictionary
    /// before the DataTemplates or Styles are used.
    /// </summary>
    public partial class DataTemplates : ResourceDictionary {

        #region DataTypeTemplates
        public static DataTemplate DatabaseQueryDataTypeTemplate {
            // This getter names the class explicitly, but it reads the same Instance as the
            // others.
            get { return (DataTemplate)DataTemplates.Instance["DatabaseQueryDataTypeTemplate"]; }
        }

        public static DataTemplate SqlRelationTypeDataTemplate {
            // Each getter looks its key up in the shared Instance. A key that isn't in the
            // dictionary comes back as null. A resource of another type throws
            // InvalidCastException at the cast.
            get { return (DataTemplate)Instance["SqlRelationTypeDataTemplate"]; }
        }
        #endregion DataTypeTemplates

        #region DataWizardTemplates
        public static DataTemplate DataSourceItemTemplate {
            get { return (DataTemplate)Instance["DataSourceItemTemplate"]; }
        }

        public static DataTemplate DataSetTableTypeItemTemplate {
            get { return (DataTemplate)Instance["DataSetTableTypeItemTemplate"]; }
        }

        public static DataTemplate DataSetViewTypeItemTemplate {
            get { return (DataTemplate)Instance["DataSetViewTypeItemTemplate"]; }
        }

        public static DataTemplate DataSetStoredProcedureTypeItemTemplate {
            get { return (DataTemplate)Instance["DataSetStoredProcedureTypeItemTemplate"]; }
        }

        public static DataTemplate ExpressionTemplate {
            get { return (DataTemplate)Instance["ExpressionTemplate"]; }
        }

        public static DataTemplate ExpressionTemplateWithNoIcon {
            get { return (DataTemplate)Instance["ExpressionTemplateWithNoIcon"]; }
        }

        public static DataTemplate IconTemplateForDataSourceType {
            get { return (DataTemplate)Instance["IconTemplateForDataSourceType"]; }
        }

        public static DataTemplate IconTemplateForDataSourceProvider {
            get { return (DataTemplate)Instance["IconTemplateForDataSourceProvider"]; }
        }

        public static DataTemplate IconTemplateForRdlType {
            get { return (DataTemplate)Instance["IconTemplateForRdlType"]; }
        }

        public static DataTemplate DataFieldTemplate {
            get { return (DataTemplate)Instance["DataFieldTemplate"]; }
        }
        #endregion DataWizardTemplates

        #region MatrixWizardTemplates
        public static DataTemplate MatrixEditorDynamicColumnGroupingDataTemplate {
            get { return (DataTemplate)Instance["MatrixEditorDynamicColumnGroupingDataTemplate"]; }
        }

        public static DataTemplate MatrixEditorDynamicColumnGroupingReportItemDataTemplate {
            get { return (DataTemplate)Instance["MatrixEditorDynamicColumnGroupingReportItemDataTemplate"]; }
        }

        public static DataTemplate MatrixEditorDynamicRowGroupingDataTemplate {
            get { return (DataTemplate)Instance["MatrixEditorDynamicRowGroupingDataTemplate"]; }
        }

        public static DataTemplate MatrixEditorDynamicRowGroupingReportItemDataTemplate {
            get { return (DataTemplate)Instance["MatrixEditorDynamicRowGroupingReportItemDataTemplate"]; }
        }

        public static DataTemplate MatrixEditorValueDataTemplate {
            get { return (DataTemplate)Instance["MatrixEditorValueDataTemplate"]; }
        }

        public static DataTemplate MatrixEditorValueDataReportItemTemplate {
            get { return (DataTemplate)Instance["MatrixEditorValueDataReportItemTemplate"]; }
        }

        public static DataTemplate MatrixEditorFilterDataTemplate {
            get { return (DataTemplate)Instance["MatrixEditorFilterDataTemplate"]; }
        }
        #endregion MatrixWizardTemplates

        public static DataTemplate ReportServerFolderItemTemplate {
            get { return (DataTemplate)Instance["ReportServerFolderItemTemplate"]; }
        }

        public static DataTemplate ReportServerReportItemTemplate {
            get { return (DataTemplate)Instance["ReportServerReportItemTemplate"]; }
        }

        #region QueryBuilderTemplates
        public static DataTemplate QueryBuilderColumnFilterDataTemplate {
            get { return (DataTemplate)Instance["QueryBuilderColumnFilterDataTemplate"]; }
        }

        public static DataTemplate QueryBuilderColumnFieldNameDataTemplate {
            get { return (DataTemplate)Instance["QueryBuilderColumnFieldNameDataTemplate"]; }
        }

        public static DataTemplate QueryBuilderColumnTableNameDataTemplate {
            get { return (DataTemplate)Instance["QueryBuilderColumnTableNameDataTemplate"]; }
        }
        #endregion QueryBuilderTemplates

        #region TableGroupingTemplates
        public static DataTemplate TableGroupingTreeTemplate {
            get { return (DataTemplate)Instance["TableGroupingTreeTemplate"]; }
        }

        public static DataTemplate TableRowTemplate {
            get { return (DataTemplate)Instance["TableRowTemplate"]; }
        }
        #endregion TableGroupingTemplates

        #region SqlEditorTemplates
        public static DataTemplate IconTemplateForSqlTable {
            get { return (DataTemplate)Instance["IconTemplateForSqlTable"]; }
        }
        #endregion SqlEditorTemplates

        #region Boiler Plate

        /// <summary>
        /// The constructor is private, so Instance is the only object of this class that code
        /// outside it can use. InitializeComponent loads the XAML resources into it.
        /// </summary>
        private DataTemplates() {
            InitializeComponent();
        }

        // Make the instance available as a field so people can ask for the instance and subsequently
        // ask for resources within the instance.
        public static readonly DataTemplates Instance = new DataTemplates();
        #endregion Boiler Plate
    }
}
