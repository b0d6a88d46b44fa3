/*
 * Edits a chart legend's position through a combo box, mapping each combo item to a LegendPosition
 * value and back. The constructor selects the item that matches the legend's current position and
 * only then subscribes to SelectionChanged. After that, each selection change issues one
 * LegendPositionChangeCommand through the supplied command manager.
 */
using System.Windows;
using System.Windows.Controls;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Sdk.Commands;

namespace TorriRa.UI.Pages.ChartLegendPropertiesPages
{
    /// <summary>
    /// Interaction logic for LegendOptionsPage.xaml
    /// </summary>
    public partial class LegendOptionsPage : Page
    {
        #region Constructors and Destructor

        public LegendOptionsPage(ICommandManager commadManager, Legend rdlLegend)
        {
            this.InitializeComponent();

            _rdlLegend = rdlLegend;
            _commadManager = commadManager;
            // Selecting before subscribing keeps the initial selection from issuing a command.
            this.comboPosition.SelectedItem = this.ConvertPositionEnumToComboItem(_rdlLegend.Position);

            this.comboPosition.SelectionChanged += new SelectionChangedEventHandler(this.HandleComboPositionSelectionChanged);
        }

        #endregion

        #region Methods


        #region Event Handlers

        private void HandleComboPositionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The command is created for the legend and given its new position before DoCommand
            // runs it. A null or unrecognized selection maps to RightTop.
            LegendPositionChangeCommand command = new LegendPositionChangeCommand(_rdlLegend);
            command.NewPosition = this.ConvertPositionComboItemToEnum(this.comboPosition.SelectedItem as ComboBoxItem);
            _commadManager.DoCommand(command);
        }
        #endregion

        private LegendPosition ConvertPositionComboItemToEnum(ComboBoxItem comboboxItem)
        {
            // RightTop is the result for null and for any item not listed below.
            LegendPosition result = LegendPosition.RightTop;
            if (comboboxItem == this.comboBottomCenter)
            {
                result = LegendPosition.BottomCenter;
            }
            else if (comboboxItem == this.comboBottomLeft)
            {
                result = LegendPosition.BottomLeft;
            }
            else if (comboboxItem == this.comboBottomRight)
            {
                result = LegendPosition.BottomRight;
            }
            else if (comboboxItem == this.comboLeftBottom)
            {
                result = LegendPosition.LeftBottom;
            }
            else if (comboboxItem == this.comboLeftCenter)
            {
                result = LegendPosition.LeftCenter;
            }
            else if (comboboxItem == this.comboLeftTop)
            {
                result = LegendPosition.LeftTop;
            }
            else if (comboboxItem == this.comboRightBottom)
            {
                result = LegendPosition.RightBottom;
            }
            else if (comboboxItem == this.comboRightCenter)
            {
                result = LegendPosition.RightCenter;
            }
            else if (comboboxItem == this.comboRightTop)
            {
                result = LegendPosition.RightTop;
            }
            else if (comboboxItem == this.comboTopCenter)
            {
                result = LegendPosition.TopCenter;
            }
            else if (comboboxItem == this.comboTopLeft)
            {
                result = LegendPosition.TopLeft;
            }
            else if (comboboxItem == this.comboTopRight)
            {
                result = LegendPosition.TopRight;
            }
            return result;
        }

        private ComboBoxItem ConvertPositionEnumToComboItem(LegendPosition legendPosition)
        {
            // Positions with no case fall back to comboRightTop, the same default that the reverse
            // mapping uses.
            ComboBoxItem result = this.comboRightTop;
            switch (legendPosition)
            {
                case LegendPosition.BottomCenter:
                    result = this.comboBottomCenter;
                    break;

                case LegendPosition.BottomLeft:
                    result = this.comboBottomLeft;
                    break;

                case LegendPosition.BottomRight:
                    result = this.comboBottomRight;
                    break;

                case LegendPosition.LeftBottom:
                    result = this.comboLeftBottom;
                    break;

                case LegendPosition.LeftCenter:
                    result = this.comboLeftCenter;
                    break;

                case LegendPosition.LeftTop:
                    result = this.comboLeftTop;
                    break;

                case LegendPosition.RightBottom:
                    result = this.comboRightBottom;
                    break;

                case LegendPosition.RightCenter:
                    result = this.comboRightCenter;
                    break;

                case LegendPosition.RightTop:
                    result = this.comboRightTop;
                    break;

                case LegendPosition.TopCenter:
                    result = this.comboTopCenter;
                    break;

                case LegendPosition.TopLeft:
                    result = this.comboTopLeft;
                    break;

                case LegendPosition.TopRight:
                    result = this.comboTopRight;
                    break;
            }
            return result;
        }
        #endregion

        #region Data

        /// <summary>
        /// Both fields are set once in the constructor, and the legend is changed only through
        /// commands on this command manager.
        /// </summary>
        private Legend _rdlLegend;
        private ICommandManager _commadManager;
        #endregion
    }
}
