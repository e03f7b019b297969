// Stand-in for Xamarin.Mac's WebKit namespace: a web view that keeps the HTML it is given (headless, nothing is rendered).
using AppKit;
using Foundation;

namespace WebKit
{
	public class WKWebView : NSView
	{
		public void LoadHtmlString (NSString htmlString, NSUrl baseUrl)
		{
			Set (htmlString.ToString (), "Html");
		}
	}
}
