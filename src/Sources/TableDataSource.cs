/*
 * Table holds one message row as display strings plus the MapiMessage it came from, and
 * TableDataSource serves a list of these rows to an NSTableView. The row count is the list size.
 * When the user changes the sort column, the list itself is reordered by that column's string and
 * the table is reloaded. TableDelegate reads rows by index, so it sees the sorted order after the
 * reload.
 */
using System;
using System.Collections.Generic;

using Foundation;
using AppKit;
using Aspose.Email.Mapi;

namespace MsgViewer
{
	public class Table
	{
		public Table ()
		{
		}

		/// <summary>
		/// Empty-string defaults mean a row built with the parameterless constructor starts with
		/// non-null column values for the CompareTo calls in Sort.
		/// </summary>
		public string FirstColumn { get; set; } = "";
		public string SecondColumn { get; set; } = "";
		public string ThirdColumn { get; set; } = "";
		public string ForthColumn { get; set; } = "";
		public string FifthColumn { get; set; } = "";
		public string SixthColumn { get; set; } = "";

        /// <summary>
        /// Holds the source message; it is neither displayed nor sorted on in the code here.
        /// </summary>
        public MapiMessage EightColumn { get; set; }

        public Table (string FirstColumn, string SecondColumn, string ThirdColumn, string ForthColumn, string FifthColumn, string SixColumn,
                      MapiMessage obj )
		{
			this.FirstColumn = FirstColumn;
			this.SecondColumn = SecondColumn;
			this.ThirdColumn = ThirdColumn;
			this.ForthColumn = ForthColumn;
			this.FifthColumn = FifthColumn;
			this.SixthColumn = SixColumn;

            this.EightColumn = obj;

		}
	}


	#region TableDataSource
	public class TableDataSource : NSTableViewDataSource
	{
		public List<Table> TableList = new List<Table> ();
		public TableDataSource ()
		{
		}

		public override nint GetRowCount (NSTableView tableView)
		{
			return TableList.Count;
		}

		/// <summary>
		/// Reorders TableList in place by the named column using string CompareTo; descending order
		/// negates each result. Keys other than the five listed, including FirstColumn, leave the
		/// order unchanged. List.Sort is not stable, so rows with equal keys may change places.
		/// </summary>
		public void Sort (string key, bool ascending)
		{

			try{
			switch (key) {
					
			case "SecondColumn":
					if (ascending) {
						TableList.Sort (delegate(Table x, Table y) {
							
							return x.SecondColumn.CompareTo (y.SecondColumn);
						});
					} else {
						TableList.Sort (delegate(Table x, Table y) {
							
							// Example: comparing "a" with "b" gives -1, negated to 1, so "b" sorts
							// ahead of "a".
							return -1 * x.SecondColumn.CompareTo (y.SecondColumn);
						});
					}
					break;
					
			case "ThirdColumn":
					if (ascending) {
						TableList.Sort (delegate(Table x, Table y) {
							
							return x.ThirdColumn.CompareTo (y.ThirdColumn);
						});
					} else {
						TableList.Sort (delegate(Table x, Table y) {
							
							return -1 * x.ThirdColumn.CompareTo (y.ThirdColumn);
						});
					}
					break;
					
			case "ForthColumn":
					if (ascending) {
						TableList.Sort (delegate(Table x, Table y) {
							
							return x.ForthColumn.CompareTo (y.ForthColumn);
						});
					} else {
						TableList.Sort (delegate(Table x, Table y) {
							
							return -1 * x.ForthColumn.CompareTo (y.ForthColumn);
						});
					}
					break;
					
			case "FifthColumn":
					if (ascending) {
						TableList.Sort (delegate(Table x, Table y) {
							
							return x.FifthColumn.CompareTo (y.FifthColumn);
						});
					} else {
						TableList.Sort (delegate(Table x, Table y) {
							
							return -1 * x.FifthColumn.CompareTo (y.FifthColumn);
						});
					}
					break;
					
			case "SixthColumn":
					if (ascending) {
						TableList.Sort (delegate(Table x, Table y) {
							
							return x.SixthColumn.CompareTo (y.SixthColumn);
						});
					} else {
						TableList.Sort (delegate(Table x, Table y) {
							
							return -1 * x.SixthColumn.CompareTo (y.SixthColumn);
						});
					}
					break;
					
			}
			}
			catch(Exception ex)
			{
				string strMessage = string.Format("{0} exception caught",ex);
				Log.WriteErrorLog(" " + strMessage + " TDS.S01");
			}
		}

		/// <summary>
		/// Whichever branch runs, the table's current primary sort descriptor decides the key and
		/// direction. If the table has no descriptors, the index throws, the error is logged, and
		/// the table is still reloaded.
		/// </summary>
		public override void SortDescriptorsChanged (NSTableView tableView, NSSortDescriptor[] oldDescriptors)
		{
			try{
				if (oldDescriptors.Length > 0) {
					Sort (tableView.SortDescriptors [0].Key, tableView.SortDescriptors [0].Ascending);
				} else {
					Sort (tableView.SortDescriptors [0].Key, tableView.SortDescriptors [0].Ascending);
				}
			}
			catch(Exception ex)
			{
				string strMessage = string.Format("{0} exception caught",ex);
				Log.WriteErrorLog(" " + strMessage + " TDS.SDC01");
			}
			// The reload sits outside the try, so the view redraws even when sorting failed.
			tableView.ReloadData ();
		}
	}
	#endregion
}
