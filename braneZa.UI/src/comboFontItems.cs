/*
 * Lists every font family installed on the system as SpecialFont entries for a font combo box.
 * Each entry is marked as a symbol font or not and is given the item font size. The list is
 * rebuilt whenever ComboItemFontSize is set, so a new size reaches every entry.
 */
using System;
using System.Windows;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Media;

namespace TorriRa.UI
{
	public class ComboFontItems
	{
        private ArrayList _comboFontItems;
        private int _fontSize;
		
		public ComboFontItems(int itemFontSize)
		{
            _comboFontItems = new ArrayList();
            _fontSize = itemFontSize;

            CreateComboFontItems();
		}

		public ArrayList ComboFonts
		{
		    get
		    {
		        return this._comboFontItems;
		    }
		}

		/// <summary>
		/// Setting the size clears and rebuilds the whole list, so SpecialFont objects taken from
		/// it earlier are no longer part of ComboFonts.
		/// </summary>
		public int ComboItemFontSize
		{
		    get
		    {
		        return _fontSize;
		    }
		    set
		    {
		        _fontSize = value;
		        _comboFontItems.Clear();
		        CreateComboFontItems();
		    }
		}
		
        private void CreateComboFontItems()
        {
            ArrayList symbols = GetSymbolFonts();
            bool addFont;
            
            // Families follow the order of FontFamily.Families. A family is marked as a symbol
            // font only when its Name exactly equals a list entry, because ArrayList.Contains uses
            // string Equals, which is case-sensitive.
            foreach (System.Drawing.FontFamily myFamily in System.Drawing.FontFamily.Families)
            {
                addFont = false;
                
                if (symbols.Contains(myFamily.Name))
                {
                    addFont = true;
                }

                _comboFontItems.Add(new SpecialFont(myFamily, addFont, this._fontSize));
            }
        }

        /// <summary>
        /// Builds a new ArrayList on every call, so callers can check a font name against the same
        /// list without affecting it.
        /// </summary>
        public ArrayList GetSymbolFonts()
        {
            string[] symbolFonts = {
                "Arial Narrow Special G1",
                "Arial Narrow Special G2",
                "Arial Special G1",
                "Arial Special G2",
                "Bookshelf Symbol 7",
                "Cambria Math",
                "Marlett",
                "Monotype Sorts",
                "Monotype Sorts 2",
                "MS Outlook",
                "MS Reference 1",
                "MS Reference 2",
                "MS Reference Specialty",
                "MT Extra",
                "Symbol",
                "RefSpecialty",
                "Times New Roman Special G1",
                "Times New Roman Special G2",
                "Webdings",
                "Wingdings",
                "Wingdings 2",
                "Wingdings 3"
            };

            return new ArrayList(symbolFonts);
        }
    }
}
