using System;
using System.Collections.Generic;

using Foundation;

namespace MsgViewer
{
	
	public class Node : NSObject
	{
		public Node Parent;
        public string Name { get; set; }
		public string FullName { get; set; }
		public Int32 itemFlag { get; set; }
		public int State { get; set; }
        public IList<Node> leaf = new List<Node>();
        public string root;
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
