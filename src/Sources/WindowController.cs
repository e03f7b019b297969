/*
 * Controls the main window. On load it installs a window delegate and publishes the window through
 * Constants.nSWindow. Its toolbar actions either forward to the content ViewController or open the
 * help and website addresses. MainWindowDelegate asks for confirmation before the window closes
 * and records the answer in Constants.EXIT_STATUS.
 */
using System;

using Foundation;
using AppKit;
using System.Diagnostics;

namespace MsgViewer
{
	[Register ("WindowController")]
	public class WindowController : NSWindowController
	{
				
		/// <summary>
		/// Created with the controller and installed in WindowDidLoad; the field keeps a managed
		/// reference to it for the controller's lifetime.
		/// </summary>
		MainWindowDelegate _delegate;
		public WindowController (IntPtr handle) : base (handle)
		{
			_delegate = new MainWindowDelegate ();
		}
			
		public override void WindowDidLoad ()
		{
			Window.Delegate = _delegate;	
			Constants.nSWindow = this.Window;
		}
		#region events

		
		#region toolbar events

		/// <summary>
		/// These forwarding actions rely on the window's content controller being a ViewController.
		/// </summary>
		[Action ("AddFileClick:")]
		void AddFileClick (NSObject sender)
		{
			(ContentViewController as ViewController).AddFiles (sender);
		}

		[Action ("AddFolderClick:")]
		void AddFolderClick (NSObject sender)
		{
			(ContentViewController as ViewController).AddFolder (sender);
		}
			
		[Action ("HelpClick:")]
		void HelpClick (NSObject sender)
		{
			
			try {
				Process.Start (Constants.HELPURL);
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in WC.MUC01");
			}
		}

		[Action ("TalsaTixClick:")]
		void TalsaTixClick (NSObject sender)
		{
			try {
				Process.Start (Constants.WEBSITE);
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in WC.MUC01");
			}
		}

			

		[Action ("RemoveItemClick:")]
		void RemoveItemClick (NSObject sender)
		{
			(ContentViewController as ViewController).RemoveItem (sender);
		}
		#endregion
		#endregion

		void ReleaseDesignerOutlets ()
		{

		}
	}

	#region delegate event

	public class MainWindowDelegate : NSWindowDelegate
	{
		public override bool WindowShouldClose (NSObject sender)
		{
			

			NSAlert alert = new NSAlert () {
				AlertStyle = NSAlertStyle.Warning,
				InformativeText = "Are you sure, You want to exit?",
				Icon = NSImage.ImageNamed (NSImageName.Caution),
				MessageText = "Exit",
			};
			alert.AddButton ("Ok");
			alert.AddButton ("Cancel");
			var result = alert.RunModal ();

			// 1000 is the NSAlert return code for the first added button, here Ok; Cancel or any
			// other result keeps the window open and sets EXIT_STATUS to 0.
			if (result == 1000) {
				Constants.EXIT_STATUS = 1;
				return true;
			} else {
				Constants.EXIT_STATUS = 0;
				return false;
			}
		}



	}


	#endregion
}
