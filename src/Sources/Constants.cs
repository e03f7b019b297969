/*
 * Holds process-wide settings and shared state as mutable static fields. These cover the folder
 * names used to build log paths, link and About-panel text, display-mode and exit flags, and
 * references to the main window and table data source that other classes assign and read.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Foundation;
using AppKit;

namespace MsgViewer
{
	public class Constants
	{
        public static string PRODUCTROOTDIR = "TalsaTix";
        public static string PRODUCTNAMEDIR = "MboxViewer";
        public static string WEBSITE = "https://www.talsatix.example";
		public static string HELPURL = "https://www.talsatix.example/mbox/converter/";
		public static string SUPPORTURL = "https://www.talsatix.example/support.html";
		public static string BUYURL = "https://www.talsatix.example/mbox/converter/";
		public static string WEBSITEABT = "www.talsatix.example";
		public static string SUPPORTURLABT = "support@talsatix.example";
		public static string BUYURLABT = "sales@talsatix.example";
		public static string PRODUCTNAMEFORIMAGE1 = "TalsaTix MBOX Viewer";
		public static string ABOUTUS_VERSION = "TalsaTix MBOX Viewer Version 1.0.6";
		public static string ABOUTUS_COPYRIGHT = "Copyright (C) 2024 TalsaTix";
		public static int flag = 0;
		public static string strProdTypeG = "1";
		/// <summary>
		/// AboutUsDlg turns the product-name label white only when this equals 2.
		/// </summary>
		public static int iBKModeG = 1;
		/// <summary>
		/// MainWindowDelegate sets this to 1 when the user confirms closing and to 0 when they
		/// cancel.
		/// </summary>
		public static int EXIT_STATUS = 0;   
		public static List<string> Titles = new List<string>();
		public static NSWindow nSWindow = null;
		public static TableDataSource tableDataSourceObj = null;

	}
}
