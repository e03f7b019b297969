/*
 * Builds the outline rows for the Node tree and keeps the tri-state checkboxes consistent.
 * Node.State uses 1 for unchecked, 2 for checked and 3 for mixed, matching GetNodeObjState's
 * mapping to the button. When a checkbox is clicked, the handler in GetView picks the node's next
 * state. ShowAllNodes then pushes a state down to every descendant, ShowAllParent recomputes each
 * ancestor up to the root, and the outline reloads so each visible checkbox is rebuilt from the
 * updated states. The delegate keeps no tree of its own and works only on the nodes handed to it.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;

namespace MsgViewer
{
	#region TreeDelegate
	public class TreeDelegate : NSOutlineViewDelegate
	{
		public TreeDelegate ()
		{
		}

        public TreeDelegate (TreeDataSource datasource)
		{
		}
		
		/// <summary>
		/// Walks from the given node up through Parent. A node whose direct children all equal
		/// state takes state; otherwise it becomes mixed (3), and a childless node takes state.
		/// Example: setting one child to 2 while its sibling is 1 makes the parent 3, and the
		/// grandparent also becomes 3, because that child is 3, not 2.
		/// </summary>
		public void ShowAllParent (Node node, int state)
		{
			try {
				if (node == null)
					return;
				if (node != null) {
					int checkChildState = CheckChildCheckBoxState (node, state);
					if (checkChildState == 0) {
						node.State = state;
					} else {
						node.State = 3;
					}
					// Extra rule for a top-level node: if every child is unchecked (1), the node
					// is set to 1, replacing a mixed value computed above.
					if (node.Parent == null && node.HasChildren) {
						var x = 0;
						foreach (var n in node.leaf) {
                            if (n.State != 1)
                                x++;
						}
						if (x == 0)
							node.State = 1;
					}
					// Recursion ends when Parent is null, after the top-level node has been
					// handled.
					ShowAllParent (node.Parent, state);
				}
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in T2TD.ShowAllParent");
			}
			
		}
		
		
		/// <summary>
		/// Returns 1 as soon as any direct child's State differs from state, and 0 otherwise; a
		/// childless node returns 0. Only direct children are compared, which works because
		/// ShowAllParent updates lower levels before higher ones.
		/// </summary>
		public int CheckChildCheckBoxState (Node node, int state)
		{
			try {
				var result = 0;
				if (node.HasChildren) {
					foreach (var n in node.leaf) {
						if (state != n.State) {
							result = 1;
							break;
						}
					}
				}
				
				return result;
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in T2TD.CheckChildCheckBoxState");
				return 0;
			}
			
		}

		/// <summary>
		/// Sets state on every descendant, depth first. The node itself is left unchanged, so the
		/// click handler sets NodeObj.State separately.
		/// </summary>
		public void ShowAllNodes (Node node, int state)
		{
			try {
				if (node.HasChildren) {
					foreach (var n in node.leaf) {
						n.State = state;
						ShowAllNodes (n, state);	
					}
				}
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in T2TD.ShowAllNodes");
			}
			
		}

		/// <summary>
		/// Builds a fresh cell on every call without reuse, so the ReloadData after a click redraws
		/// each checkbox from Node.State.
		/// </summary>
		public override NSView GetView (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
			Node NodeObj;
			try {
				
				NodeObj = (Node)item;
				NSTableCellView view = new NSTableCellView ();

				NSButton checkbox = null;

				// With a checkbox, the layout is checkbox at x 5, icon at 25 and text at 45;
				// without one, the icon moves to 5 and the text to 30.
				if (NodeObj.checkBoxFlag == 1) {

					checkbox = new NSButton (new CGRect (5, 0, 16, 16));
					view.AddSubview (checkbox);
					checkbox.SetButtonType (NSButtonType.Switch);
					checkbox.AllowsMixedState = true;
					// The button's shown value comes from NodeObj.State, and the click handler
					// below works out the next state from the node, not from the button.
					checkbox.State = GetNodeObjState (NodeObj);
					view.TextField = new NSTextField (new CGRect (45, 0, 800, 16));
					view.AddSubview (view.TextField);
				} else {
					view.TextField = new NSTextField (new CGRect (30, 0, 800, 16));
					view.AddSubview (view.TextField);

				}
				view.TextField.BackgroundColor = NSColor.Clear;
				view.TextField.Bordered = false;
				view.TextField.Editable = false;
				view.TextField.Selectable = false;
				view.TextField.StringValue = NodeObj.Name;
				view.TextField.ToolTip = NodeObj.Name;
				// When the node has no checkbox, checkbox is null and subscribing throws; the
				// exception is logged here so the icon and the rest of the cell are still built.
				try {
					checkbox.Activated += delegate (object sender, EventArgs e) {
						int nextState = 0;
						int nextChildState = 0;
						//if level is 0
						if (NodeObj.Parent == null) {
							if (NodeObj.State == 1) {
								NodeObj.State = 2;
								nextState = 2;
								nextChildState = 2;
							} else if (NodeObj.State == 2) {
								NodeObj.State = 1;
								nextState = 1;	
								nextChildState = 1;	
							} else {
								NodeObj.State = 1;
								nextState = 1;
								nextChildState = 1;
							}
						} else {
						//for other levels
							if (NodeObj.State == 1) {
								NodeObj.State = 2;
								nextState = 2;
								nextChildState = 2;
							} else if (NodeObj.State == 2) {
								if (NodeObj.HasChildren) {
									NodeObj.State = 3;
									nextState = 3;
									nextChildState = 1;
								} else {
									NodeObj.State = 1;
									nextState = 1;
									nextChildState = 1;
								}
							} else {
								NodeObj.State = 1;
								nextState = 1;
								nextChildState = 1;
							}

						}
						// Descendants are updated before ancestors, so ShowAllParent compares each
						// parent against the new child states.
						ShowAllNodes (NodeObj, nextChildState);
                        ShowAllParent(NodeObj.Parent, nextState);
						             
						outlineView.ReloadData();
						
					};
				} catch (Exception e1) {
					string strMessage = string.Format ("{0} exception caught", e1);
					Log.WriteErrorLog (" " + strMessage + " in T2TD.GetView1");
				}
				
				if (NodeObj.checkBoxFlag == 1) {
					view.ImageView = new NSImageView (new CGRect (25, 0, 16, 16));
				} else {
					view.ImageView = new NSImageView (new CGRect (5, 0, 16, 16));
				}
				view.AddSubview (view.ImageView);
			
				// FolderY.png remains the icon in any column with another title. In the tree
				// column, the type flags are checked before the name keywords.
				var imgname = "FolderY.png";				
				
				if (tableColumn.Title == "MBOX Files/ Folders") {
					
					// Nodes with itemFlag 0, 1 or 2 get the root, folder or file icon. Only other
					// flag values reach the name tests, which look for substrings of the
					// lower-cased, trimmed name in the order shown. For example, a name containing
					// both "trash" and "inbox" gets the deleted icon.
					if (NodeObj.itemFlag == 0) {
						imgname = "Root.png";
					} else if (NodeObj.itemFlag == (int)NodeType.FOLDER) {
						imgname = "Folder.png";
					} else if (NodeObj.itemFlag == (int)NodeType.FILE) {
						imgname = "File.png";
					} else if (NodeObj.Name.ToLower ().Trim ().Contains ("address book") || 
                               NodeObj.Name.ToLower ().Trim ().Contains ("contacts") ||
                               NodeObj.Name.ToLower ().Trim ().Contains ("blacklist") ||
                               NodeObj.Name.ToLower ().Trim ().Contains ("whitelist") ||
                               NodeObj.Name.ToLower ().Trim ().Contains ("kontakte") ||
                               NodeObj.Name.ToLower ().Trim ().Contains ("adressbuch")) {
						imgname = "Contact.png";
                    } else if (NodeObj.Name.ToLower ().Trim ().Contains ("calendar") ||
                               NodeObj.Name.ToLower ().Trim ().Contains ("kalender")) {
						imgname = "Calender.png";
                    } else if (NodeObj.Name.ToLower ().Trim ().Contains ("deleted items") ||
                               NodeObj.Name.ToLower ().Trim ().Contains ("trash") ) {
						imgname = "Deleted.png";
					} else if (NodeObj.Name.ToLower ().Trim ().Contains ("drafts")) {
						imgname = "Draft.png";
					} else if (NodeObj.Name.ToLower ().Trim ().Contains ("inbox")) {
						imgname = "Inbox.png";
					} else if (NodeObj.Name.ToLower ().Trim ().Contains ("sent items")) {
						imgname = "Sent.png";
					} else if (NodeObj.Name.ToLower ().Trim ().Contains ("notes")) {
						imgname = "Notes.png";
					} else if (NodeObj.Name.ToLower ().Trim ().Contains ("tasks")) {
						imgname = "Task.png";
					}
					view.ImageView.Image = NSImage.ImageNamed (imgname);
					view.TextField.StringValue = NodeObj.Name;
					
				}
				return view;
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in T2TD.GetView2");
				// On any error an empty NSOutlineView is returned as the cell, so the row still
				// gets a view.
				return new NSOutlineView ();
			}
			
		}

		/// <summary>
		/// Maps button states back to node states: On to 2, Off to 1, Mixed to 3, and anything else
		/// to 1; this is the reverse of GetNodeObjState.
		/// </summary>
		private int GetCheckboxState (NSButton checkbox)
		{
			try {
				var state = checkbox.State;
				int checkboxState;
				switch (state) {
				case NSCellStateValue.On:
					checkboxState = 2;
					break;
				case NSCellStateValue.Off:
					checkboxState = 1;
					break;
				case NSCellStateValue.Mixed:
					checkboxState = 3;
					break;
				default:
					checkboxState = 1;
					break;
				}
				return checkboxState;

			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in T2TD.GetCheckboxState");
				return 1;
			}
		}

        /// <summary>
        /// Node states 2, 1 and 3 become On, Off and Mixed; 0 and any other value show as Off.
        /// </summary>
        private NSCellStateValue GetNodeObjState (Node NodeObj)
		{
			try {
				switch (NodeObj.State) {
				case 2:
					return NSCellStateValue.On;
				case 1:
					return NSCellStateValue.Off;
				case 3:
					return NSCellStateValue.Mixed;
				default:
					return NSCellStateValue.Off;
				}
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in T2TD.GetNodeObjState");
				return NSCellStateValue.Off;
			}
		}

		/// <summary>
		/// Separate from Log.WriteLog: appends to DirInfo.txt directly on the desktop and returns
		/// false on any I/O failure.
		/// </summary>
		public bool WriteLog (string strMessage)
		{
			try {
				System.IO.FileStream objFilestream = new System.IO.FileStream (Environment.GetFolderPath (Environment.SpecialFolder.Desktop) + "/DirInfo.txt", System.IO.FileMode.Append, System.IO.FileAccess.Write);
				System.IO.StreamWriter objStreamWriter = new System.IO.StreamWriter (objFilestream);
				objStreamWriter.WriteLine (strMessage);
				objStreamWriter.Close ();
				objFilestream.Close ();
				return true;
			} catch (Exception) {
				return false;
			}
		}

	}
	#endregion
}
