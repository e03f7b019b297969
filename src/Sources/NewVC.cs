/*
 * View controller that creates an empty NSView in code instead of loading one from a nib.
 */
using Foundation;
using AppKit;
namespace MsgViewer
{
	public class NewVC : NSViewController
	{
		public NewVC ()
		{
		}

		public override void LoadView ()
		{
			View = new NSView ();
		}
	}
}
