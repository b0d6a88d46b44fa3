/*
 * Wraps an add-in template for display in the new-report dialog. The template's name and
 * description are copied once at construction, and the graphic is always the `BlankTemplate`
 * resource. `Thumbnail` builds a fresh 130 by 50 image on each read. `Tooltip` fills a localized
 * format string with the name and description.
 */
using TorriRa.Common;
using TorriRa.UI.Controls;
using TorriRa.UI.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TorriRa.BusinessLayer.AddIn;
using TorriRa.RDL;
using Image = System.Windows.Controls.Image;


namespace TorriRa.UI.CreateNewReportPages
{
    public class TemplateElement
    {
        private string _DisplayName;
        private string _Description;
        private System.Drawing.Image _Graphic;
        private IAddInTemplate _Template;

        /// <summary>
        /// The template must not be null; `Name` and `Description` are read only here, so later
        /// changes to the template are not reflected.
        /// </summary>
        public TemplateElement(IAddInTemplate template)
        {
            _Template = template;
            _DisplayName = _Template.Name;
            _Description = _Template.Description;
            _Graphic = Properties.Resources.BlankTemplate;
        }

        public string Description
        {
            get { return _Description; }
        }

        public string DisplayName
        {
            get { return _DisplayName; }
        }

        public IAddInTemplate AddInTemplate
        {
            get { return _Template; }
        }

        public FrameworkElement Thumbnail
        {
            get
            {
                // Each read creates a new `Image`, so every binding gets its own element, since a
                // WPF element can have only one parent.
                return new Image()
                {
                    Source = CommonTools.ConvertWin32ImageToWPF(_Graphic, System.Drawing.Imaging.ImageFormat.Png),
                    Width = 130,
                    Height = 50,
                };
            }
        }

        public string Tooltip
        {
            get
            {
                // The format string receives the display name as {0} and the description as {1}.
                return String.Format(CommonResources.GetString("Designer.NewReportWindow.AddInPage.TooltipFormat"), _DisplayName, _Description);
            }
        }
    }
}
