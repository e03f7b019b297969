// Stand-in for Xamarin.Mac's AppKit views, controls, data sources and panels: headless plain objects.
// A view keeps what the code sets on it (`show` prints that); nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSCellStateValue { Mixed = -1, Off = 0, On = 1 }
	public enum NSButtonType { Switch = 3 }
	public enum NSLineBreakMode { TruncatingTail = 4 }
	public enum NSAlertStyle { Warning, Informational, Critical }
	public enum NSModalResponse { Cancel = 0, OK = 1 }

	public class NSColor : NSObject
	{
		readonly string name;

		NSColor (string name)
		{
			this.name = name;
		}

		public static NSColor Clear { get; } = new NSColor ("Clear");
		public static NSColor Gray { get; } = new NSColor ("Gray");
		public static NSColor DarkGray { get; } = new NSColor ("DarkGray");
		public static NSColor LightGray { get; } = new NSColor ("LightGray");
		public static NSColor White { get; } = new NSColor ("White");

		public override string ToString () => name;
	}

	public static class NSImageName
	{
		public const string Caution = "NSCaution";
	}

	public class NSImage : NSObject
	{
		readonly string name;

		NSImage (string name)
		{
			this.name = name;
		}

		// The image when the file is in the program's Resources; system images always.
		public static NSImage ImageNamed (string name)
		{
			return name == NSImageName.Caution || File.Exists (Path.Combine (AppContext.BaseDirectory, "Resources", name)) ? new NSImage (name) : null;
		}

		public override string ToString () => name;
	}

	public class NSAppearance : NSObject
	{
		internal NSAppearance (string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public interface INSAppearanceCustomization
	{
		NSAppearance GetEffectiveAppearance ();
	}

	public class NSView : NSObject, INSAppearanceCustomization
	{
		// What the code set on the view, by property name in the order first set.
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object> ();
		internal readonly List<NSView> Subviews = new List<NSView> ();
		NSView superview;
		NSWindow window;

		public NSView ()
		{
		}

		public NSView (CGRect frame)
		{
		}

		protected T Get<T> ([CallerMemberName] string name = null) => Values.TryGetValue (name, out var value) ? (T)value : default;

		protected void Set (object value, [CallerMemberName] string name = null) => Values [name] = value;

		public string ToolTip { get => Get<string> (); set => Set (value); }
		public bool Hidden { get => Get<bool> (); set => Set (value); }
		public string Identifier { get => Get<string> (); set => Set (value); }

		public NSWindow Window { get => window ?? superview?.Window; internal set => window = value; }

		public void AddSubview (NSView view)
		{
			view.superview = this;
			Subviews.Add (view);
		}

		// The Mac's own setting: AppleInterfaceStyle=Dark gives the dark appearance.
		public NSAppearance GetEffectiveAppearance ()
		{
			return new NSAppearance (Environment.GetEnvironmentVariable ("AppleInterfaceStyle") == "Dark" ? "NSAppearanceNameDarkAqua" : "NSAppearanceNameAqua");
		}

		internal virtual IEnumerable<string> Describe ()
		{
			return Values.Select (v => v.Key + "=" + (v.Value is string s ? "\"" + s.Replace ("\n", "\\n") + "\"" : v.Value));
		}
	}

	public class NSControl : NSView
	{
		public bool Enabled { get => Get<bool?> () ?? true; set => Set (value); }
	}

	public class NSTextFieldCell : NSObject
	{
		public NSLineBreakMode LineBreakMode { get; set; }
	}

	public class NSTextField : NSControl
	{
		public NSTextField ()
		{
		}

		public NSTextField (CGRect frame)
		{
		}

		public NSTextFieldCell Cell { get; } = new NSTextFieldCell ();
		public string StringValue { get => Get<string> () ?? ""; set => Set (value); }
		public NSColor BackgroundColor { get => Get<NSColor> (); set => Set (value); }
		public NSColor TextColor { get => Get<NSColor> (); set => Set (value); }
		public bool Bordered { get => Get<bool> (); set => Set (value); }
		public bool Selectable { get => Get<bool> (); set => Set (value); }
		public bool Editable { get => Get<bool> (); set => Set (value); }
	}

	public class NSButton : NSControl
	{
		public NSButton ()
		{
		}

		public NSButton (CGRect frame)
		{
		}

		public event EventHandler Activated;

		public string Title { get => Get<string> (); set => Set (value); }
		public NSCellStateValue State { get => Get<NSCellStateValue> (); set => Set (value); }
		public bool AllowsMixedState { get => Get<bool> (); set => Set (value); }
		public NSColor BezelColor { get => Get<NSColor> (); set => Set (value); }

		public void SetButtonType (NSButtonType type) => Set (type, "ButtonType");

		internal void Click () => Activated?.Invoke (this, EventArgs.Empty);
	}

	public class NSImageView : NSControl
	{
		public NSImageView (CGRect frame)
		{
		}

		public NSImage Image { get => Get<NSImage> (); set => Set (value); }
	}

	public class NSTableCellView : NSView
	{
		public NSImageView ImageView { get; set; }
		public NSTextField TextField { get; set; }
	}

	public class NSBox : NSView
	{
		public NSColor FillColor { get => Get<NSColor> (); set => Set (value); }
	}

	public class NSTextStorage : NSObject
	{
		public NSMutableString MutableString { get; } = new NSMutableString ();
	}

	public class NSTextView : NSView
	{
		public NSColor BackgroundColor { get => Get<NSColor> (); set => Set (value); }
		public NSTextStorage TextStorage { get; } = new NSTextStorage ();

		internal override IEnumerable<string> Describe () => base.Describe ().Append ("Text=\"" + TextStorage.MutableString + "\"");
	}

	public class NSProgressIndicator : NSView
	{
		public void StartAnimation (NSObject sender) => Set (true, "Animating");

		public void StopAnimation (NSObject sender) => Set (false, "Animating");
	}

	public class NSScrollView : NSView
	{
	}

	public class NSSplitView : NSView
	{
	}

	public class NSTabView : NSView
	{
	}

	public class NSTabViewItem : NSObject
	{
	}

	public class NSTableColumn : NSObject
	{
		public string Title { get; set; }
		internal NSSortDescriptor SortDescriptorPrototype;
	}

	public class NSTableViewDataSource : NSObject
	{
		public virtual nint GetRowCount (NSTableView tableView) => 0;

		public virtual void SortDescriptorsChanged (NSTableView tableView, NSSortDescriptor[] oldDescriptors)
		{
		}
	}

	public class NSTableViewDelegate : NSObject
	{
		public virtual bool ShouldSelectRow (NSTableView tableView, nint row) => true;

		public virtual NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row) => null;
	}

	public class NSOutlineViewDataSource : NSObject
	{
		public virtual nint GetChildrenCount (NSOutlineView outlineView, NSObject item) => 0;

		public virtual bool ItemExpandable (NSOutlineView outlineView, NSObject item) => false;

		public virtual NSObject GetObjectValue (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;

		public virtual NSObject GetChild (NSOutlineView outlineView, nint childIndex, NSObject item) => null;
	}

	public class NSOutlineViewDelegate : NSObject
	{
		public virtual NSView GetView (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
	}

	public class NSTableView : NSControl
	{
		internal readonly List<NSTableColumn> Columns = new List<NSTableColumn> ();
		// Rows are asked for lazily, as AppKit does: ReloadData only takes the row count.
		internal int RowCount;

		public NSTableViewDataSource DataSource { get; set; }
		public NSTableViewDelegate Delegate { get; set; }
		public NSSortDescriptor[] SortDescriptors { get; set; } = new NSSortDescriptor[0];
		public nint ClickedRow { get; internal set; } = -1;

		public virtual void ReloadData () => RowCount = (int)(DataSource?.GetRowCount (this) ?? 0);

		public void ScrollRowToVisible (nint row)
		{
		}

		// Headless: there are no cell views to reuse.
		public NSView MakeView (string identifier, NSObject owner) => null;
	}

	public class NSOutlineView : NSTableView
	{
		readonly HashSet<NSObject> expanded = new HashSet<NSObject> ();
		List<(NSObject Item, int Depth)> rows;
		NSOutlineViewDataSource dataSource;

		public new NSOutlineViewDataSource DataSource { get => dataSource; set { dataSource = value; rows = null; } }
		public new NSOutlineViewDelegate Delegate { get; set; }

		// The visible rows: each item with its depth, children only under expanded items.
		internal List<(NSObject Item, int Depth)> Rows => rows ??= AddRows (null, 0, new List<(NSObject, int)> ());

		List<(NSObject, int)> AddRows (NSObject parent, int depth, List<(NSObject, int)> list)
		{
			for (nint i = 0; i < (dataSource?.GetChildrenCount (this, parent) ?? 0); i++) {
				var item = dataSource.GetChild (this, i, parent);
				list.Add ((item, depth));
				if (expanded.Contains (item) && dataSource.ItemExpandable (this, item))
					AddRows (item, depth + 1, list);
			}
			return list;
		}

		public override void ReloadData () => rows = null;

		public void ExpandItem (NSObject item)
		{
			if (dataSource?.ItemExpandable (this, item) == true)
				expanded.Add (item);
			rows = null;
		}

		internal void ToggleRow (int row)
		{
			var item = Rows [row].Item;
			if (!expanded.Remove (item))
				ExpandItem (item);
			rows = null;
		}

		// The view the delegate gives for that row, and its checkbox if it has one.
		internal (NSTableCellView Cell, NSButton Checkbox) RowView (int row)
		{
			var cell = Delegate?.GetView (this, Columns [0], Rows [row].Item) as NSTableCellView;
			return (cell, cell?.Subviews.OfType<NSButton> ().FirstOrDefault ());
		}

		public NSObject ItemAtRow (nint row) => row >= 0 && row < Rows.Count ? Rows [(int)row].Item : null;
	}

	public class NSAlert : NSObject
	{
		readonly List<string> buttons = new List<string> ();

		public NSAlertStyle AlertStyle { get; set; }
		public string MessageText { get; set; }
		public string InformativeText { get; set; }
		public NSImage Icon { get; set; }

		public NSButton AddButton (string title)
		{
			buttons.Add (title);
			return new NSButton { Title = title };
		}

		// Prints the alert and takes the answer from the next input line: a button number, empty = the first.
		public nint RunModal ()
		{
			if (buttons.Count == 0)
				buttons.Add ("OK");
			Console.WriteLine ($"NSAlert ({AlertStyle}) {MessageText}: {InformativeText} [{string.Join (", ", buttons.Select ((b, i) => $"{i + 1} {b}"))}]");
			int.TryParse (NSApplication.ReadAnswer (), out var number);
			return 1000 + Math.Clamp (number, 1, buttons.Count) - 1;
		}
	}

	public class NSOpenPanel : NSObject
	{
		public static NSOpenPanel OpenPanel => new NSOpenPanel ();

		public bool CanChooseFiles { get; set; } = true;
		public bool CanChooseDirectories { get; set; }
		public bool AllowsMultipleSelection { get; set; }
		public NSUrl[] Urls { get; private set; } = new NSUrl[0];

		// Takes the chosen paths from the next input line, separated by |; an empty line cancels.
		public nint RunModal ()
		{
			Console.WriteLine ($"NSOpenPanel: paths separated by |{(CanChooseFiles ? " (files)" : "")}{(CanChooseDirectories ? " (folders)" : "")}");
			var answer = NSApplication.ReadAnswer ();
			if (string.IsNullOrEmpty (answer))
				return (nint)NSModalResponse.Cancel;
			Urls = answer.Split ('|').Select (Path.GetFullPath)
				.Where (p => CanChooseFiles && File.Exists (p) || CanChooseDirectories && Directory.Exists (p))
				.Take (AllowsMultipleSelection ? int.MaxValue : 1)
				.Select (p => new NSUrl (new Uri (p).AbsoluteUri)).ToArray ();
			return (nint)NSModalResponse.OK;
		}
	}
}
