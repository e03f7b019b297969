/*
 * Drives the built program end to end: each test writes mbox files into its own temporary HOME,
 * starts the program with dotnet, feeds it a script of commands on standard input, then checks the
 * printed text or the error log. Run holds all the process plumbing, and Shows cuts the output
 * into the snapshots of the main window, one per show command. The two message constants supply
 * one multipart HTML message with an attachment and one plain-text message, which the tests reuse
 * in different mailboxes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// Each job, run as a user runs it: the built program with events on standard input.
public class JobTests : IDisposable
{
	/// <summary>
	/// A multipart/mixed message whose first part is HTML and whose second part is an attachment
	/// named notes.txt; the tests expect this to yield the attachment icon, the attachment list and
	/// the HTML body.
	/// </summary>
	const string HtmlMessage = "From alice@example.com Tue Dec  1 10:00:00 2026\n" +
		"From: Alice Smith <alice@example.com>\nTo: Bob <bob@example.com>\nCc: Carol <carol@example.com>\n" +
		"Subject: Zebra report\nDate: Tue, 1 Dec 2026 10:00:00 +0000\nContent-Type: multipart/mixed; boundary=\"b\"\n\n" +
		"--b\nContent-Type: text/html; charset=utf-8\n\n<p>Hello Bob</p>\n" +
		"--b\nContent-Type: text/plain\nContent-Disposition: attachment; filename=\"notes.txt\"\n\nnotes\n--b--\n\n";
	/// <summary>
	/// A message with no Content-Type and a body containing angle brackets, so the tests can check
	/// that plain text is escaped and wrapped in a pre block.
	/// </summary>
	const string PlainMessage = "From dave@example.com Wed Dec  2 11:00:00 2026\n" +
		"From: Dave <dave@example.com>\nTo: Erin <erin@example.com>\nSubject: Apple pie\n" +
		"Date: Wed, 2 Dec 2026 11:00:00 +0000\n\nPlain <body> text.\n\n";

	/// <summary>
	/// xUnit builds a new instance for every test, so each test gets a fresh temporary directory
	/// that Dispose removes.
	/// </summary>
	readonly string home = Directory.CreateTempSubdirectory ("msgviewer").FullName;
	/// <summary>
	/// Paths of the two mailboxes the constructor writes: a holds both messages in order (HTML
	/// first), b only the plain one.
	/// </summary>
	readonly string a, b;

	public JobTests ()
	{
		a = Write ("a.mbox", HtmlMessage + PlainMessage);
		b = Write ("b.mbox", PlainMessage);
	}

	/// <summary>
	/// The delete is recursive, so the folders created by Write and the program's own files under
	/// Desktop go as well.
	/// </summary>
	public void Dispose () => Directory.Delete (home, true);

	string Write (string name, string text)
	{
		var path = Path.Combine (home, name);
		// Creating the parent first lets names such as "folder/sub/deep/inner.mbox" build whole
		// trees; an existing file is overwritten.
		Directory.CreateDirectory (Path.GetDirectoryName (path));
		File.WriteAllText (path, text);
		return path;
	}

	/// <summary>
	/// The program writes its log under HOME's Desktop folder, so the log always lands inside this
	/// test's directory; reading it throws if the program never created it.
	/// </summary>
	string ErrorLog => File.ReadAllText (Path.Combine (home, "Desktop/TalsaTix/MboxViewer/MboxViewerErrorLog.txt"));

	// Starts the program as the README does; each later part of the script is sent two seconds after the one before.
	(string Output, int ExitCode) Run (string environment, params string[] script)
	{
		// The program's path comes from the test assembly's folder with /tests/bin/ replaced by
		// /src/bin/, which assumes both projects build into the same configuration and framework
		// subfolders.
		var start = new ProcessStartInfo ("dotnet", AppContext.BaseDirectory.Replace ("/tests/bin/", "/src/bin/") + "MsgViewer.dll") {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = home,
		};
		// Pointing HOME at the temporary directory keeps the Desktop tree root and the error log
		// out of the real home folder.
		start.Environment ["HOME"] = home;
		// The tests pass "Dark" here to get the dark appearance and an empty string for the
		// default.
		start.Environment ["AppleInterfaceStyle"] = environment;
		using var process = Process.Start (start);
		// Both streams are drained asynchronously before any input is written, so a full output or
		// error pipe cannot block the program while the test is still writing.
		var output = process.StandardOutput.ReadToEndAsync ();
		var error = process.StandardError.ReadToEndAsync ();
		foreach (var part in script) {
			process.StandardInput.Write (part);
			process.StandardInput.Flush ();
			// The pause is skipped only for the last part; the comparison is by value, so a part
			// whose text equals the last part's is not followed by a pause either.
			if (part != script.Last ())
				Thread.Sleep (2000);
		}
		// Closing standard input marks the end of the script; the 60-second wait then fails the
		// test if the process is still running.
		process.StandardInput.Close ();
		Assert.True (process.WaitForExit (60000));
		// Standard output and standard error are joined, so an assertion can match text that was
		// written to either stream.
		return (output.Result + error.Result, process.ExitCode);
	}

	(string Output, int ExitCode) Run (string script) => Run ("", script);

	// The text each `show` printed.
	static string[] Shows (string output) => output.Split ("window ViewController\n").Skip (1).ToArray ();

	/// <summary>
	/// A lone show prints the initial state: only the Desktop root row, the column headers with
	/// nothing under them, and a disabled Stop button.
	/// </summary>
	[Fact]
	public void Start_shows_the_desktop_root_an_empty_table_and_stop_disabled ()
	{
		var show = Run ("show\n").Output;
		Assert.Contains ("row 0: depth 0, checkbox Off, Root.png, Desktop\n", show);
		Assert.Contains ("columns: Att | From | To | Subject | Sent | Received\n  StatusText", show);
		Assert.Contains ("StopButton: Title=\"Stop\", Enabled=False", show);
	}

	/// <summary>
	/// Files in one panel answer are separated by '|'; notes.txt is not an mbox and must not
	/// appear, re-adding a must raise the warning, and the last add must contribute only c, leaving
	/// rows 1 to 3 as a, b, c.
	/// </summary>
	[Fact]
	public void Add_files_adds_mbox_files_once_and_cancel_adds_nothing ()
	{
		var other = Write ("notes.txt", "not a mailbox");
		var c = Write ("c.mbox", PlainMessage);
		var output = Run ($"AddFileClick:\n{a}|{b}|{other}\nAddFileClick:\n{a}\n\nAddFileClick:\n\nAddFileClick:\n{b}|{c}\nshow\n").Output;
		Assert.Contains ("NSAlert (Warning) Already Exists: Selected file(s) already exists.", output);
		Assert.Contains ($"row 1: depth 1, checkbox Off, File.png, {a}\n    row 2: depth 1, checkbox Off, File.png, {b}\n" +
			$"    row 3: depth 1, checkbox Off, File.png, {c}\n  WaitCursor", output);
	}

	/// <summary>
	/// Row numbers in expand count the rows visible at that moment, so order matters: expand 3
	/// opens sub and shows deep as row 4, expand 4 opens deep, which pushes the second folder to
	/// row 6 and its sub to row 7. Empty mbox files and non-mbox files must not be listed, and file
	/// rows carry no checkbox.
	/// </summary>
	[Fact]
	public void Add_folder_shows_its_folders_and_non_empty_mbox_files ()
	{
		Write ("folder/top.mbox", PlainMessage);
		Write ("folder/sub/deep/inner.mbox", PlainMessage);
		Write ("folder/sub/empty.mbox", "");
		Write ("folder/sub/notes.txt", PlainMessage);
		Write ("second/sub/two.mbox", PlainMessage);
		Write ("second/sub/more/three.mbox", PlainMessage);
		var show = Run ($"AddFolderClick:\n{home}/folder\nwait\nAddFolderClick:\n{home}/second\nwait\nexpand 3\nexpand 4\nexpand 7\nshow\n").Output;
		Assert.Contains ($"row 1: depth 1, checkbox Off, Folder.png, {home}/folder\n" +
			"    row 2: depth 2, checkbox none, File.png, top.mbox\n" +
			"    row 3: depth 2, checkbox Off, Folder.png, sub\n" +
			"    row 4: depth 3, checkbox Off, Folder.png, deep\n" +
			"    row 5: depth 4, checkbox none, File.png, inner.mbox\n" +
			$"    row 6: depth 1, checkbox Off, Folder.png, {home}/second\n" +
			"    row 7: depth 2, checkbox Off, Folder.png, sub\n" +
			"    row 8: depth 3, checkbox none, File.png, two.mbox\n" +
			"    row 9: depth 3, checkbox Off, Folder.png, more\n  WaitCursor", show);
	}

	[Fact]
	public async Task Clicking_a_file_loads_its_messages_and_the_root_clears_them ()
	{
		// The empty middle part adds a second two-second pause, so the program is still running
		// about three seconds in, when the file check below takes place.
		var run = Task.Run (() => Run ("", $"AddFileClick:\n{a}\nTreeOutlineViewClick: 1\nwait\n", "", "show\nTreeOutlineViewClick: 0\nshow\n"));
		await Task.Delay (3000);
		// Loaded, the program has closed the file again: it opens exclusively while the program still runs.
		using (new FileStream (a, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
		// After row 0 is clicked, the second snapshot must show a blank footer and column headers
		// with no rows.
		var shows = Shows ((await run).Output);
		Assert.Contains ("FooterLabelText: StringValue=\"Items: 2 / 2\"", shows [0]);
		Assert.Contains ("row 0: Att.png | Alice Smith <alice@example.com> | Bob <bob@example.com> | Zebra report | 12/01/2026 10:00:00 | 12/01/2026 10:00:00\n" +
			"    row 1: - | Dave <dave@example.com> | Erin <erin@example.com> | Apple pie | 12/02/2026 11:00:00 | 12/02/2026 11:00:00\n", shows [0]);
		Assert.Contains ("FooterLabelText: StringValue=\" \"", shows [1]);
		Assert.Contains ("columns: Att | From | To | Subject | Sent | Received\n  StatusText", shows [1]);
	}

	[Fact]
	public void Stop_ends_the_loading_of_a_large_mailbox ()
	{
		// Forty thousand messages with distinct subjects make loading slow enough that Stop, sent
		// two seconds after the click, arrives while loading is still running.
		var big = Write ("big.mbox", string.Concat (Enumerable.Range (0, 40000).Select (i => PlainMessage.Replace ("Apple pie", "Message " + i))));
		// The "1" answers the stop confirmation with Yes.
		var output = Run ("", $"AddFileClick:\n{big}\nTreeOutlineViewClick: 1\n", "StopButtonClick:\n1\nwait\nshow\n").Output;
		Assert.Contains ("NSAlert (Informational) Stop: Are you sure, you want to stop the operation? [1 Yes, 2 No]", output);
		// Only the plain messages are loaded, so every loaded row shows "-" in the attachment
		// column; a count between 1 and 39999 proves loading both started and was cut short.
		var rows = Regex.Matches (output, "row \\d+: - \\|").Count;
		Assert.InRange (rows, 1, 39999);
		Assert.Contains ($"FooterLabelText: StringValue=\"Items: {rows} / ", output);
		Assert.Contains ("StopButton: Title=\"Stop\", Enabled=False", output);
	}

	[Fact]
	public void A_header_click_sorts_and_a_second_one_reverses ()
	{
		// The same sort command twice: the first ascends by subject, the second reverses the
		// order.
		var shows = Shows (Run ($"AddFileClick:\n{a}\nTreeOutlineViewClick: 1\nwait\nsort Subject\nshow\nsort Subject\nshow\n").Output);
		Assert.True (shows [0].IndexOf ("Apple pie") < shows [0].IndexOf ("Zebra report"));
		Assert.True (shows [1].IndexOf ("Zebra report") < shows [1].IndexOf ("Apple pie"));
	}

	[Fact]
	public void Clicking_a_message_shows_its_details_and_body ()
	{
		// Row 0 is the HTML message and row 1 the plain one; the Cc field is expected to hold only
		// the display name, and the attachment names are each followed by "; ".
		var shows = Shows (Run ($"AddFileClick:\n{a}\nTreeOutlineViewClick: 1\nwait\nTableViewClick: 0\nshow\nTableViewClick: 1\nshow\n").Output);
		Assert.Contains ("Tab1Att: StringValue=\"notes.txt; \"", shows [0]);
		Assert.Contains ("Tab1Cc: StringValue=\"Carol\"", shows [0]);
		Assert.Contains ("Tab1Date: StringValue=\"12/01/2026 10:00:00\"", shows [0]);
		Assert.Contains ("Tab1From: StringValue=\"Alice Smith <alice@example.com>\"", shows [0]);
		Assert.Contains ("Tab1Sub: StringValue=\"Zebra report\"", shows [0]);
		Assert.Contains ("Tab1To: StringValue=\"Bob <bob@example.com>\"", shows [0]);
		Assert.Contains ("wkweb: Html=\"<p>Hello Bob</p>\"", shows [0]);
		Assert.Contains ("wkweb: Html=\"<pre style=\"white-space: pre-wrap\">Plain &lt;body&gt; text.", shows [1]);
	}

	[Fact]
	public void Ticking_a_folder_ticks_its_children_and_marks_its_parents_mixed ()
	{
		Write ("folder/top.mbox", PlainMessage);
		Write ("folder/sub/deep/inner.mbox", PlainMessage);
		// The first check ticks sub; after two more checks of the same row, the folder and the
		// root must be Off again.
		var shows = Shows (Run ($"AddFolderClick:\n{home}/folder\nwait\nexpand 3\ncheck 3\nshow\ncheck 3\ncheck 3\nshow\n").Output);
		Assert.Contains ("row 0: depth 0, checkbox Mixed, Root.png, Desktop\n" +
			$"    row 1: depth 1, checkbox Mixed, Folder.png, {home}/folder\n" +
			"    row 2: depth 2, checkbox none, File.png, top.mbox\n" +
			"    row 3: depth 2, checkbox On, Folder.png, sub\n" +
			"    row 4: depth 3, checkbox On, Folder.png, deep\n", shows [0]);
		Assert.Contains ("row 0: depth 0, checkbox Off, Root.png, Desktop\n" +
			$"    row 1: depth 1, checkbox Off, Folder.png, {home}/folder\n", shows [1]);
	}

	[Fact]
	public void Remove_takes_the_ticked_items_away_and_clears_their_messages ()
	{
		// Row 1 is a, loaded and then ticked; removing it must also clear the table. The second
		// removal has nothing ticked and warns, and the trailing empty line answers that warning.
		var output = Run ($"AddFileClick:\n{a}|{b}\nTreeOutlineViewClick: 1\nwait\ncheck 1\nRemoveItemClick:\nshow\nRemoveItemClick:\n\n").Output;
		Assert.Contains ($"row 0: depth 0, checkbox Off, Root.png, Desktop\n    row 1: depth 1, checkbox Off, File.png, {b}\n  WaitCursor", output);
		Assert.Contains ("columns: Att | From | To | Subject | Sent | Received\n  StatusText", output);
		Assert.Contains ("NSAlert (Warning) No Selection: Please select onr or more items to remove.", output);
	}

	[Fact]
	public void Errors_are_appended_to_the_error_log ()
	{
		// Text with no mbox "From " line makes loading fail, and the failure must be appended to
		// the log rather than shown.
		var bad = Write ("bad.mbox", "not a mailbox\n");
		Run ($"AddFileClick:\n{bad}\nTreeOutlineViewClick: 1\nwait\n");
		Assert.Contains ("exception caught in VC.Thread09", ErrorLog);
	}

	[Fact]
	public void Help_and_website_hand_their_addresses_to_the_system ()
	{
		// Neither click opens anything on screen here: each link must be recorded in the log as a
		// process start.
		Run ("HelpClick:\nTalsaTixClick:\n");
		Assert.Contains ("start process 'https://www.talsatix.example/mbox/converter/'", ErrorLog);
		Assert.Contains ("start process 'https://www.talsatix.example'", ErrorLog);
	}

	[Fact]
	public void About_shows_the_product_and_its_links_and_ok_closes_it ()
	{
		// Clicking the first link and then OK must close the dialog: the second show prints only
		// the main window, so the dialog appears once.
		var output = Run ("menu About TalsaTix MBOX Viewer\nshow\nAboutBoxURL1:\nOkButtonClick:\nshow\n").Output;
		Assert.Contains ("window AboutUsDlg\n  ProdNameLabelText: StringValue=\"TalsaTix MBOX Viewer\"\n" +
			"  Text1: StringValue=\"TalsaTix MBOX Viewer Version 1.0.6\"\n  Text2: StringValue=\"Copyright (C) 2024 TalsaTix\"\n" +
			"  Text4: Title=\"www.talsatix.example\"\n  Text5: Title=\"support@talsatix.example\"\n  Text6: Title=\"sales@talsatix.example\"\n", output);
		Assert.Single (Regex.Matches (output, "window AboutUsDlg"));
		Assert.Equal (2, Shows (output).Length);
		Assert.Contains ("in AUD.001 func", ErrorLog);
	}

	[Fact]
	public void Closing_asks_then_opens_the_exit_dialog_whose_close_image_ends_the_program ()
	{
		// Answering 2 cancels the first close; answering 1 to the second close opens the exit
		// dialog, which the next show prints instead of the main window. The close image then ends
		// the program before the last show runs, so the output ends with the exit dialog and the
		// exit code is 0.
		var (output, exitCode) = Run ("close\n2\nshow\nclose\n1\nshow\nExitImageClick:\nshow\n");
		Assert.Single (Shows (output));
		Assert.Contains ("NSAlert (Warning) Exit: Are you sure, You want to exit? [1 Ok, 2 Cancel]", output);
		Assert.EndsWith ("window ExitDlg\n  ExitButton: Title=\"Buy Now\"\n", output);
		Assert.Equal (0, exitCode);
	}

	[Fact]
	public void The_dark_appearance_recolours_the_views ()
	{
		// "Dark" is passed as the appearance, and the About dialog is opened so that its label
		// colours are printed too.
		var output = Run ("Dark", "menu About TalsaTix MBOX Viewer\nshow\n").Output;
		Assert.Contains ("Box1: FillColor=Gray\n", output);
		Assert.Contains ("Tab1Body: FillColor=DarkGray\n", output);
		Assert.Contains ("MailBodyTextView: BackgroundColor=LightGray", output);
		Assert.Contains ("ProdNameLabelText: TextColor=White", output);
	}
}
