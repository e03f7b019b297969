/*
 * Feeds a Node tree to an NSOutlineView with a single visible root. The outline asks for the
 * children of null and gets tdsNode, then walks each Node's NodeList by index. Every callback logs
 * any exception and returns a fallback value, such as zero children, not expandable, or the root,
 * so the outline keeps drawing.
 */
using System;
using Foundation;
using AppKit;

namespace MsgViewer
{

	#region TreeDataSource
	public class TreeDataSource : NSOutlineViewDataSource
	{
		protected	Node tdsNode;

		public TreeDataSource ()
		{
		}

		public TreeDataSource (Node tmpNode)
		{
			tdsNode = tmpNode;
		}
				
	
		public override nint GetChildrenCount (NSOutlineView outlineView, NSObject item)
		{
			try {	    
	    		// Null stands for the outline's top level, which holds exactly the one root node.
	    		if (item == null)
					return 1;
                if (item is Node) {
					var prodItem = item as Node;
					return prodItem.NodeList.Count;

				} else {
					return 0;
				}
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in T2TDS.GetChildrenCount");
				return 0;
			}
			
		}

		public override bool ItemExpandable (NSOutlineView outlineView, NSObject item)
		{
			try {
				if (item == null) {
					return tdsNode.HasChildren;
				}
				if (item is Node) {
					var pItem = item as Node;
					return pItem.HasChildren;
				} else {
					return false;
				}
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in T2TDS.ItemExpandable");
				return false;
			}
			
		}

		public override NSObject GetObjectValue (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
			try {
				
				if (item == null) {
					return (NSString)tdsNode.Name;
				}
                if (item is Node) {
					var pItem = item as Node;
					return (NSString)pItem.Name;
				} else {
					// Objects that are not a Node show as an empty string.
					return new NSString ();
				}
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in T2TDS.GetObjectValue");
				return (NSString)tdsNode.Name;
			}
			
		}

		public override NSObject GetChild (NSOutlineView outlineView, nint childIndex, NSObject item)
		{
			try {
				if (item == null)
					return tdsNode;
				// childIndex is expected to lie within the NodeList.Count that GetChildrenCount
				// reported. An out-of-range index, or an item that is not a Node, ends in the
				// catch and returns the root.
				return (item as Node).NodeList [(int)childIndex];
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in T2TDS.GetChild");
				return tdsNode;
			}
			
		}

	}
	#endregion
}
