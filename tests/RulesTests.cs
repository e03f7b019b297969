/*
 * Calls the program's own table, tree and controller classes in process, without starting the
 * program. The table tests fill a TableDataSource by hand and check sorting and the cells
 * TableDelegate builds; the tree tests build a small Node tree and check how tick states spread
 * down to children and up to parents; the controller tests check path lookup in the tree and the
 * list of added files. In the tree states, 1 is unticked, 2 ticked and 3 mixed.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using MsgViewer;
using Xunit;

// The rules the jobs rest on, called on the program's own classes.
public class TableRulesTests
{
	// Rows 1, 2, 3: each column orders them differently.
	static TableDataSource Source ()
	{
		var source = new TableDataSource ();
		// The first argument is the row's id and is never sorted on. In the second column the
		// values b, a, c sort to rows 2, 1, 3, which gives "213".
		source.TableList.Add (new Table ("1", "b", "c", "a", "c", "b", null));
		source.TableList.Add (new Table ("2", "a", "b", "c", "a", "c", null));
		source.TableList.Add (new Table ("3", "c", "a", "b", "b", "a", null));
		return source;
	}

	/// <summary>
	/// Sort reorders TableList in place, so joining the ids in list order shows the current row
	/// order.
	/// </summary>
	static string Order (TableDataSource source) => string.Concat (source.TableList.Select (t => t.FirstColumn));

	[Theory]
	[InlineData ("SecondColumn", "213")]
	[InlineData ("ThirdColumn", "321")]
	[InlineData ("ForthColumn", "132")]
	[InlineData ("FifthColumn", "231")]
	[InlineData ("SixthColumn", "312")]
	public void Sort_orders_rows_by_the_key_both_ways (string key, string ascending)
	{
		// No column has ties, so a descending sort must be the exact reverse of the ascending one.
		var source = Source ();
		source.Sort (key, true);
		Assert.Equal (ascending, Order (source));
		source.Sort (key, false);
		Assert.Equal (new string (ascending.Reverse ().ToArray ()), Order (source));
	}

	[Fact]
	public void A_second_header_click_reverses_the_order ()
	{
		var source = Source ();
		var table = new NSTableView { DataSource = source };
		var ascending = new NSSortDescriptor ("ForthColumn", true);
		// As a header click does, the table's new descriptors are set before each call and the
		// previous ones are passed in as the old set. The fourth column holds a, c, b, so
		// ascending gives rows 1, 3, 2 and descending gives 2, 3, 1.
		table.SortDescriptors = new[] { ascending };
		source.SortDescriptorsChanged (table, new NSSortDescriptor[0]);
		Assert.Equal ("132", Order (source));
		table.SortDescriptors = new[] { new NSSortDescriptor ("ForthColumn", false) };
		source.SortDescriptorsChanged (table, new[] { ascending });
		Assert.Equal ("231", Order (source));
	}

	[Fact]
	public void Table_cells_show_the_field_of_their_column_and_the_icon_only_for_attachments ()
	{
		var source = new TableDataSource ();
		source.TableList.Add (new Table ("true", "from", "to", "subject", "sent", "received", null));
		source.TableList.Add (new Table ("false", "", "", "", "", "", null));
		// The column is chosen by its title: text columns give an NSTextField holding that field,
		// while Att gives a cell view whose image is set only when the first field is "true".
		var cells = new TableDelegate (source);
		var table = new NSTableView ();
		foreach (var (title, text) in new[] { ("From", "from"), ("To", "to"), ("Subject", "subject"), ("Sent", "sent"), ("Received", "received") })
			Assert.Equal (text, ((NSTextField)cells.GetViewForItem (table, new NSTableColumn { Title = title }, 0)).StringValue);
		var att = new NSTableColumn { Title = "Att" };
		Assert.Equal ("Att.png", ((NSTableCellView)cells.GetViewForItem (table, att, 0)).ImageView.Image.ToString ());
		Assert.Null (((NSTableCellView)cells.GetViewForItem (table, att, 1)).ImageView.Image);
	}
}

public class TreeRulesTests
{
	/// <summary>
	/// The root starts in state 1 (unticked); both files are built with the FILE node type, and
	/// each file starts unticked in the constructor.
	/// </summary>
	readonly Node root = new Node ("Desktop", "DesktopRoot", "", 0, 1);
	readonly Node folder = new Node ("folder", "/folder");
	readonly Node fileA = new Node ("a.mbox", "/folder/a.mbox", "", (int)NodeType.FILE);
	readonly Node fileB = new Node ("b.mbox", "/folder/b.mbox", "", (int)NodeType.FILE);
	readonly TreeDelegate tree = new TreeDelegate ();

	public TreeRulesTests ()
	{
		root.NodeList.Add (folder);
		folder.Parent = root;
		// Each child gets both its NodeList entry and its Parent link, so the tree can be walked
		// downwards and upwards.
		foreach (var file in new[] { fileA, fileB }) {
			folder.NodeList.Add (file);
			file.Parent = folder;
			file.State = 1;
		}
	}

	[Fact]
	public void A_tick_goes_to_all_children_and_a_mixed_state_to_the_parents ()
	{
		// State 2 spreads to every node below the root. CheckChildCheckBoxState returns 0 while
		// all of folder's children are in state 2 and 1 once fileA differs; ShowAllParent then
		// marks folder itself and the root as mixed.
		tree.ShowAllNodes (root, 2);
		Assert.All (new[] { folder, fileA, fileB }, n => Assert.Equal (2, n.State));
		Assert.Equal (0, tree.CheckChildCheckBoxState (folder, 2));
		fileA.State = 1;
		Assert.Equal (1, tree.CheckChildCheckBoxState (folder, 2));
		tree.ShowAllParent (folder, 2);
		Assert.Equal (3, folder.State);
		Assert.Equal (3, root.State);
	}

	[Fact]
	public void The_root_goes_back_to_unticked_when_all_its_children_are ()
	{
		// With the only child unticked, a mixed root falls back to 1.
		folder.State = 1;
		tree.ShowAllParent (root, 3);
		Assert.Equal (1, root.State);
	}

	[Fact]
	public void The_tree_source_gives_the_root_for_no_item_and_the_children_of_a_node ()
	{
		var source = new TreeDataSource (root);
		// A null item stands for the level above the tree, whose only child is the root; nodes
		// report their name as their value, and a file is not expandable.
		Assert.Equal (1, (int)source.GetChildrenCount (null, null));
		Assert.Same (root, source.GetChild (null, 0, null));
		Assert.True (source.ItemExpandable (null, null));
		Assert.Equal ("Desktop", source.GetObjectValue (null, null, null).ToString ());
		Assert.Equal (2, (int)source.GetChildrenCount (null, folder));
		Assert.Same (fileB, source.GetChild (null, 1, folder));
		Assert.Equal ("b.mbox", source.GetObjectValue (null, null, fileB).ToString ());
		Assert.False (source.ItemExpandable (null, fileB));
	}
}

public class ViewControllerRulesTests
{
	/// <summary>
	/// The controller is created with a zero handle, so only its plain methods are called, never
	/// anything that needs a window.
	/// </summary>
	readonly ViewController controller = new ViewController (IntPtr.Zero);

	[Fact]
	public void Nested_paths_are_found_in_the_tree ()
	{
		var tree = new Node ("Desktop", "DesktopRoot", "", 0, 1);
		var top = new Node ("/root", "/root");
		var sub = new Node ("sub", "sub");
		var deep = new Node ("deep", "deep");
		tree.NodeList.Add (top);
		top.NodeList.Add (sub);
		sub.NodeList.Add (deep);
		// The part of the path after the base is split into its folders plus the file name.
		Assert.Equal (new[] { "sub", "deep", "x.mbox" }, controller.getSubDirInfo ("/root", "/root/sub/deep/x.mbox"));
		var found = 0;
		// searchFolder finds a folder by name at any depth, sets found to 1 on a hit and returns
		// null when nothing matches.
		Assert.Same (deep, controller.searchFolder (tree, "deep", ref found));
		Assert.Equal (1, found);
		found = 0;
		Assert.Null (controller.searchFolder (tree, "none", ref found));
		var node = top;
		var level = 0;
		// FindNode walks down from top one path segment at a time, leaves node at the deepest
		// folder that exists and sets level to the number of folders matched: 2 for sub/deep, 1
		// for sub/new, where new is missing. It returns 0 when the first segment is not a direct
		// child of top, as with other, or with deep, which lives under sub.
		Assert.Equal (1, controller.FindNode (ref node, "/root", "/root/sub/deep/x.mbox", ref level));
		Assert.Same (deep, node);
		Assert.Equal (2, level);
		node = top;
		Assert.Equal (1, controller.FindNode (ref node, "/root", "/root/sub/new/x.mbox", ref level));
		Assert.Same (sub, node);
		Assert.Equal (1, level);
		node = top;
		Assert.Equal (0, controller.FindNode (ref node, "/root", "/root/other/x.mbox", ref level));
		node = top;
		Assert.Equal (0, controller.FindNode (ref node, "/root", "/root/deep/x.mbox", ref level));
	}

	[Fact]
	public void Added_files_are_found_and_removed_from_the_input_list ()
	{
		// inputList holds the full paths of the added files; removing an absent path returns false
		// and leaves the list unchanged.
		controller.inputList.Add ("/a.mbox");
		Assert.True (controller.FindFileInInputList ("/a.mbox"));
		Assert.False (controller.FindFileInInputList ("/b.mbox"));
		Assert.False (controller.RemoveItemFromInputList ("/b.mbox"));
		Assert.True (controller.RemoveItemFromInputList ("/a.mbox"));
		Assert.Empty (controller.inputList);
	}
}
