using System;
using System.IO;
using AppKit;
using Foundation;

namespace MsgViewer
{
	[Register ("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		public AppDelegate ()
		{
		}

		public override void DidFinishLaunching (NSNotification notification)
		{
			// Log writes its files here.
			Directory.CreateDirectory (Environment.GetFolderPath (Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.Create) + "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR);
		}

		public override bool ApplicationShouldTerminateAfterLastWindowClosed (NSApplication sender)
		{
			return true;
		}
	}
}
