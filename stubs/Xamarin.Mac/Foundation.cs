// Stand-in for Xamarin.Mac's Foundation namespace: the members MsgViewer calls, as plain .NET objects.
using System;
using System.Collections.Concurrent;

namespace Foundation
{
	[AttributeUsage (AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class OutletAttribute : Attribute
	{
	}

	[AttributeUsage (AttributeTargets.Method)]
	public class ActionAttribute : Attribute
	{
		public ActionAttribute (string selector)
		{
			Selector = selector;
		}

		public string Selector { get; }
	}

	public class NSObject : IDisposable
	{
		// Work posted to the main thread; the host's event loop runs it between events.
		internal static readonly ConcurrentQueue<Action> MainThreadQueue = new ConcurrentQueue<Action> ();
		internal static DateTime LastPost = DateTime.Now;

		public NSObject ()
		{
		}

		/// <summary>
		/// The handle is ignored, unlike Xamarin.Mac, which wraps that native object.
		/// </summary>
		public NSObject (IntPtr handle)
		{
		}

		public NSObject Self => this;

		public virtual void AwakeFromNib ()
		{
		}

		public void BeginInvokeOnMainThread (Action action)
		{
			LastPost = DateTime.Now;
			MainThreadQueue.Enqueue (action);
		}

		/// <summary>
		/// Does nothing, unlike Xamarin.Mac, which releases the native object.
		/// </summary>
		public void Dispose ()
		{
		}
	}

	public enum NSStringEncoding
	{
		UTF8 = 4,
	}

	public class NSString : NSObject
	{
		protected string Value;

		public NSString () : this ("")
		{
		}

		public NSString (string value)
		{
			Value = value ?? throw new ArgumentNullException (nameof (value));
		}

		public NSString (string value, NSStringEncoding encoding) : this (value)
		{
		}

		public static explicit operator NSString (string value) => new NSString (value);

		public override string ToString () => Value;
	}

	public class NSMutableString : NSString
	{
		public void SetString (NSString value)
		{
			Value = value.ToString ();
		}
	}

	public class NSUrl : NSObject
	{
		readonly string urlString;

		public NSUrl (string urlString)
		{
			this.urlString = urlString;
		}

		/// <summary>
		/// Non-file URLs return the whole string, unlike Xamarin.Mac, which returns only their
		/// path.
		/// </summary>
		public string Path => Uri.TryCreate (urlString, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : urlString;
	}

	public class NSSortDescriptor : NSObject
	{
		public NSSortDescriptor (string key, bool ascending)
		{
			Key = key;
			Ascending = ascending;
		}

		public string Key { get; }

		public bool Ascending { get; }
	}

	public class NSNotification : NSObject
	{
	}
}
