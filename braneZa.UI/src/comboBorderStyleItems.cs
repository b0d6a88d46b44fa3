/*
 * Builds the list of border styles a combo box offers, each pairing a display label with a
 * BorderType value. The constructor fills two parallel arrays, one of labels and one of values,
 * and zips them by index into BorderStyleItem objects held in an ArrayList. The ComboBorderStyle
 * property hands that list out as it is.
 */
using System;
using System.Windows;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using TorriRa.BusinessLayer.Report;
using TorriRa.UI.Properties;

namespace TorriRa.UI
{
    #region BorderStyleItem
    /// <summary>
    /// Summary description for BorderStyleItem.
    /// </summary>
	public class BorderStyleItem
	{
	    private string _displayName;
	    private BorderType _border;
	    
		/// <summary>
		/// Pairs a label with a border value, both fixed after construction, so a combo can show
		/// DisplayName and read Border back from the chosen item.
		/// </summary>
		public BorderStyleItem(string displayName, BorderType border)
		{
		    _displayName = displayName;
		    _border = border;
		}
		
		public string DisplayName
		{
		    get
		    {
		        return _displayName;
		    }
		}
		
		public BorderType Border
		{
		    get
		    {
		        return _border;
		    }
		}
	}
	#endregion

	#region ComboBorderStyleItems
	public class ComboBorderStyleItems
	{
        private ArrayList _comboBorderStyleItems;
        private string[] _borderStyleDisplayNameList;
        private BorderType[] _borderStyleList;
        
        /// <summary>
        /// Both arrays must be filled before CreateComboBorderStyleItems runs, since it indexes
        /// both of them.
        /// </summary>
        public ComboBorderStyleItems()
        {
            _comboBorderStyleItems = new ArrayList();
            
            _borderStyleDisplayNameList = GetBorderStyleDisplayNameList();
            _borderStyleList = GetBorderStyleList();
            
            CreateComboBorderStyleItems();
        }

        /// <summary>
        /// Returns the field itself rather than a copy, so a change made through one caller is seen
        /// by every other user of this instance.
        /// </summary>
        public ArrayList ComboBorderStyle
        {
            get
            {
                return _comboBorderStyleItems;
            }
        }

        private void CreateComboBorderStyleItems()
        {
            // Loops over the length of the style array and reads the name array at the same index,
            // so both arrays must keep the same length and order; e.g. index 9 pairs "Window
            // Inset" with BorderType.WindowInset.
            for (int i = 0; i < _borderStyleList.Length; i++)
            {
                _comboBorderStyleItems.Add(new BorderStyleItem( _borderStyleDisplayNameList[i],
                                                                _borderStyleList[i] ));
            }
        }
        
        /// <summary>
        /// The order of this array sets the order in which the items appear in the combo.
        /// </summary>
        private BorderType[] GetBorderStyleList()
        {
            BorderType[] styleList = new BorderType[] {
	            BorderType.None,
	            BorderType.Solid,
	            BorderType.Dotted,
	            BorderType.Dashed,
	            BorderType.Double,
	            BorderType.Groove,
	            BorderType.Inset,
	            BorderType.Outset,
	            BorderType.Ridge,
	            BorderType.WindowInset,
	            };
	        
	        return styleList;
        }
        
        private string[] GetBorderStyleDisplayNameList()
        {
            string[] displayList = new string[] {
                                                "None",
                                                "Solid",
                                                "Dotted",
                                                "Dashed",
                                                "Double",
                                                "Groove",
                                                "Inset",
                                                "Outset",
                                                "Ridge",
                                                "Window Inset"
                                                        };
            
            return displayList;
        }
    }
    #endregion
}
