/*
 * An exit dialog controller that hides its window's zoom, close and full-screen buttons before it
 * shows. Both actions close the window or dismiss the controller. ExitClick then starts
 * Constants.BUYURL and kills the process, while ExitImageClick sets Constants.flag to 1 first.
 */
using System;

using Foundation;
using AppKit;

namespace MsgViewer
{
	[Register ("ExitDlg")]
	public class ExitDlg : NSViewController
	{
		public ExitDlg (IntPtr handle) : base (handle)
		{
		}

		public ExitDlg ()
		{
		}

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            try
            {
                // The bezel turns gray only when Constants.iBKModeG is 2, and a null outlet's
                // exception is swallowed.
                if(Constants.iBKModeG == 2)
                {
                    ExitButton.BezelColor = NSColor.Gray;
                }
            }
            catch
            {
            }
        }
        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            try
            {
                // Any failure here, such as a window that is not yet set, is ignored.
                View.Window.StandardWindowButton(NSWindowButton.ZoomButton).Hidden = true;
                View.Window.StandardWindowButton(NSWindowButton.CloseButton).Hidden = true;
                View.Window.StandardWindowButton(NSWindowButton.FullScreenButton).Hidden = true;
            }
            catch
            {
            }
        }

		[Outlet]
		private NSButton ExitButton { get; set; }

		[Action ("ExitClick:")]
        private void ExitClick(Foundation.NSObject sender)
		{
			// With no presenting controller the dialog sits in its own window, so it closes that
			// window; otherwise it dismisses itself.
			if (PresentingViewController == null)
			{
				View.Window.Close();
			}
			else
			{
				DismissViewController(this);
			}
			System.Diagnostics.Process.Start(Constants.BUYURL);
			// Killing the process straight after Process.Start ends the app without any normal
			// shutdown.
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}

		[Action ("ExitImageClick:")]
		private void ExitImageClick(Foundation.NSObject sender)
		{
            // The flag is set before closing, so code that runs after the dialog goes away reads
            // 1.
            Constants.flag = 1;
			if (PresentingViewController == null)
			{
				View.Window.Close();
			}
			else
			{
				DismissViewController(this);
			}
		}

		private void ReleaseDesignerOutlets ()
		{
			// The null check makes repeated calls harmless.
			if (ExitButton != null)
			{
				ExitButton.Dispose ();
				ExitButton = null;
			}
		}

	}
}
