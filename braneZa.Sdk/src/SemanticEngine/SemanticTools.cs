/*
 * Imports a semantic element from the repository into an open report as undoable commands.
 * AddSemanticElementToReport gathers each executed command into one composite and, if anything
 * fails, undoes them newest first before rethrowing as a SemanticException. The core routine
 * settles direct dependencies first: it reuses ones already in the report, imports missing ones
 * recursively and records name replacements. It then parses the element's stored XML, builds and
 * executes the add command matching its type, and finally clears the report's replacement list.
 * HasDependencyOnDataset looks only at direct dependencies.
 */
using System;
using System.Collections.Generic;
using Commands = TorriRa.BusinessLayer;
using TorriRa.BusinessLayer;
using System.Xml;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.Logging;
using rdl = TorriRa.RDL;
using reports = TorriRa.BusinessLayer.Report;

namespace TorriRa.SemanticEngine
{
    public class SemanticTools
    {
        private static readonly ILogger LOGGER = SDK.GetLogger(typeof(SemanticTools));

        /// <summary>
        /// The returned composite holds commands that have already run, so the caller can undo the
        /// whole import, dependencies included, as one unit. sizeAndPos is read only in the
        /// report-item branch; the nested dependency imports pass null.
        /// </summary>
        public static Commands.CompositeCommand AddSemanticElementToReport(rdl.Report rdlReport,
            reports.IReportItemContainer rdlParent, TorriRa.BusinessLayer.Repository.ISemanticElement element,
            SizeAndPosition<double?>? sizeAndPos)
        {
            Commands.CompositeCommand commands = new Commands.CompositeCommand();
            
            try
            {
                AddSemanticElementCore(rdlReport, rdlParent, element, sizeAndPos, commands);
            }
            catch (Exception ex)
            {
                // Undoing from last to first removes the element before the dependencies added
                // ahead of it. Only commands appended to the composite are undone; one that failed
                // to execute was never added.
                for( int i = commands.Count - 1; i >= 0; i--)
                {
                    commands[i].Unexecute();
                }
                if (ex is SemanticException) throw;
                throw new SemanticException(ex, "SemanticEngine.Error.GeneralError"); 
            }

            return commands;
        }

