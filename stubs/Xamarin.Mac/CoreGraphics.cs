// Stand-in for Xamarin.Mac's CoreGraphics namespace: the rectangle MsgViewer builds views with.
namespace CoreGraphics
{
	/// <summary>
	/// Xamarin.Mac's CGRect exposes X, Y, Width and Height; this stub has none.
	/// </summary>
	public struct CGRect
	{
		// Headless: nothing is laid out, so the frame is not kept.
		public CGRect (double x, double y, double width, double height)
		{
		}
	}
}
