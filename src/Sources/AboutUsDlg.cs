/*
 * Backs the About panel. When the view is about to appear, it fills the six designer outlets from
 * static strings in Constants. Its three link actions pass full addresses to Process.Start.
 * AwakeFromNib runs earlier and only recolours the product-name label, depending on
 * Constants.iBKModeG. OkButtonClick ends the panel: it closes the window directly, or dismisses
 * the controller when another controller presented it. Setup errors are swallowed silently, and
 * link errors go to Log.WriteErrorLog.
 */
using System;

using Foundation;
using AppKit;

namespace MsgViewer
{
	[Register ("AboutUsDlg")]
	public class AboutUsDlg : NSViewController
	{
		#region Constructors
		/// <summary>
		/// Used when the controller is created from a storyboard or nib; the handle refers to the
		/// native object being wrapped.
		/// </summary>
		public AboutUsDlg (IntPtr handle) : base (handle)
		{
		}

		public AboutUsDlg ()
		{
		}
		#endregion

		#region outlet
		[Outlet]
		AppKit.NSTextField ProdNameLabelText { get; set; }    
		[Outlet]
		AppKit.NSTextField Text1 { get; set; }
		[Outlet]
		AppKit.NSTextField Text2 { get; set; }      
		[Outlet]
		AppKit.NSButton Text4 { get; set; }
		[Outlet]
		AppKit.NSButton Text5 { get; set; }
		[Outlet]
		AppKit.NSButton Text6 { get; set; }
		#endregion
		#region methods
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			#region button setting complete
			try {
				// Mode 2 switches the product-name label to white text; any other value keeps the
				// designer colour. The empty catch stops a missing outlet from aborting the rest
				// of view setup.
				if (Constants.iBKModeG == 2)
					ProdNameLabelText.TextColor = NSColor.White;
			} catch {
			}			
			#endregion
		} 
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();	
		}
	
		public override void ViewWillAppear ()
		{
			base.ViewWillAppear ();
			try {
				// The three buttons show short display forms, while the actions below open the
				// full URLs held in other Constants fields.
				Text4.Title = Constants.WEBSITEABT;
				Text5.Title = Constants.SUPPORTURLABT;
				Text6.Title = Constants.BUYURLABT;
                ProdNameLabelText.StringValue = Constants.PRODUCTNAMEFORIMAGE1;
				// View.Window is only set once the view sits in a window; if it is null here, the
				// exception skips the next two assignments and Text1 and Text2 keep their designer
				// text.
				View.Window.StandardWindowButton (NSWindowButton.ZoomButton).Hidden = true;
				Text1.StringValue = Constants.ABOUTUS_VERSION;
				Text2.StringValue = Constants.ABOUTUS_COPYRIGHT;
			} catch {
			}
							
		}

		public override void ViewWillDisappear ()
		{
			base.ViewWillDisappear ();
		}
		#endregion
		#region Action

		[Action ("AboutBoxURL1:")]
		void AboutBoxURL1 (NSObject sender)
		{
			try {
				// AboutBoxURL2 and AboutBoxURL3 follow the same pattern with other addresses, and
				// all three log under the same AUD.001 tag.
				System.Diagnostics.Process.Start (Constants.WEBSITE);
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in AUD.001 func");
			}
		}

		[Action ("AboutBoxURL2:")]
		void AboutBoxURL2 (NSObject sender)
		{
			try {
				System.Diagnostics.Process.Start (Constants.BUYURL);
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in AUD.001 func");
			}
		}

		[Action ("AboutBoxURL3:")]
		void AboutBoxURL3 (NSObject sender)
		{
			try {
				System.Diagnostics.Process.Start (Constants.SUPPORTURL);
			} catch (Exception ex) {
				string strMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strMessage + " in AUD.001 func");
			}
		}
		
		[Action ("OkButtonClick:")]
		void OkButtonClick (NSObject sender)
		{
			// With no presenting controller the panel is shown as its own window, so the window is
			// closed instead of dismissing the controller.
			if (PresentingViewController == null) {
				View.Window.Close ();
				return;
			}
			DismissViewController (this);
		}
		#endregion
		#region ReleaseOutlets
		/// <summary>
		/// Each outlet is disposed and set to null, so a second call skips it and later code sees
		/// null instead of a disposed wrapper.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (ProdNameLabelText != null) {
				ProdNameLabelText.Dispose ();
				ProdNameLabelText = null;
			}
			if (Text1 != null) {
				Text1.Dispose ();
				Text1 = null;
			}
			
			if (Text2 != null) {
				Text2.Dispose ();
				Text2 = null;
			}

			if (Text4 != null) {
				Text4.Dispose ();
				Text4 = null;
			}

			if (Text5 != null) {
				Text5.Dispose ();
				Text5 = null;
			}

			if (Text6 != null) {
				Text6.Dispose ();
				Text6 = null;
			}
		}

		#endregion
	}
}
