/*
 * Presents a modal dialog listing the distinct values of one column of a DataTable, in sorted
 * order. The constructor appends the field name to the control's ValueName, fills the list and
 * forwards Return key presses as OKActionExecuted. OKAction always accepts, and IsReturning is
 * always true.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
 
using System.Windows.Input;
using TorriRa.UI.Templates;
using TorriRa.Common;
using System.Windows;
using System.Windows.Data;
using System.Data;
using System.Collections;

namespace TorriRa.UI.Controls
{
    class SampleValueBrowseControlPresenter : IModalDialogPresenter, INotifyOkActionExecuted
    {
        public event KeyEventHandler OKActionExecuted;

        SampleValueBrowseControl _ctrl = new SampleValueBrowseControl();
        public SampleValueBrowseControlPresenter(string fieldName, DataTable dt)
        {
            _ctrl.ValueName += fieldName;
            _ctrl.KeyDown += new KeyEventHandler(HandleKeyDown);

            // IndexOf returns -1 for a missing column, and the list is then left without an items
            // source.
            int i = dt.Columns.IndexOf(fieldName);
            DataRowCollection dr = dt.Rows;
            if (i != -1)
            {
                // SortedList keys both remove duplicates and sort; the stored values are only null
                // placeholders.
                SortedList sorter = new SortedList();
                try
                {

                    foreach (DataRow row in dr)
                    {
                        // DBNull.ToString() is empty, so DBNull cells are excluded along with
                        // empty strings.
                        if (row.ItemArray[i] == null || !string.IsNullOrEmpty(row.ItemArray[i].ToString()))
                        {
                            if (row.ItemArray[i] is IComparable)
                            {
                                // Comparable values are used directly as keys. Byte arrays become
                                // dash-separated hex strings, for example {1, 171} gives "01-AB".
                                // Anything else is keyed by its ToString text.
                                sorter[row.ItemArray[i]] = null;
                            }
                            else if (row.ItemArray[i] is Byte[])
                            {
                                sorter[BitConverter.ToString((Byte[])row.ItemArray[i])] = null;
                            }
                            else
                            {
                                sorter[row.ItemArray[i].ToString()] = null;
                            }
                        }
                    }

                    // Assigned only after every row is processed, so an exception during the loop,
                    // such as keys of types that cannot be compared, leaves the list unset.
                    _ctrl.SampleValueList.ItemsSource = sorter.Keys;
                }
                catch (Exception)
                {
                }
            }
        }

        void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Return key is forwarded, and only when a handler is attached.
            if (e.Key == Key.Return && OKActionExecuted != null)
            {
                OKActionExecuted(sender, e);
            }
        }

        public System.Windows.Data.BindingBase GetDialogTitleBinding()
        {
            Binding binding = new Binding();
            binding.Source = CommonResources.GetString("Designer.SampleValueBrowseControl.Title");
            return binding;
        }

        public bool IsReturning
        {
            get
            {
                return true;
            }
        }

        public object ObjectToBeReturned
        {
            get 
            {
                throw new Exception("The method or operation is not implemented.");
            } 
        }

        public FrameworkElement View
        {
            get
            {
                return _ctrl;
            }
        }

        public bool OKAction()
        {
            return true;
        }

        public void TryFocus()
        {
            return;
        }
    }
}
