/*
 * Supplies the cell views for the message table, reading each row's strings from the
 * TableDataSource passed in. The Att column gets an image cell that shows an attachment icon when
 * the row's FirstColumn is "true". Every other column gets a read-only text field whose text and
 * tooltip come from the row field mapped to the column title. Cells are first requested from the
 * table's reuse queue and built only when none comes back.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;

namespace MsgViewer
{

	#region TableDelegate
	public class TableDelegate : NSTableViewDelegate
	{
		const string CellIdentifier = "ProdCell";
		/// <summary>
		/// Must be the same data source the table uses, since rows are looked up by the table's row
		/// index.
		/// </summary>
		TableDataSource DataSource;
		public TableDelegate ()
		{
		}

		public TableDelegate (TableDataSource datasource)
		{
			DataSource = datasource;
		}

		public override bool ShouldSelectRow (NSTableView tableView, nint row)
		{
			return true;
		}
		
		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			NSTableCellView view;
			if (tableColumn.Title == "Att") {
				view = (NSTableCellView)tableView.MakeView (tableColumn.Title, this);
				if (view == null) {
					
					view = new NSTableCellView ();
					
					if (tableColumn.Title == "Att") {
						
							view.ImageView = new NSImageView (new CGRect (0, 0, 16, 16));
                            view.AddSubview (view.ImageView);
							// Only the exact string "true" shows the icon; any other value leaves
							// the image empty.
							if (DataSource.TableList [(int)row].FirstColumn == "true") {

								view.ImageView.Image = NSImage.ImageNamed ("Att.png");
							}
					}
				}
				return view;
			} else {
				
				
				// All text columns share one reuse identifier, so a recycled field is refilled by
				// the switch below. A new field is styled as a borderless, non-editable label that
				// truncates long text at the end.
				NSTextField view1 = (NSTextField)tableView.MakeView (CellIdentifier, this);
				
				if (view1 == null) {
					
					view1 = new NSTextField ();
					view1.Identifier = CellIdentifier;
					view1.BackgroundColor = NSColor.Clear;
					view1.Bordered = false;
					view1.Selectable = false;
					view1.Editable = false;
					view1.Cell.LineBreakMode = NSLineBreakMode.TruncatingTail;
				}
				try{
				// Several titles map to one field: From, Sender and Contact Name read
				// SecondColumn, and Email and To read ThirdColumn. A title not listed leaves the
				// field's text as it was.
				switch (tableColumn.Title) {
						case "From":
							view1.ToolTip = DataSource.TableList [(int)row].SecondColumn;
							view1.StringValue = DataSource.TableList [(int)row].SecondColumn;
							break;

						case "Sender":
							view1.ToolTip = DataSource.TableList [(int)row].SecondColumn;
							view1.StringValue = DataSource.TableList [(int)row].SecondColumn;
							break;

						case "Contact Name":
							view1.ToolTip = DataSource.TableList [(int)row].SecondColumn;
							view1.StringValue = DataSource.TableList [(int)row].SecondColumn;
							break;

						case "Email":
							view1.ToolTip = DataSource.TableList [(int)row].ThirdColumn;
							view1.StringValue = DataSource.TableList [(int)row].ThirdColumn;
							break;

						case "To":
							view1.StringValue = DataSource.TableList [(int)row].ThirdColumn;
							view1.ToolTip = DataSource.TableList [(int)row].ThirdColumn;
							break;

						case "Subject":
							view1.StringValue = DataSource.TableList [(int)row].ForthColumn;
							view1.ToolTip = DataSource.TableList [(int)row].ForthColumn;
							break;

						case "Sent":
							view1.StringValue = DataSource.TableList [(int)row].FifthColumn;
							view1.ToolTip = DataSource.TableList [(int)row].FifthColumn;
							break;

						case "Received":
							view1.StringValue = DataSource.TableList [(int)row].SixthColumn;
							view1.ToolTip = DataSource.TableList [(int)row].SixthColumn;
							break;
						
                    }
				}
				catch(Exception ex)
				{
					string strMessage = string.Format("{0} exception caught",ex);
					// Catches errors such as a row index outside TableList, logs them, and still
					// returns the field.
					Log.WriteErrorLog(" " + strMessage + " VC.GVFI02");
				}
				return view1;
			}

		}
	}
	#endregion
}
