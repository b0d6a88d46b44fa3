/*
 * Maps an XML node's element name to a ReportItemType, using one shared instance whose readonly
 * fields hold the lower-cased names of the RDL object types. The node name is lower-cased before
 * comparison, so matching ignores case: a node named Textbox becomes textbox and matches
 * RDL_NODE_TYPE_TEXTBOX, built from TextBox. Names matching none of the eight fields are logged as
 * errors and give null rather than an exception. The logger is created lazily and kept in a static
 * field.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
   /// <summary>
   /// A convenient way to manage RDL object names
   /// </summary>
   public class RdlObjectTypeStringConstants
   {
      /// <summary>
      /// The private constructor leaves s_instance, reached through Instance, as the only way to
      /// use the class.
      /// </summary>
      private RdlObjectTypeStringConstants() { }

      //
      //   Get the type of RDL object
      //

      /// <summary>
      /// Get report item type by the xml node
      /// </summary>
      public ReportItemType? GetReportItemType(XmlNode xmlNode)
      {
         ReportItemType? reportItemType = null;

         // The fields are already lower case, so lowering the node name is enough for a
         // case-insensitive match.
         string nodeName = xmlNode.Name.ToLower();
         if (nodeName.Equals(Instance.RDL_NODE_TYPE_CHART))
         {
            reportItemType = ReportItemType.Chart;
         }
         else if (nodeName.Equals(Instance.RDL_NODE_TYPE_EMBEDDED_IMAGE))
         {
            reportItemType = ReportItemType.EmbeddedImage;
         }
         else if (nodeName.Equals(Instance.RDL_NODE_TYPE_LINE))
         {
            reportItemType = ReportItemType.Line;
         }
         else if (nodeName.Equals(Instance.RDL_NODE_TYPE_LIST))
         {
            reportItemType = ReportItemType.List;
         }
         else if (nodeName.Equals(Instance.RDL_NODE_TYPE_MATRIX))
         {
            reportItemType = ReportItemType.Matrix;
         }
         else if (nodeName.Equals(Instance.RDL_NODE_TYPE_RECTANGLE))
         {
            reportItemType = ReportItemType.Rectangle;
         }
         else if (nodeName.Equals(Instance.RDL_NODE_TYPE_TABLE))
         {
            reportItemType = ReportItemType.Table;
         }
         else if (nodeName.Equals(Instance.RDL_NODE_TYPE_TEXTBOX))
         {
            reportItemType = ReportItemType.TextBox;
         }
         else
         {
            // Unknown node names do not throw; the caller must handle a null result.
            if (Logger.IsErrorEnabled) Logger.Error(
                "AddReportItemByXmlNodeCommand - unknown type in RDL node: " + xmlNode.Name);
            return null;
         }

         return reportItemType;
      }

      //
      // All types of the RDL objects
      //
      public readonly string
          RDL_NODE_TYPE_CHART = Constants.RdlObjectType.Chart.ToString().ToLower();
      public readonly string
          RDL_NODE_TYPE_EMBEDDED_IMAGE = Constants.RdlObjectType.EmbeddedImage.ToString().ToLower();
      public readonly string
          RDL_NODE_TYPE_LINE = Constants.RdlObjectType.Line.ToString().ToLower();
      public readonly string
          RDL_NODE_TYPE_LIST = Constants.RdlObjectType.List.ToString().ToLower();
      public readonly string
          RDL_NODE_TYPE_MATRIX = Constants.RdlObjectType.Matrix.ToString().ToLower();
      public readonly string
          RDL_NODE_TYPE_RECTANGLE = Constants.RdlObjectType.Rectangle.ToString().ToLower();
      public readonly string
          RDL_NODE_TYPE_TABLE = Constants.RdlObjectType.Table.ToString().ToLower();
      public readonly string
          RDL_NODE_TYPE_TEXTBOX = Constants.RdlObjectType.TextBox.ToString().ToLower();

      public static RdlObjectTypeStringConstants Instance
      {
         get { return s_instance; }
      }

      /// <summary>
      /// Created on first use and then kept in the static s_logger for all later calls.
      /// </summary>
      private Logging.ILogger Logger
      {
         get
         {
            if (s_logger == null)
            {
               return s_logger = SDK.GetLogger(this.GetType());
            }
            return s_logger;
         }
      }
      private static Logging.ILogger s_logger = null;
      private static RdlObjectTypeStringConstants s_instance =
          new RdlObjectTypeStringConstants();

   } // end of class RdlObjectTypeStringConstants
}
