/*
 * Builds the border thickness choices for a combo box. Each BorderWeightItem holds a point value,
 * a label and a black Pen of that width for drawing a sample line. The constructor zips a weight
 * array and a label array by index, in ascending order from 1/4 pt to 6 pt.
 */
using System.Windows;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Media;

namespace TorriRa.UI
{
    #region BorderWeightItem
    /// <summary>
    /// Summary description for BorderWeightItem.
    /// </summary>
	public class BorderWeightItem
	{
	    private string _displayName;
	    private double _weight;
	    private System.Drawing.Pen _pen;
	    
		/// <summary>
		/// The Pen is created once per item, with its Width set from the weight cast to float; e.g.
		/// 2.25 gives a pen 2.25 units wide. Pen hands out this same instance on every read.
		/// </summary>
		public BorderWeightItem(double weight, string displayName)
		{
		    _weight = weight;
		    _displayName = displayName;
		    _pen = new System.Drawing.Pen(System.Drawing.Color.Black);
		    _pen.Width = (float)_weight;
		}
		
		public string DisplayName
		{
		    get
		    {
		        return _displayName;
		    }
		}
		
		public double Weight
		{
		    get
		    {
		        return _weight;
		    }
		}
		
		public System.Drawing.Pen Pen
		{
		    get
		    {
		        return _pen;
		    }
		}
	}
	#endregion
	
	#region ComboBorderWeightItems
	public class ComboBorderWeightItems
	{
        private ArrayList _comboBorderWeightItems;
        private double[] _borderWeightList;
        private string[] _borderWeightDisplayNameList;

        public ComboBorderWeightItems()
        {
            _comboBorderWeightItems = new ArrayList();
            
            // Both arrays are filled before CreateComboBorderWeightItems, which indexes them.
            _borderWeightList = GetBorderWeightList();
            _borderWeightDisplayNameList = GetBorderWeightDisplayNameList();
            
            CreateComboBorderWeightItems();
        }

        public ArrayList ComboBorderWeights
        {
            get
            {
                return _comboBorderWeightItems;
            }
        }

        private void CreateComboBorderWeightItems()
        {
            // The count comes from the weight array while the label array is read at the same
            // index, so the two must have the same length. Each label matches the weight at its
            // index; e.g. 1.5 with "1 1/2 pt".
            for (int i = 0; i < _borderWeightList.Length; i++)
            {
                _comboBorderWeightItems.Add(new BorderWeightItem(_borderWeightList[i],
                                                            _borderWeightDisplayNameList[i]));
            }
        }
        
        private double[] GetBorderWeightList()
        {
            return new double[] { 0.25, 0.5, 0.75, 1, 1.5, 2.25, 3, 4.5, 6 };
        }
        
        private string[] GetBorderWeightDisplayNameList()
        {
            // The labels carry leading spaces as part of their text, so they are shown padded
            // exactly as written.
            string[] displayList = new string[] {"   1/4 pt"
                                                , "   1/2 pt"
                                                , "   3/4 pt"
                                                , "      1 pt"
                                                , "1 1/2 pt"
                                                , "2 1/4 pt"
                                                , "      3 pt"
                                                , "4 1/2 pt"
                                                , "      6 pt"
                                                };
            
            return displayList;
        }
    }
    #endregion
}
