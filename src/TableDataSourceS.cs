using AppKit;
using Foundation;
using System.Collections.Generic;
namespace MsgViewer
{
    /// <summary>
    /// Defines the method overrides required of AppKit.NSTableViewDataSource.
    /// </summary>
    public class TableDataSourceS : NSTableViewDataSource
    {
        /// <summary>
        /// Rows are shown by position in this list, and Sort reorders it in place. After changing
        /// it, call ReloadData.
        /// </summary>
        public List<Table> TableList = new List<Table>();

        public TableDataSourceS()
        {
        }

        /// <summary>
        /// Defines what to do as the AppKit requires the number of rows from AppKit.NSTableViewDataSource.
        /// </summary>
        /// <returns>
        /// Returns the row count
        /// </returns>
        public override nint GetRowCount(NSTableView tableView)
        {
            // One table row per list entry; an empty list shows no rows.
            return TableList.Count;
        }

        /// <summary>
        /// This function will be called from SortDescriptorsChange and sorts column wise.
        /// Sort
        /// </summary>
        public void Sort(string key, bool ascending)
        {
            try
            {
                // A key not listed below, such as "FirstColumn", leaves the order unchanged and
                // throws nothing.
                switch (key)
                {

                    case "SecondColumn":
                        if (ascending)
                        {
                            // List.Sort is not stable, so rows with equal values may change places
                            // between sorts.
                            TableList.Sort((x, y) => x.SecondColumn.CompareTo(y.SecondColumn));
                        }
                        else
                        {
                            // Descending negates the ascending comparison. With no ties this gives
                            // the exact reverse: "213" becomes "312".
                            TableList.Sort((x, y) => -1 * x.SecondColumn.CompareTo(y.SecondColumn));
                        }
                        break;
                    case "ThirdColumn":
                        if (ascending)
                        {
                            TableList.Sort((x, y) => x.ThirdColumn.CompareTo(y.ThirdColumn));
                        }
                        else
                        {
                            TableList.Sort((x, y) => -1 * x.ThirdColumn.CompareTo(y.ThirdColumn));
                        }
                        break;
                    // The key must match the column's sort key exactly, spelling included.
                    case "ForthColumn":
                        if (ascending)
                        {
                            TableList.Sort((x, y) => x.ForthColumn.CompareTo(y.ForthColumn));
                        }
                        else
                        {
                            TableList.Sort((x, y) => -1 * x.ForthColumn.CompareTo(y.ForthColumn));
                        }
                        break;
                    case "FifthColumn":
                        if (ascending)
                        {
                            TableList.Sort((x, y) => x.FifthColumn.CompareTo(y.FifthColumn));
                        }
                        else
                        {
                            TableList.Sort((x, y) => -1 * x.FifthColumn.CompareTo(y.FifthColumn));
                        }
                        break;
                    case "SixthColumn":
                        if (ascending)
                        {
                            TableList.Sort((x, y) => x.SixthColumn.CompareTo(y.SixthColumn));
                        }
                        else
                        {
                            TableList.Sort((x, y) => -1 * x.SixthColumn.CompareTo(y.SixthColumn));
                        }
                        break;

                }
            }
            catch (System.Exception ex)
            {
                // The exception is logged under TDS.S01 and not rethrown, so the caller still
                // reloads the table.
                string msg = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + msg + " TDS.S01");
            }
        }
        //"SortDescriptorsChange" will fire when user clicks on table header (Certain column)
        //tableView: The table view in which a sort descriptor changed.
        //oldDescriptors: An array containing the sort descriptors that previously specified sorting, or null if the default sort order was used.
        public override void SortDescriptorsChanged(NSTableView tableView, NSSortDescriptor[] oldDescriptors)
        {
            try
            {
                // Both branches sort by the table's current first descriptor, so older descriptors
                // never change the result. A null oldDescriptors or an empty SortDescriptors array
                // throws here; it is logged under TDS.SDC01 and the table still reloads.
                if (oldDescriptors.Length > 0)
                {
                    Sort(tableView.SortDescriptors[0].Key, tableView.SortDescriptors[0].Ascending);
                }
                else
                {
                    Sort(tableView.SortDescriptors[0].Key, tableView.SortDescriptors[0].Ascending);
                }
            }
            catch (System.Exception ex)
            {
                string msg = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + msg + " TDS.SDC01");
            }
            // This is outside the try so the view is redrawn even when sorting failed.
            tableView.ReloadData();

        }
    }
}