        /// <summary>
        /// Returns the report object that was added, so the calling level can compare its name with
        /// the name its dependency recorded. Each executed command is appended to commands in
        /// execution order.
        /// </summary>
        private static reports.IPersistible AddSemanticElementCore(rdl.Report rdlReport,
            reports.IReportItemContainer rdlParent, TorriRa.BusinessLayer.Repository.ISemanticElement reportElement,
            SizeAndPosition<double?>? sizeAndPos, Commands.CompositeCommand commands)
        {
            // Each replacement maps a dependency's recorded name to the name it ends up with in
            // this report. For example, a data source saved as DataSource1 but present here as
            // DataSource2 gives a DataSource1 to DataSource2 entry.
            IList<reports.ObjectReplacement> replacements = new List<reports.ObjectReplacement>();

            // go 1 level deep for data dependencies; settle them first
            // SEMANTIC STEP 2: REUSE PRELIMINARIES, PART 2: MOST DEPENDENCIES
            foreach( Dependency dependency in reportElement.MetaData.Dependencies)
            {
                reports.IPersistible depRdl = null;
                // There are three cases. If the dependency still points at its original element,
                // that element is looked up in the report by id and imported only if absent. A
                // substitute element whose report object isn't loaded yet is imported. A
                // substitute that is already loaded only needs its name checked.
                if (ReferenceEquals(dependency.OriginalElement, dependency.ElementToUse))
                {
                    // we're using it it, using the current object                   
                    depRdl = rdlReport.FindById(dependency.ObjectId, dependency.DependencyType);
                    // if we don't have the dependency, add it automatically.
                    if( depRdl == null )
                    {
                        // A recursive import with no parent and no position; the nested call
                        // appends its own commands to the same composite.
                        depRdl = AddSemanticElementCore(rdlReport, null, dependency.ElementToUse, null, commands);
                    }
                    if (dependency.OriginalName.Equals(depRdl.Name) == false)
                    {
                        reports.ObjectReplacement replacement = new reports.ObjectReplacement(dependency.DependencyType,
                            dependency.OriginalName, depRdl.Name);
                        replacements.Add(replacement);
                    }
                }
                else if (dependency.ElementToUse.RdlObject == null) // if repository version not already imported, import it
                {
                    depRdl = AddSemanticElementCore(rdlReport, null, dependency.ElementToUse, null, commands);
                    if (dependency.OriginalName.Equals(depRdl.Name) == false)
                    {
                        reports.ObjectReplacement replacement = new reports.ObjectReplacement(dependency.DependencyType,
                            dependency.OriginalName, depRdl.Name);
                        replacements.Add(replacement);
                    }
                }
                else if (dependency.OriginalName.Equals(dependency.ElementToUse.Name) == false)
                {
                    // confirm names are the same; if not, replace them.
                    reports.ObjectReplacement replacement = new reports.ObjectReplacement(dependency.DependencyType,
                        dependency.OriginalName, dependency.ElementToUse.Name);
                    replacements.Add(replacement);
                }
            }

            // STEP 1: Convert the RepositoryObject's XML into an XML object
            XmlDocument xmlDoc = new XmlDocument();
            // The stored data must have exactly one top-level node. An XML declaration or a
            // top-level comment is also a child node of XmlDocument and would fail this check.
            xmlDoc.LoadXml(reportElement.RepositoryObject.XmlData);
            if (xmlDoc.ChildNodes.Count != 1)
            {
                if (LOGGER.IsErrorEnabled)
                {
                    LOGGER.Error("Malformed rdl report item (it has " + xmlDoc.ChildNodes.Count + " top-level nodes)");
                }
                throw new SemanticException("SemanticEngine.Error.CorruptedData.InvalidXmlFormat"); 
            }
            XmlNode importedNode = xmlDoc.FirstChild;
            if (importedNode == null)
            {
                if( LOGGER.IsErrorEnabled)
                {
                    LOGGER.Error("Failed to retrieve RDL node from XML");
                }
                throw new SemanticException("SemanticEngine.Error.CorruptedData.InvalidXmlFormat");
            }

            reports.IPersistible rdlObject = null;

            // The replacements are attached just below, after the dependency loop. By then the
            // Clear that each nested import runs at its end has already happened, so it doesn't
            // drop this call's entries.
            Commands.IUndoableCommand lastCommand = null;

            // SEMANTIC STEP 2: REUSE PRELIMINARIES, PART 1
            rdlReport.ObjectReplacementList.AddRange(replacements);

            // STEP 2: Run the add command if rdl_report is the top-level node, or simply add it to the result structure
            if (reportElement.RepositoryObject.Type.Equals(String.Format("RDL.{0}", "DataSet")))
            {
                // Type strings take the form RDL followed by a dot and the tag, as
                // RdlSemanticElement writes them. Data sets, data sources and parameters are
                // parsed from the node and wrapped in an add command that is executed in the
                // shared step below.
                rdl.DataSet dataset = rdl.ReportItemFactory.CreateDataSet(importedNode);
                lastCommand = new AddDataSetCommand(rdlReport, dataset);
                rdlObject = dataset;
            }
            else if (reportElement.RepositoryObject.Type.Equals(
                    String.Format("RDL.{0}", "DataSource")))
            {
                rdl.DataSource dataSource = rdl.ReportItemFactory.CreateDataSource(importedNode);
                lastCommand = new AddDataSourceCommand(rdlReport, dataSource);
                rdlObject = dataSource;
            }
            else if (reportElement.RepositoryObject.Type.Equals(
                  String.Format("RDL.{0}", "ReportParameter")))
            {
                rdl.ReportParameter param = rdl.ReportItemFactory.CreateReportParameter(importedNode);
                lastCommand = new AddReportParameterCommand(rdlReport, param);
                rdlObject = param;
            }
            else if (reportElement.RepositoryObject.Type.Equals(
                  String.Format("RDL.{0}", "EmbeddedImage")) && rdlParent == null)
            {
                // Only a standalone image with no parent container comes here; an image with a
                // parent goes to the report-item branch.
                rdl.EmbeddedImage img = rdl.ReportItemFactory.CreateEmbeddedImage(importedNode);
                AddEmbeddedImageCommand cmd = new AddEmbeddedImageCommand(rdlReport, img);
                // the add embedded image command actually adds a copy of the input, so we need to put 
                // images properly into the rdlObject.
                cmd.Execute();
                // Because cmd has already run, lastCommand stays null and the shared step below
                // does not execute it again.
                rdlObject = cmd.ImageAfterAdd;
                commands.Add(cmd);
            }
            else
            {
                // Everything else is treated as a report item placed inside rdlParent. The factory
                // reports the created item through parent, which becomes the return value.
                rdl.ReportItem parent = null;
             
                try
                {
                    // SEMANTIC STEP 9: CORRECT SIZE (IF APPLICABLE)
                    ReportItemMetadata imd = reportElement.MetaData.SemanticProperties as ReportItemMetadata;
                    // When the element carries report item metadata, its stored height and width,
                    // converted to inches, replace the caller's size while the caller's top and
                    // left are kept.
                    if (imd != null)
                    {
                        rdl.RDLSize size = new rdl.RDLSize();
                        size.FromString(imd.RDLHeight);
                        double height = size.Inches;
                        size.FromString(imd.RDLWidth);
                        double width = size.Inches;
                        sizeAndPos = new SizeAndPosition<double?>(sizeAndPos.Value.Top, sizeAndPos.Value.Left, height, width);
                    }

                    lastCommand = ReportItemCommandFactory.Instance.CreateAddFromXmlCommand(importedNode, rdlReport, rdlParent,
                        sizeAndPos.Value, out parent);

                    // This exception is caught just below and rewrapped, so callers see the
                    // invalid-format error like any other failure while creating the command.
                    if (lastCommand == null)
                    {
                        throw new SemanticException("SemanticEngine.Error.GeneralError");
                    }

                }
                catch (Exception ex)
                {
                    // serious business logic error; this shouldn't happen after import.
                    // indicates someone brought a broken XDA into their system
                    if (LOGGER.IsErrorEnabled)
                    {
                        LOGGER.Error("Exception caught when creating add command with XML node: " +
                            ex.Message);
                    }

                    throw new SemanticException(ex, "SemanticEngine.Error.CorruptedData.InvalidXmlFormat");
                }

                rdlObject = parent;
                
            }
            

            if (lastCommand != null)
            {
                // A false result throws before the command is added, so the rollback in
                // AddSemanticElementToReport won't try to undo it.
                bool ret = lastCommand.Execute();
                if (ret == false)
                {
                    throw new SemanticException("SemanticEngine.Error.GeneralError");
                }
                commands.Add(lastCommand);
            }

            // SEMANTIC STEP 10: A LITTLE HOUSE KEEPING AND WE'RE DONE
            try
            {
                // we shouldn't have items from Remote Repositories in the DB at all,
                // but (because we allow saving...) if we for some reason do, refresh them to their original (if they are changed)
                if (reportElement.RepositoryObject.FromRemoteRepository)
                {
                    // A failure here is only logged; the import itself has already succeeded and
                    // stays in place.
                    reportElement.RepositoryObject.SaveRemoteObject();
                }
            }
            catch( TorriRa.Repository.RepositoryException ex)
            {
                LOGGER.Error("Attempted to save repository object with name=" + reportElement.RepositoryObject.Name + " and guid=" + reportElement.RepositoryObject.Guid + ". " + ex.Message);
            }
            // Emptied on success so that replacements from this import don't apply to later ones.
            rdlReport.ObjectReplacementList.Clear();

            return rdlObject;
        }

        /// <summary>
        /// Checks direct dependencies only; a data set reached through a dependency's own
        /// dependencies doesn't count.
        /// </summary>
        public static bool HasDependencyOnDataset(TorriRa.BusinessLayer.Repository.ISemanticElement element)
        {
            foreach (Dependency dep in element.MetaData.Dependencies)
            {
                if (dep.DependencyType == reports.ReportElementType.DataSet)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
