/*
 * Tree node shown in the outline view. Each node keeps a display name, a full path, a type flag, a
 * check State and a child list, and Parent links back up the tree.
 */
using System;
using System.Collections.Generic;

using Foundation;

namespace MsgViewer
{
	
	public enum NodeType { FOLDER = 1, FILE = 2 }

	public class Node : NSObject
	{
		public enum CheckState { CHECKED = 1, HALFCHECKED = 2 }
		/// <summary>
		/// No constructor sets this, so callers must assign it. A null Parent marks a top-level
		/// node in TreeDelegate's check-state logic.
		/// </summary>
		public Node Parent;
        public string Name { get; set; }
		public string FullName { get; set; }
		public Int32 itemFlag { get; set; }
		/// <summary>
		/// Check state as TreeDelegate reads it: 1 unchecked, 2 checked, 3 mixed. A new node starts
		/// at 0, which displays as unchecked.
		/// </summary>
		public int State { get; set; }
        public IList<Node> leaf = new List<Node>();
        public string root;
        /// <summary>
        /// Fixed at construction; a value of 1 makes TreeDelegate draw a checkbox beside the node.
        /// </summary>
        public int checkBoxFlag { get; }
        public Node ()
		{
		}

        //To get nodelist items
        public IList<Node> NodeList {
            get { return leaf; }
            set { leaf = value; }
        }

        public bool HasChildren {
            get {
                return leaf.Count > 0;
            }
        }



        /// <summary>
        /// The two-argument form makes a FOLDER node with an empty root name and no checkbox.
        /// </summary>
        public Node (string fldname, string FullAddr) : this (fldname, FullAddr, "", (int)NodeType.FOLDER, 0)
		{
		}

        public Node (string fldname, string FullAddr, string rootName, Int32 flag) : this (fldname, FullAddr, rootName, flag, 0)
		{
		}

        public Node (string fldname, string FullAddr, string rootName, Int32 flag, int CheckFlag)
		{
			Name = fldname;		
			FullName = FullAddr;
			itemFlag = flag;
			this.root = rootName;
			checkBoxFlag = CheckFlag;

        }


        public override string ToString ()
		{
			return Name.ToString ();
		}
	}
}
