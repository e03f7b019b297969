// Stand-in for Xamarin.Mac's application host: NSApplication, windows, controllers and the main storyboard.
// Headless: NSApplication.Main loads Info.plist and the storyboard beside the program, shows the initial
// window and reads user events from standard input, one a line (see README.md for the commands).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Foundation;
using WebKit;

namespace AppKit
{
	// A storyboard connection: Sender sends Selector to Target.
	record struct Connection (NSObject Sender, string Selector, NSObject Target);

	// A toolbar or menu item of the storyboard.
	class Item : NSObject
	{
		internal string Title;
		internal string Segue;
	}

	public class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching (NSNotification notification)
		{
		}

		public virtual bool ApplicationShouldTerminateAfterLastWindowClosed (NSApplication sender) => false;
	}

	public class NSWindowDelegate : NSObject
	{
		public virtual bool WindowShouldClose (NSObject sender) => true;
	}

	public enum NSWindowButton { CloseButton, ZoomButton = 2, FullScreenButton = 7 }

	public class NSWindow : NSObject
	{
		readonly Dictionary<NSWindowButton, NSButton> buttons = new Dictionary<NSWindowButton, NSButton> ();
		internal readonly List<Connection> Actions = new List<Connection> ();
		NSViewController contentViewController;

		public NSWindowDelegate Delegate { get; set; }

		internal NSViewController ContentViewController {
			get => contentViewController;
			set {
				contentViewController = value;
				value.View.Window = this;
			}
		}

		public static NSWindow GetWindowWithContentViewController (NSViewController contentViewController)
		{
			return new NSWindow { ContentViewController = contentViewController };
		}

		public NSButton StandardWindowButton (NSWindowButton button)
		{
			return buttons.TryGetValue (button, out var view) ? view : buttons [button] = new NSButton ();
		}

		public void MakeKeyAndOrderFront (NSObject sender)
		{
			var windows = NSApplication.SharedApplication.Windows;
			var shown = windows.Remove (this);
			windows.Insert (0, this);
			if (!shown)
				contentViewController?.ViewWillAppear ();
		}

		public void Close ()
		{
			if (NSApplication.SharedApplication.Windows.Remove (this))
				contentViewController?.ViewWillDisappear ();
		}
	}

	public class NSWindowController : NSObject
	{
		public NSWindowController (IntPtr handle) : base (handle)
		{
		}

		public NSWindowController (NSWindow window)
		{
			Window = window;
		}

		public NSWindow Window { get; internal set; }

		public NSViewController ContentViewController => Window?.ContentViewController;

		public virtual void WindowDidLoad ()
		{
		}

		public void ShowWindow (NSObject sender) => Window.MakeKeyAndOrderFront (sender);
	}

	public class NSViewController : NSObject
	{
		internal readonly List<Connection> Actions = new List<Connection> ();
		internal XElement Scene;
		internal NSStoryboard Storyboard;
		NSView view;

		public NSViewController ()
		{
		}

		public NSViewController (IntPtr handle) : base (handle)
		{
		}

		// Loads on first access: LoadView, then ViewDidLoad.
		public NSView View {
			get {
				if (view == null) {
					LoadView ();
					ViewDidLoad ();
				}
				return view;
			}
			set => view = value;
		}

		public virtual NSObject RepresentedObject { get; set; }

		// The scenes open in windows of their own: nothing presents a controller here.
		public NSViewController PresentingViewController { get; }

		public virtual void LoadView () => Storyboard?.LoadView (this);

		public virtual void ViewDidLoad ()
		{
		}

		public virtual void ViewWillAppear ()
		{
		}

		public virtual void ViewWillDisappear ()
		{
		}

		public void DismissViewController (NSViewController viewController) => viewController.View.Window?.Close ();
	}

	public class NSStoryboard : NSObject
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;
		static readonly Dictionary<string, Type> Views = new Dictionary<string, Type> {
			["view"] = typeof (NSView), ["clipView"] = typeof (NSView), ["scrollView"] = typeof (NSScrollView),
			["box"] = typeof (NSBox), ["textField"] = typeof (NSTextField), ["button"] = typeof (NSButton),
			["textView"] = typeof (NSTextView), ["progressIndicator"] = typeof (NSProgressIndicator),
			["wkWebView"] = typeof (WKWebView), ["tableView"] = typeof (NSTableView), ["outlineView"] = typeof (NSOutlineView),
			["tableColumn"] = typeof (NSTableColumn), ["toolbarItem"] = typeof (Item), ["menuItem"] = typeof (Item),
			["customObject"] = typeof (NSObject),
		};
		static NSStoryboard main;
		readonly XDocument document;

		NSStoryboard (string path)
		{
			document = XDocument.Load (path);
		}

		// The storyboard that Info.plist names (NSMainStoryboardFile), beside the program.
		public static NSStoryboard MainStoryboard {
			get {
				if (main == null) {
					var plist = XDocument.Load (Path.Combine (AppContext.BaseDirectory, "Info.plist"));
					var key = plist.Descendants ("key").First (k => k.Value == "NSMainStoryboardFile");
					main = new NSStoryboard (Path.Combine (AppContext.BaseDirectory, ((XElement)key.NextNode).Value + ".storyboard"));
				}
				return main;
			}
		}

		public NSObject InstantiateControllerWithIdentifier (string identifier)
		{
			return Instantiate (document.Descendants ().First (e => (string)e.Attribute ("storyboardIdentifier") == identifier));
		}

		internal NSObject InstantiateInitialController ()
		{
			return Instantiate (Element ((string)document.Root.Attribute ("initialViewController")));
		}

		internal XElement Element (string id) => document.Descendants ().First (e => (string)e.Attribute ("id") == id);

		// A controller is made with its IntPtr constructor and gets AwakeFromNib; a view controller's view loads later.
		internal NSObject Instantiate (XElement scene)
		{
			var controller = Create (scene, scene.Name.LocalName == "windowController" ? typeof (NSWindowController) : typeof (NSViewController));
			if (controller is NSViewController viewController) {
				viewController.Scene = scene;
				viewController.Storyboard = this;
				controller.AwakeFromNib ();
			} else if (controller is NSWindowController windowController) {
				controller.AwakeFromNib ();
				var window = new NSWindow ();
				var objects = new Dictionary<string, NSObject> { [(string)scene.Attribute ("id")] = controller };
				Build (scene.Element ("window"), null, objects);
				Connect (scene, objects, window.Actions);
				var content = scene.Element ("connections").Elements ("segue").First (s => (string)s.Attribute ("kind") == "relationship");
				window.ContentViewController = (NSViewController)Instantiate (Element ((string)content.Attribute ("destination")));
				windowController.Window = window;
				windowController.WindowDidLoad ();
			}
			return controller;
		}

		// Makes the controller's views, connects its outlets and actions, and sends AwakeFromNib as to the view's owner.
		internal void LoadView (NSViewController controller)
		{
			var objects = new Dictionary<string, NSObject> { [(string)controller.Scene.Attribute ("id")] = controller };
			controller.View = (NSView)Build (controller.Scene.Elements ().First (e => (string)e.Attribute ("key") == "view"), null, objects);
			Connect (controller.Scene, objects, controller.Actions);
			controller.AwakeFromNib ();
		}

		// The application scene: the objects beside the application (its delegate) and the main menu.
		internal void LoadApplication (NSApplication application)
		{
			var element = document.Descendants ("application").First ();
			var objects = new Dictionary<string, NSObject> { [(string)element.Attribute ("id")] = application };
			Build (element.Parent, null, objects);
			Connect (element.Parent, objects, application.Actions);
			application.MenuItems.AddRange (objects.Values.OfType<Item> ());
		}

		static NSObject Create (XElement element, Type type)
		{
			var name = (string)element.Attribute ("customClass");
			if (name != null)
				type = Assembly.GetEntryAssembly ().GetTypes ().First (t => t.GetCustomAttribute<RegisterAttribute> ()?.Name == name);
			var handle = type.GetConstructor (new[] { typeof (IntPtr) });
			return (NSObject)(handle != null ? handle.Invoke (new object[] { IntPtr.Zero }) : Activator.CreateInstance (type));
		}

		static NSObject Build (XElement element, NSObject parent, Dictionary<string, NSObject> objects)
		{
			NSObject made = null;
			if (Views.TryGetValue (element.Name.LocalName, out var type)) {
				made = objects [(string)element.Attribute ("id")] = Create (element, type);
				var title = (string)element.Attribute ("title")
					?? (string)element.Elements ().FirstOrDefault (e => e.Name.LocalName.EndsWith ("Cell"))?.Attribute ("title");
				var sort = element.Elements ("sortDescriptor").FirstOrDefault ();
				switch (made) {
				case NSTextField field when title != null:
					field.StringValue = title;
					break;
				case NSButton button when title != null:
					button.Title = title;
					break;
				case NSTableColumn column:
					column.Title = title;
					if (sort != null)
						column.SortDescriptorPrototype = new NSSortDescriptor ((string)sort.Attribute ("sortKey"), (string)sort.Attribute ("ascending") != "NO");
					((NSTableView)parent).Columns.Add (column);
					break;
				case Item item:
					item.Title = title;
					break;
				}
				if (made is NSView view && parent is NSView superview)
					superview.AddSubview (view);
			}
			foreach (var child in element.Elements ())
				Build (child, made ?? parent, objects);
			return made;
		}

		static void Connect (XElement scope, Dictionary<string, NSObject> objects, List<Connection> actions)
		{
			foreach (var connection in scope.DescendantsAndSelf ().Elements ("connections").Elements ()) {
				var source = objects [(string)connection.Parent.Parent.Attribute ("id")];
				switch (connection.Name.LocalName) {
				case "outlet":
					source.GetType ().GetProperty ((string)connection.Attribute ("property"), Members)
						.SetValue (source, objects [(string)connection.Attribute ("destination")]);
					break;
				case "action":
					actions.Add (new Connection (source, (string)connection.Attribute ("selector"), objects [(string)connection.Attribute ("target")]));
					break;
				case "segue" when source is Item item:
					item.Segue = (string)connection.Attribute ("destination");
					break;
				}
			}
		}

		internal static MethodInfo ActionMethod (NSObject target, string selector)
		{
			return target.GetType ().GetMethods (Members).First (m => m.GetCustomAttribute<ActionAttribute> ()?.Selector == selector);
		}
	}

	public class NSApplication : NSObject
	{
		static BlockingCollection<string> input = new BlockingCollection<string> ();
		internal readonly List<NSWindow> Windows = new List<NSWindow> ();
		internal readonly List<Connection> Actions = new List<Connection> ();
		internal readonly List<Item> MenuItems = new List<Item> ();

		public static NSApplication SharedApplication { get; private set; }

		public NSApplicationDelegate Delegate { get; set; }

		public static void Init ()
		{
			SharedApplication = new NSApplication ();
		}

		public static void Main (string[] args)
		{
			var application = SharedApplication;
			NSStoryboard.MainStoryboard.LoadApplication (application);
			var controller = (NSWindowController)NSStoryboard.MainStoryboard.InstantiateInitialController ();
			controller.ShowWindow (application);
			application.Delegate?.DidFinishLaunching (new NSNotification ());
			new Thread (() => {
				for (var line = Console.ReadLine (); line != null; line = Console.ReadLine ())
					input.Add (line);
				input.CompleteAdding ();
			}) { IsBackground = true }.Start ();
			while (!input.IsCompleted) {
				RunPosted ();
				if (!input.TryTake (out var line, 10))
					continue;
				try {
					application.Handle (line.Trim ());
				} catch (Exception e) {
					Console.Error.WriteLine ((e as TargetInvocationException)?.InnerException ?? e);
					Environment.Exit (1);
				}
				if (application.Windows.Count == 0 && application.Delegate?.ApplicationShouldTerminateAfterLastWindowClosed (application) == true)
					Environment.Exit (0);
			}
			Settle ();
			Environment.Exit (0);
		}

		// The next input line, for a modal panel; end of input answers with an empty line.
		internal static string ReadAnswer () => input.TryTake (out var line, Timeout.Infinite) ? line.Trim () : "";

		static void RunPosted ()
		{
			while (MainThreadQueue.TryDequeue (out var action))
				action ();
		}

		// Runs posted work until no thread-pool work runs and nothing was posted for a while.
		static void Settle ()
		{
			var start = DateTime.Now;
			while (true) {
				RunPosted ();
				ThreadPool.GetAvailableThreads (out var free, out _);
				ThreadPool.GetMaxThreads (out var max, out _);
				var last = LastPost > start ? LastPost : start;
				if (free == max && MainThreadQueue.IsEmpty && DateTime.Now - last > TimeSpan.FromMilliseconds (300))
					return;
				Thread.Sleep (10);
			}
		}

		IEnumerable<T> Views<T> () where T : NSView
		{
			IEnumerable<NSView> All (NSView view) => view.Subviews.SelectMany (All).Prepend (view);
			return Windows.SelectMany (w => All (w.ContentViewController.View)).OfType<T> ();
		}

		void Handle (string line)
		{
			var words = line.Split (' ', 2);
			var argument = words.Length > 1 ? words [1].Trim () : "";
			switch (words [0]) {
			case "":
				break;
			case "check":
				var checkbox = Views<NSOutlineView> ().First ().RowView (int.Parse (argument)).Checkbox;
				if (checkbox == null)
					Console.WriteLine ($"row {argument} has no checkbox");
				checkbox?.Click ();
				break;
			case "expand":
				Views<NSOutlineView> ().First ().ToggleRow (int.Parse (argument));
				break;
			case "sort":
				var table = Views<NSTableView> ().First (t => t.Columns.Any (c => c.Title == argument));
				var prototype = table.Columns.First (c => c.Title == argument).SortDescriptorPrototype;
				var old = table.SortDescriptors;
				var first = old.Length > 0 && old [0].Key == prototype.Key ? new NSSortDescriptor (prototype.Key, !old [0].Ascending) : prototype;
				table.SortDescriptors = old.Where (d => d.Key != prototype.Key).Prepend (first).ToArray ();
				table.DataSource?.SortDescriptorsChanged (table, old);
				break;
			case "menu":
				var item = MenuItems.First (i => i.Title == argument);
				var controller = (NSViewController)NSStoryboard.MainStoryboard.Instantiate (NSStoryboard.MainStoryboard.Element (item.Segue));
				NSWindow.GetWindowWithContentViewController (controller).MakeKeyAndOrderFront (item);
				break;
			case "close":
				var window = Windows.FirstOrDefault ();
				if (window != null && window.Delegate?.WindowShouldClose (window) != false)
					window.Close ();
				break;
			case "wait":
				Settle ();
				break;
			case "show":
				Show ();
				break;
			default:
				if (!words [0].EndsWith (":")) {
					Console.WriteLine ($"unknown event: {line}");
					break;
				}
				Send (words [0], argument == "" ? -1 : nint.Parse (argument));
				break;
			}
		}

		// Sends the action like a click on the control the storyboard connects to it: front window first, then the menu.
		void Send (string selector, nint row)
		{
			var connection = Windows.SelectMany (w => w.Actions.Concat (w.ContentViewController.Actions)).Concat (Actions)
				.FirstOrDefault (c => c.Selector == selector);
			if (connection.Sender == null) {
				Console.WriteLine ($"no control sends {selector}");
				return;
			}
			if (connection.Sender is NSControl { Enabled: false })
				return;
			if (connection.Sender is NSTableView table)
				table.ClickedRow = row;
			NSStoryboard.ActionMethod (connection.Target, selector).Invoke (connection.Target, new object[] { connection.Sender });
		}

		void Show ()
		{
			foreach (var window in Windows) {
				var controller = window.ContentViewController;
				Console.WriteLine ($"window {controller.GetType ().Name}");
				foreach (var outlet in controller.GetType ().GetProperties (BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
					.Where (p => p.GetCustomAttribute<OutletAttribute> () != null)) {
					if (!(outlet.GetValue (controller) is NSView view))
						continue;
					Console.WriteLine ($"  {outlet.Name}: {string.Join (", ", view.Describe ())}");
					if (view is NSOutlineView outline) {
						for (var row = 0; row < outline.Rows.Count; row++) {
							var depth = outline.Rows [row].Depth;
							var (cell, checkbox) = outline.RowView (row);
							Console.WriteLine ($"    row {row}: depth {depth}, checkbox {checkbox?.State.ToString () ?? "none"}, {cell?.ImageView?.Image?.ToString () ?? "no icon"}, {cell?.TextField?.StringValue}");
						}
					} else if (view is NSTableView table) {
						Console.WriteLine ($"    columns: {string.Join (" | ", table.Columns.Select (c => c.Title))}");
						for (var row = 0; row < table.RowCount; row++)
							Console.WriteLine ($"    row {row}: {string.Join (" | ", table.Columns.Select (c => Text (table.Delegate?.GetViewForItem (table, c, row))))}");
					}
				}
			}
		}

		static string Text (NSView cell) => cell is NSTextField field ? field.StringValue : (cell as NSTableCellView)?.ImageView?.Image?.ToString () ?? "-";
	}
}
