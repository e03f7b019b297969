/*
 * Runs the main window of a mailbox viewer. The user adds mbox files, or whole folders that are
 * scanned for them, and each becomes a Node under one root that an outline view shows. Clicking a
 * tree row streams that file's messages into a table on a BackgroundWorker, and a second thread
 * counts the file's total. The worker threads pass UI work back through BeginInvokeOnMainThread,
 * and they share state with the click handlers through fields such as folderUrls, stopFlag,
 * iTableTreadFlag, curMsgCount and mboxTotCount. Clicking a table row fills the detail fields and
 * renders the body in a web view. Removal deletes half-checked nodes, then resets every node to
 * checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Foundation;
using AppKit;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Pst;
using WebKit;
using CoreGraphics;
using Aspose.Email.Mapi;
using Aspose.Email;
using System.Collections;

namespace MsgViewer
{
	public partial class ViewController : NSViewController
	{
		/// <summary>
		/// Root of the tree the outline view shows. ViewDidLoad creates it with full name
		/// "DesktopRoot", which DeleteNodes checks so the root is never removed. Files and scanned
		/// folders are attached under it.
		/// </summary>
		protected Node nodeTree;
		/// <summary>
		/// Full paths of the files added through AddFiles. FindFileInInputList compares against it
		/// to reject duplicates, and RemoveItemFromInputList drops a path when its node is deleted,
		/// so the same file can be added again.
		/// </summary>
		public List<String> inputList = new List<String>();
		public List<int> removeList = new List<int>();
		/// <summary>
		/// Data source for TreeOutlineView. It is built over nodeTree in AwakeFromNib and is kept
		/// in this field because the delegate is constructed from the same instance.
		/// </summary>
		TreeDataSource treeDataSourceObj;
		/// <summary>
		/// Set to 1 while a folder add is in progress. Every error or cancel path in AddFolder and
		/// FillDataForTree resets it to 0.
		/// </summary>
		int AddFolderFlag;
		/// <summary>
		/// Set by ViewWillDisappear so that the next ViewWillAppear returns early, once, before it
		/// clears Constants.Titles.
		/// </summary>
		bool downFlag;
		NSStoryboard storyboard;
		NSViewController controller;
		NSWindow window;
		/// <summary>
		/// Folders chosen in AddFolder. They are kept in a field because FillDataForTree runs on a
		/// BackgroundWorker with no argument and reads them from here.
		/// </summary>
		NSUrl[] folderUrls;
		/// <summary>
		/// Counts the half-checked nodes DeleteNodes meets during a RemoveItem call. If it is still
		/// 0 afterwards, the "No Selection" alert is shown.
		/// </summary>
		int removeFlag;
		/// <summary>
		/// Number of messages DisplayMsgInTable has queued into the table for the current file. The
		/// footer labels show it as the left-hand number.
		/// </summary>
		int curMsgCount;
		/// <summary>
		/// 1 while DisplayMsgInTable is loading a file. TreeOutlineViewClick sets it before
		/// starting the worker, and the worker clears it when it finishes or fails; a new tree
		/// click checks it to ask whether to cancel.
		/// </summary>
		int iTableTreadFlag;
		/// <summary>
		/// Cancel request for the message-loading loop. StopButtonClick and TreeOutlineViewClick
		/// set it to 1, the loop checks it before each message, and the worker sets it back to 0
		/// when its loop ends.
		/// </summary>
		int stopFlag;
		/// <summary>
		/// Set to 1 by DeleteNodes after each removal, so that RemoveItem walks the tree again from
		/// the root.
		/// </summary>
		int deleteFlag;
		/// <summary>
		/// Name of the tree node whose messages are shown. DeleteNodes compares it to decide
		/// whether to clear the table and the details when that node is removed.
		/// </summary>
		string curSelectedRowName;
		/// <summary>
		/// Total message count of the selected file, filled in by GetTotalMailsCount on its own
		/// thread. It stays 0 until that count finishes, or if the count fails.
		/// </summary>
		int mboxTotCount;
		/// <summary>
		/// Full name (file path) of the tree row clicked last. GetTotalMailsCount stores its result
		/// only if this still matches the file it counted, so a late count for an earlier selection
		/// cannot overwrite the total.
		/// </summary>
		string selectedTreeRowStr;
		/// <summary>
		/// Appearance mode read in AwakeFromNib: 2 for the dark system appearance, otherwise 1. It
		/// is mirrored into Constants.iBKModeG for code outside this class.
		/// </summary>
		int iBKMode;

		public ViewController(IntPtr handle) : base(handle)
		{
		}

       /// <summary>
       /// Chooses colours for the system appearance, then wires the outline view to a data source
       /// and delegate over nodeTree, and creates the shared table data source in Constants. The
       /// default is mode 1, so any appearance name other than the two tested keeps the light
       /// colours. Each stage has its own try block, so a failure in the appearance check still
       /// lets the tree and table be set up.
       /// </summary>
       public override void AwakeFromNib()
        {
           base.AwakeFromNib();

           iBKMode = 1;
           Constants.iBKModeG = 1;

            try
            {
                NSAppearance appearance = View.GetEffectiveAppearance();
                if (appearance.Name == "NSAppearanceNameDarkAqua")
                {
                    iBKMode = 2;
                    Constants.iBKModeG = 2;
                }
                // Only these two exact appearance names are mapped; any other name leaves the
                // default value of 1 set above.
                if (appearance.Name == "NSAppearanceNameAqua")
                {
                    iBKMode = 1;
                    Constants.iBKModeG = 1;
                }               
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.AFN0101");
            }

            try
                {
                    // In dark mode, the box, body panel and text view are given fixed grey fills
                    // instead of the storyboard colours.
                    if (iBKMode == 2)
                    {
                        Box1.FillColor = NSColor.Gray;
                        Tab1Body.FillColor = NSColor.DarkGray;
                        MailBodyTextView.BackgroundColor = NSColor.LightGray;
                    }
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.AFN0102");
            }

            downFlag = false;
            try
            {
                // The delegate is given the same data source instance, so both see one node tree.
                treeDataSourceObj = new TreeDataSource(nodeTree);
                TreeOutlineView.DataSource = treeDataSourceObj;
                TreeOutlineView.Delegate = new TreeDelegate(treeDataSourceObj);
                // Every other method reaches the table's backing list through
                // Constants.tableDataSourceObj, so it has to exist before the first tree click or
                // table refresh.
                Constants.tableDataSourceObj = new TableDataSource();
                AddFolderFlag = 0;
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.AFN01");
            }
        }


        /// <summary>
        /// Creates the root node and resets the loading and removal flags before the base view
        /// setup runs. The Stop button starts disabled and is enabled only while DisplayMsgInTable
        /// is running.
        /// </summary>
        public override void ViewDidLoad()
        {
            // The name "Desktop" is the root's label, and "DesktopRoot" is the full name that
            // DeleteNodes tests to protect the root from removal.
            nodeTree = new Node("Desktop", "DesktopRoot", "", 0, (int)Node.CheckState.CHECKED);
            nodeTree.Parent = null;
            nodeTree.State = (int)Node.CheckState.CHECKED;
            iTableTreadFlag = 0;
            stopFlag = 0;
            deleteFlag = 0;
            curSelectedRowName = "";

            StopButton.Enabled = false;

            base.ViewDidLoad();

        }

        /// <summary>
        /// When Constants.EXIT_STATUS is 1, the window is going away to exit, so the exit dialog is
        /// opened from the storyboard, using the same steps as ShowExitDlg. downFlag is set in
        /// every case, so the following ViewWillAppear skips its reset step.
        /// </summary>
        public override void ViewWillDisappear()
        {
            if (Constants.EXIT_STATUS == 1)
            {
                storyboard = NSStoryboard.MainStoryboard;
                controller = storyboard.InstantiateControllerWithIdentifier("ExitSBI") as ExitDlg;
                window = NSWindow.GetWindowWithContentViewController(controller);
                window.MakeKeyAndOrderFront(Self);
                var windowController = new NSWindowController(window);
                windowController.ShowWindow(this);
            }
            downFlag = true;
        }

        /// <summary>
        /// Decodes a Base64 literal into bytes, passes them through a UTF-8 string and back into a
        /// MemoryStream, and hands that stream to Aspose.Email.License.SetLicense. Any exception,
        /// including invalid Base64, is swallowed, so the caller never sees a licensing failure.
        /// </summary>
        public void ReadEncodedLic()
        {
            try
            {

                byte[] licbytes = System.Convert.FromBase64String("ASPOSE_LICENSE_BASE64_PLACEHOLDER");
                string licStr = System.Text.Encoding.UTF8.GetString(licbytes);
                MemoryStream licstream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(licStr));
                Aspose.Email.License lic = new Aspose.Email.License();
                lic.SetLicense(licstream);

            }
            catch
            {
                //nothing to do; 
            }
        }

        /// <summary>
        /// Loads the library license on every appearance, then either consumes the one-shot
        /// downFlag and returns, or clears Constants.Titles. The license step comes before the
        /// downFlag check, so it runs even on the early-return path.
        /// </summary>
        public override void ViewWillAppear()
        {
            base.ViewWillAppear();

            try
            {
                ReadEncodedLic();
            }
            catch (Exception e)
			{
				string log = $"{e} exception caught";
				Log.WriteErrorLog(" " + log + " in VC.VWA01");
			}

            try
            {
                if (downFlag == true)
                {
                    downFlag = false;
                    return;
                }
            }
			catch (Exception e)
			{
				string log = $"{e} exception caught";
				Log.WriteErrorLog(" " + log + " in VC.VWA02");
			}

            try
            {
                Constants.Titles.Clear();
            }
            catch (Exception e)
			{
				string log = $"{e} exception caught";
				Log.WriteErrorLog(" " + log + " in VC.VWA03");
			}
        }

        public override NSObject RepresentedObject
        {
            get
            {
                return base.RepresentedObject;
            }
            set
            {
                base.RepresentedObject = value;
            }
        }

        /// <summary>
        /// Reloads the outline view, then expands the root and each of its direct children, so that
        /// newly added files and folders show one level under their parent without a click. Deeper
        /// levels are not expanded here.
        /// </summary>
        public void RefreshTree()
        {
            try
            {
                TreeOutlineView.ReloadData();
                TreeOutlineView.ExpandItem(nodeTree);
                if ((nodeTree.HasChildren))
                {
                    foreach (Node n in nodeTree.leaf)
                    {
                        TreeOutlineView.ExpandItem(n);
                    }
                }
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.RT01");
            }
        }

        /// <summary>
        /// Lets the user pick several files and adds each one whose file name contains "mbox" in
        /// any case; other files are skipped without a message. Each accepted file becomes a
        /// checked FILE node directly under the root, using the full path as both name and full
        /// name. Its path is recorded in inputList, and the tree is refreshed after each file.
        /// </summary>
        public void AddFiles(NSObject sender)
        {
            try
            {
                NSOpenPanel dlg = NSOpenPanel.OpenPanel;
                int result = 0;
                try
                {
                    dlg.CanChooseFiles = true;
                    dlg.AllowsMultipleSelection = true;
                    dlg.CanChooseDirectories = false;
                    // RunModal returns the modal response as an enum, so it is cast to int to
                    // compare against NSModalResponse values below.
                    result = (int)dlg.RunModal();
                }
                catch (Exception e)
                {
                    string log = $"{e} exception caught";
                    Log.WriteErrorLog(" " + log + " in VC.AF01");

                    var alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        InformativeText = "Error in adding file(s). Please try again.",
                        MessageText = "Error",
                    };

                    alert.RunModal();
                    return;
                }
                if (result == (int)NSModalResponse.OK)
                {
                    NSUrl[] arrays = dlg.Urls;
                    // An OK result with no URLs is treated as an error and reported, and nothing
                    // is added.
                    if (arrays.Length == 0)
                    {
                        Log.WriteErrorLog("dlg.Urls size is 0 in VC.AF02");
                        var alert1 = new NSAlert()
                        {
                            AlertStyle = NSAlertStyle.Warning,
                            Icon = NSImage.ImageNamed(NSImageName.Caution),
                            InformativeText = "Error in adding file(s). Please try again.",
                            MessageText = "Error",
                        };
                        alert1.RunModal();
                        return;
                    }
                    FooterLabelText.StringValue = "Loading...";

                    foreach (NSUrl url in arrays)
                    {
                        string file = url.Path;
                        // The test is a substring match on the name, not only the extension. For
                        // example, "mbox-archive.txt" passes, and "inbox.MBOX" passes as well.
                        if (new FileInfo(file).Name.IndexOf("mbox", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            bool ret = FindFileInInputList(file);
                            // A path that is already in inputList is skipped. The "Already Exists"
                            // alert appears only when a single file was chosen, so a duplicate
                            // inside a multi-file selection is skipped without a message.
                            if (ret)
                            {
                                if (arrays.Length == 1)
                                {
                                    var alert = new NSAlert()
                                    {
                                        AlertStyle = NSAlertStyle.Warning,
                                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                                        InformativeText = "Selected file(s) already exists. Please select some other file(s).",
                                        MessageText = "Already Exists",
                                    };
                                    alert.RunModal();
                                }
                                FooterLabelText.StringValue = " ";
                                continue;
                            }
                            Node obj = new Node(file, file, "", (int)NodeType.FILE, (int)Node.CheckState.CHECKED);
                            if (obj == null)
                            {
                                Log.WriteErrorLog("obj is Null in VC.AF03");
                            }
                            else
                            {
                                obj.State = (int)Node.CheckState.CHECKED;
                                obj.Parent = nodeTree;
                                // The file node goes into the root's NodeList, and the path goes
                                // into inputList at the same time, so that duplicate detection and
                                // removal stay in step with the tree.
                                nodeTree.NodeList.Add(obj);
                                inputList.Add(file);
                                FooterLabelText.StringValue = " ";
                                RefreshTree();
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                else if (result != (int)NSModalResponse.Cancel)
                {
                    Log.WriteErrorLog("result = 0 in VC.AF04");
                    var alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        InformativeText = "Error in adding file(s). Please try again.",
                        MessageText = "Error",
                    };
                    alert.RunModal();
                    FooterLabelText.StringValue = " ";
                }
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.AF05");
                FooterLabelText.StringValue = " ";
            }
        }

        /// <summary>
        /// Recursively mirrors the folder hierarchy of a PersonalStorage folder under node. Each
        /// subfolder becomes a checked child whose label is its display name plus its item count,
        /// and whose full name is the slash-joined path from folderRoot. fileName, pst and itemType
        /// are passed unchanged through the recursion. A failure in one subfolder is logged and its
        /// siblings are still processed.
        /// </summary>
        public void FillTreeFromOSTFile(string fileName, FolderInfo folderInfo, PersonalStorage pst, Node node, string folderRoot, int itemType)
        {
            try
            {
                if (folderInfo.HasSubFolders)
                {
                    foreach (FolderInfo item in folderInfo.GetSubFolders())
                    {
                        try
                        {
                            // Example: a subfolder "Inbox" holding 12 items under root "Root" gets
                            // the label "Inbox (12)" and the path "Root/Inbox".
                            int cnt = folderInfo.GetSubFolder(item.DisplayName).ContentCount;
                            string temp = item.DisplayName + " (" + cnt.ToString() + ")";
                            string folderPath = folderRoot + "/" + item.DisplayName;
                            Node nodeNew = new Node(temp, folderPath);
                            if (nodeNew == null)
                            {
                                var alert = new NSAlert()
                                {
                                    AlertStyle = NSAlertStyle.Critical,
                                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                                    MessageText = "Memory allocation error during files Tree creation.",
                                };
                                alert.RunModal();
                                Log.WriteErrorLog(" Memory allocation error in VC.FillDataForTab2-5 func");
                                return;
                            }
                            else
                            {
                                nodeNew.State = (int)Node.CheckState.CHECKED;
                                nodeNew.Parent = node;
                            }
                            FolderInfo fl = folderInfo.GetSubFolder(item.DisplayName);
                            string folderFullpath = folderRoot + "/" + fl.DisplayName;
                            // The subtree is filled before the new node is attached to its parent,
                            // so a node appears in node.leaf only once its own descendants are
                            // built.
                            FillTreeFromOSTFile(fileName, fl, pst, nodeNew, folderFullpath, itemType);
                            node.leaf.Add(nodeNew);
                        }
                        catch (Exception e)
                        {
                            string log = $"{e} exception caught";
                            Log.WriteErrorLog(" " + log + " in VC.FTFOSTF01");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.FTFOSTF02");
            }
        }


        /// <summary>
        /// Returns true if fileName equals any stored path, using exact, case-sensitive string
        /// comparison. An empty list gives false.
        /// </summary>
        public bool FindFileInInputList(string fileName)
        {
            bool ret;
            try
            {
                ret = false;
                if (inputList.Count == 0)
                {
                    ret = false;
                }
                else
                {
                    // The lambda sets the captured ret, so the result is true as soon as one item
                    // matches; the scan itself goes through the whole list.
                    inputList.ForEach(item =>
                    {
                        if (fileName == item)
                        {
                            ret = true;
                        }
                    });

                }
                return ret;
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.FFIIL01");
                return false;
            }
        }

        /// <summary>
        /// Removes fileName from inputList if it is present, and returns whether it was there. Only
        /// the first matching entry is removed.
        /// </summary>
        public bool RemoveItemFromInputList(string fileName)
        {
            bool ret;
            bool findFlag;
            try
            {
                ret = false;
                findFlag = false;
                if (inputList.Count == 0)
                {
                    ret = false;
                }
                else
                {
                    inputList.ForEach(item =>
                    {
                        if (fileName == item)
                        {
                            findFlag = true;
                        }
                    });
                }
                // findFlag is true only after a match in the scan above, so Remove is called only
                // for a path that is known to be in the list.
                if (findFlag == true)
                {
                    inputList.Remove(fileName);
                    ret = true;
                }
                else
                {
                    ret = false;
                }
                return ret;
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.FFIIL01");
                return false;
            }
        }

        /// <summary>
        /// Lets the user pick one or more directories and hands them to FillDataForTree on a
        /// BackgroundWorker. On success the method returns with the spinner running and
        /// AddFolderFlag still 1; the worker later stops the spinner and clears the footer. Errors
        /// and an empty selection reset the flag and show an alert, and Cancel only resets it.
        /// </summary>
        public void AddFolder(NSObject sender)
        {
            try
            {
                AddFolderFlag = 1;
                NSOpenPanel dlg = NSOpenPanel.OpenPanel;
                int result = 0;
                try
                {
                    dlg.CanChooseFiles = false;
                    dlg.AllowsMultipleSelection = true;
                    dlg.CanChooseDirectories = true;
                    result = (int)dlg.RunModal();
                }
                catch (Exception e)
                {
                    string log = $"{e} exception caught";
                    Log.WriteErrorLog(" " + log + " in VC.AFOL01");
                    var alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        InformativeText = "Error in adding folder(s). Please try again.",
                        MessageText = "Error",
                    };

                    alert.RunModal();
                    AddFolderFlag = 0;
                    return;
                }

                if (result == (int)NSModalResponse.OK)
                {
                    ShowProgressBar();
                    FooterLabelText.StringValue = "Loading...";
                    // folderUrls is the only channel to the worker, so it must be set before
                    // RunWorkerAsync starts it.
                    folderUrls = dlg.Urls;
                    if (folderUrls.Length == 0)
                    {
                        Log.WriteErrorLog("dlg.Urls size is 0 in VC.AFOL02");
                        var alert1 = new NSAlert()
                        {
                            AlertStyle = NSAlertStyle.Warning,
                            Icon = NSImage.ImageNamed(NSImageName.Caution),
                            InformativeText = "Error in adding folder(s). Please try again.",
                            MessageText = "Error",
                        };
                        alert1.RunModal();
                        AddFolderFlag = 0;
                        HideProgressBar();
                        FooterLabelText.StringValue = " ";
                        return;
                    }
                    // The scan runs off the main thread, so that a large directory tree does not
                    // freeze the UI.
                    var thread = new BackgroundWorker();
                    thread.DoWork += new DoWorkEventHandler(FillDataForTree);
                    thread.RunWorkerAsync();
                    return;
                }
                else if (result != (int)NSModalResponse.Cancel)
                {
                    Log.WriteErrorLog("result = 0 in VC.AFOL04");
                    var alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        InformativeText = "Error in adding file(s). Please try again.",
                        MessageText = "Error",
                    };
                    alert.RunModal();
                    AddFolderFlag = 0;
                    return;
                }
                AddFolderFlag = 0;
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.AFOL05");
                AddFolderFlag = 0;
            }
        }

        /// <summary>
        /// Shows the "Already Exists" warning for folders. It only shows the alert and changes no
        /// state.
        /// </summary>
        public void AddFolderAlert()
        {
            try
            {
                var alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    InformativeText = "Selected folder(s) already exists. Please select some other folder(s).",
                    MessageText = "Already Exists",
                };
                alert.RunModal();
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.AFOLA01");
            }
        }

        /// <summary>
        /// Depth-first search through leaf for a node whose Name equals folder. On a match it sets
        /// found to 1 and returns that node. The caller must start with found at 0, because a
        /// non-zero value makes the loop return after the first child. Returns null when nothing
        /// matches or node is null.
        /// </summary>
        public Node searchFolder(Node node, string folder, ref int found)
        {
            try
            {
                if (node == null)
                {
                    return node;
                }
                if (node.Name == folder)
                {
                    found = 1;
                    return node;
                }
                if (node.HasChildren)
                {
                    foreach (Node obj in node.leaf)
                    {
                        Node tmpNode = searchFolder(obj, folder, ref found);
                        if (found == 1)
                        {
                            return tmpNode;
                        }
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.searchFolder func");
                return null;
            }
        }
        /// <summary>
        /// Walks down from node through leaf, matching each directory component of folder relative
        /// to root, and stops at the first missing one. Returns 1 and leaves node on the deepest
        /// match, with foundLevel as the number of levels matched. Returns 0 when not even the
        /// first component exists, and in that case node is left null.
        /// </summary>
        public int FindNode(ref Node node, string root, string folder, ref int foundLevel)
        {
            try
            {
                /* remove() is removes number of characters from a given starting position and returns a String */
                string subdir = folder.Remove(0, root.Length + 1);
                string[] subdirComponents = subdir.Split('/');     /* Array comprising of all subdir components; for e.g. if Parent/sdrive/MBOX, Array size is 3 */
                int szSubdirComponents = subdirComponents.Length;  /* it would be 3 if Parent/sdrive/MBOX */
                int i = 0;
                foundLevel = 0;
                Node prevNode = null;
                // The last component is the file name, so only the directory components are
                // matched. With "Work/2020/in.mbox", at most "Work" and "2020" are compared.
                for (i = 0; i < (szSubdirComponents - 1); i++)
                {
                    node = node.leaf.FirstOrDefault(n => n.Name == subdirComponents[i]);
                    if (node == null)
                    {
                        break;
                    }
                    else
                    {
                        prevNode = node;
                    }
                    foundLevel++;
                }
                // Example: if "Work" exists but "2020" does not, foundLevel is 1 and node becomes
                // the "Work" node.
                if (foundLevel > 0)
                {
                    node = prevNode;  /* restore the node */
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.FindNode func");
                return 0;
            }
        }
        /// <summary>
        /// Returns the path components of file below root, with the file name last, by dropping
        /// root plus its separator and splitting on '/'. Returns null if file is not longer than
        /// root, and callers skip null.
        /// </summary>
        public string[] getSubDirInfo(string root, string file)
        {
            try
            {
                int rootStrLen = root.Length;
                string subdir = file.Remove(0, rootStrLen + 1); /* remove() is removes number of characters from a given starting position and returns a String */
                return subdir.Split('/');     /* Array comprising of all subdir components; for e.g. if Parent/sdrive/MBOX, Array size is 3 */

            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.getSubDirInfo func");
                return null;
            }
        }

        /// <summary>
        /// Runs on the BackgroundWorker that AddFolder starts. For each chosen folder it adds a
        /// FOLDER node under the root, then scans every file below that folder. Each non-empty file
        /// whose name ends in "mbox" is placed under the chain of folder nodes that matches its
        /// relative directory, and missing levels are created. Tree refreshes and the final spinner
        /// and footer reset are posted to the main thread.
        /// </summary>
        public void FillDataForTree(object sender, DoWorkEventArgs e)
        {
            try
            {
                foreach (NSUrl url in folderUrls)
                {
                    string path = url.Path;
                    // The whole directory tree is enumerated in one pass, and the name filter is
                    // applied per file inside the loop.
                    IEnumerable<string> mbox_files = Directory.EnumerateFiles(path, "*.*", SearchOption.AllDirectories);
                    // The top node for each chosen folder uses the full path as both name and full
                    // name; the nodes beneath it use single path components.
                    Node firstNode = new Node(path, path, "", (int)NodeType.FOLDER, (int)Node.CheckState.CHECKED);
                    if (firstNode == null)
                    {
                        var alert = new NSAlert()
                        {
                            AlertStyle = NSAlertStyle.Critical,
                            Icon = NSImage.ImageNamed(NSImageName.Caution),
                            MessageText = "Memory allocation error during dir1 Tree creation.",
                        };
                        alert.RunModal();
                        Log.WriteErrorLog("FileInfo: " + path + " Memory allocation error in VC.FDFT01");
                        AddFolderFlag = 0;
                        BeginInvokeOnMainThread(() => { HideProgressBar(); });
                        BeginInvokeOnMainThread(() => { ClearFooterStatusText(); });
                        return;
                    }
                    else
                    {
                        firstNode.Parent = nodeTree;
                        firstNode.State = (int)Node.CheckState.CHECKED;
                        nodeTree.NodeList.Add(firstNode);
                    }
                    // node1 keeps the folder's top node for the whole file loop, while firstNode
                    // is moved down as levels are created for each file.
                    Node node1 = firstNode;
                    foreach (string file in mbox_files)
                    {
                        try
                        {
                            // Case-insensitive suffix test, so "a.MBOX" and "Inbox.mbox" pass.
                            // Zero-length files are skipped on the next step.
                            if (!file.EndsWith("mbox", StringComparison.CurrentCultureIgnoreCase))
                                continue;
                            FileInfo finfo = new FileInfo(file);
                            if (finfo.Length <= 0)
                                continue;
                            Node foundNode = node1;
                            int foundLevel = 0;
                            // FindNode is given a copy of node1 by ref, so node1 itself stays the
                            // folder's top node.
                            int found = FindNode(ref foundNode, path, file, ref foundLevel);
                            Node node2 = firstNode;
                            string[] subdirInfo = getSubDirInfo(path, file);
                            if (subdirInfo == null)
                                continue;
                            int i = 0;
                            int szSubdirComponents = subdirInfo.Length;
                            // Part of the path already exists: new FOLDER nodes are created only
                            // from foundLevel onwards, each under the previous one, and firstNode
                            // ends on the deepest of them.
                            if (found == 1)
                            {
                                firstNode = foundNode;
                                node2 = firstNode;
                                for (i = foundLevel; i < (szSubdirComponents - 1); i++)
                                {
                                    node2 = new Node(subdirInfo[i], subdirInfo[i], "", (int)NodeType.FOLDER, (int)Node.CheckState.CHECKED);
                                    if (node2 == null)
                                    {
                                        var alert = new NSAlert()
                                        {
                                            AlertStyle = NSAlertStyle.Critical,
                                            Icon = NSImage.ImageNamed(NSImageName.Caution),
                                            MessageText = "Memory allocation error during dir2 Tree creation.",
                                        };
                                        alert.RunModal();
                                        Log.WriteErrorLog("FileInfo1: " + path + "FileInfo2: " + file + " Memory allocation error in VC.FDFT02");
                                        AddFolderFlag = 0;
                                        BeginInvokeOnMainThread(() => { HideProgressBar(); });
                                        BeginInvokeOnMainThread(() => { ClearFooterStatusText(); });
                                        return;
                                    }
                                    else
                                    {
                                        node2.State = (int)Node.CheckState.CHECKED;
                                        node2.Parent = firstNode;
                                        firstNode.NodeList.Add(node2);
                                    }
                                    firstNode = node2;
                                }
                            }
                            else
                            {
                                // No part of the path exists: every directory component is created
                                // under the folder's top node. The loop stops at the file name.
                                // For a file directly in the chosen folder, for example "in.mbox",
                                // no node is created, and node2 stays the top node.
                                firstNode = node1;
                                node2 = firstNode;
                                foreach (string subdirElement in subdirInfo)
                                {
                                    if (subdirElement == finfo.Name)
                                        break;
                                    node2 = new Node(subdirElement, subdirElement, " ", (int)NodeType.FOLDER, (int)Node.CheckState.CHECKED);
                                    if (node2 == null)
                                    {
                                        var alert = new NSAlert()
                                        {
                                            AlertStyle = NSAlertStyle.Critical,
                                            Icon = NSImage.ImageNamed(NSImageName.Caution),
                                            MessageText = "Memory allocation error during dir3 Tree creation.",
                                        };
                                        alert.RunModal();
                                        Log.WriteErrorLog("FileInfo1: " + path + "FileInfo2: " + file + " Memory allocation error in VC.FDFT03");
                                        AddFolderFlag = 0;
                                        BeginInvokeOnMainThread(() => { HideProgressBar(); });
                                        BeginInvokeOnMainThread(() => { ClearFooterStatusText(); });
                                        return;
                                    }
                                    else
                                    {
                                        node2.State = (int)Node.CheckState.CHECKED;
                                        node2.Parent = firstNode;
                                        firstNode.NodeList.Add(node2);
                                    }
                                    firstNode = node2;
                                }
                            }
                            // The file node is labelled with the bare file name, while its full
                            // name keeps the whole path, which TreeOutlineViewClick later passes
                            // to the message reader.
                            Node node3 = new Node(new FileInfo(file).Name, file, "", (int)NodeType.FILE);
                            if (node3 == null)
                            {
                                var alert = new NSAlert()
                                {
                                    AlertStyle = NSAlertStyle.Critical,
                                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                                    MessageText = "Memory allocation error during dir4 Tree creation.",
                                };
                                alert.RunModal();
                                Log.WriteErrorLog(" Memory allocation error in VC.FDFT04");
                                AddFolderFlag = 0;
                                BeginInvokeOnMainThread(() => { HideProgressBar(); });
                                BeginInvokeOnMainThread(() => { ClearFooterStatusText(); });
                                return;
                            }
                            else
                            {
                                node3.State = (int)Node.CheckState.CHECKED;
                                node3.Parent = node2;
                                node2.NodeList.Add(node3);
                                // Tree changes must be shown on the main thread, so the refresh is
                                // posted instead of being called from the worker.
                                BeginInvokeOnMainThread(() => { RefreshTree(); });
                            }
                        }
                        catch (Exception a)
                        {
                            string log = $"{a} exception caught";
                            Log.WriteErrorLog(" " + log + " in VC.FDFT08");
                        }
                    }
                }
                // Reached after all folders are scanned. Failures inside one file are caught per
                // file above, so one bad file does not end the scan.
                BeginInvokeOnMainThread(() => { HideProgressBar(); });
                BeginInvokeOnMainThread(() => { ClearFooterStatusText(); });
            }
            catch (Exception a)
            {
                string log = $"{a} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.FDFT09");
                AddFolderFlag = 0;
                BeginInvokeOnMainThread(() => { HideProgressBar(); });
                BeginInvokeOnMainThread(() => { ClearFooterStatusText(); });
            }
        }

        public void ClearFooterStatusText()
        {
            FooterLabelText.StringValue = " ";
        }

        /// <summary>
        /// Recursively adds a FOLDER child to nn for each subdirectory of dir. For each "*.mbox"
        /// file found directly in dir, it opens the file with PersonalStorage and builds that
        /// store's folder tree with FillTreeFromOSTFile. A file that cannot be opened as a store is
        /// logged and skipped. Each child is attached to nn only after its own subtree has been
        /// built.
        /// </summary>
        public void AddSubDir(string dir, Node nn)
        {
            try
            {
                string[] arySubFolders = Directory.GetDirectories(dir, "*.*", SearchOption.TopDirectoryOnly); //Get all sub-folders from selected folder        
                if (arySubFolders.Length == 0)
                {
                    return;
                }

                foreach (var item in arySubFolders) //Read each Sub-Folders
                {
                    Node childNode = new Node(new DirectoryInfo(item).Name, item, "", (int)NodeType.FOLDER, (int)Node.CheckState.CHECKED);
                    if (childNode == null)
                    {
                        Log.WriteErrorLog(" Memory allocation error in VC.ASD01 for " + item);
                        return;
                    }
                    else
                    {
                        childNode.State = (int)Node.CheckState.CHECKED;
                        childNode.Parent = nn;
                    }


                    foreach (var file in Directory.EnumerateFiles(dir, "*.mbox"))
                    {
                        Node obj = new Node(file, file, "", (int)NodeType.FILE, (int)Node.CheckState.CHECKED);
                        if (obj == null)
                        {
                            Log.WriteErrorLog("obj is Null in VC.AF03");
                        }
                        else
                        {
                            obj.State = (int)Node.CheckState.CHECKED;
                            obj.Parent = childNode;
                            PersonalStorage pst = null;
                            FolderInfo folderInfo = null;
                            string nameRoot = "";
                            Node dataNode = null;
                            try
                            {
                                pst = PersonalStorage.FromFile(file, false);
                                folderInfo = pst.RootFolder;
                                nameRoot = folderInfo.DisplayName;
                                // An empty root display name is replaced by "Root" for the path
                                // prefix, while the node label still uses the raw display name and
                                // the item count.
                                if (nameRoot.Length <= 0)
                                {
                                    nameRoot = "Root";
                                }
                                Int32 cnt = folderInfo.ContentCount;
                                dataNode = new Node(folderInfo.DisplayName + " (" + cnt.ToString() + ")", nameRoot, "", (int)NodeType.FILE);
                                if (dataNode == null)
                                {
                                    var alert = new NSAlert()
                                    {
                                        AlertStyle = NSAlertStyle.Critical,
                                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                                        MessageText = "Memory allocation error during files Tree creation.",
                                    };
                                    alert.RunModal();
                                    Log.WriteErrorLog(" Memory allocation error in VC.FillDataForTab2-51 func");
                                    continue;
                                }
                                else
                                {
                                    dataNode.State = (int)Node.CheckState.CHECKED;
                                    dataNode.Parent = childNode;
                                    childNode.leaf.Add(dataNode);
                                }
                            }
                            catch (Exception e)
                            {
                                string log = $"{e} exception caught";
                                Log.WriteErrorLog(" " + log + " in VC.FillDataforTab2-9 func");
                                continue;
                            }
                            //Fill sub folder/file in TreeView

                            try
                            {
                                FillTreeFromOSTFile(file, folderInfo, pst, dataNode, nameRoot, 2);
                            }
                            catch (Exception e)
                            {
                                string log = $"{e} exception caught";
                                Log.WriteErrorLog(" " + log + " in VC.FillDataforTab2-10 func");
                                continue;
                            }

                            // The file node is added to the root's list only after its store tree
                            // was built; an open or fill failure skips it through the continue
                            // statements above.
                            nodeTree.NodeList.Add(obj);
                            RefreshTree();
                        }
                    }
                    //Search recursively sub folders
                    AddSubDir(item, childNode);
                    nn.leaf.Add(childNode);
                }
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.ASD02");
            }
        }

        /// <summary>
        /// Blanks every detail field and the body text view. It is used before a new file is loaded
        /// or when the shown file is removed, so no details from the earlier message stay visible.
        /// </summary>
        public void ResetMailDetails()
        {
            try
            {
                Tab1From.StringValue = " ";
                Tab1From.ToolTip = " ";
                Tab1To.StringValue = " ";
                Tab1To.ToolTip = " ";
                Tab1Sub.StringValue = " ";
                Tab1Sub.ToolTip = " ";
                Tab1Date.StringValue = " ";
                Tab1Date.ToolTip = " ";
                Tab1Cc.StringValue = " ";
                Tab1Bcc.StringValue = " ";
                Tab1Att.StringValue = " ";
                MailBodyTextView.TextStorage.MutableString.SetString((NSString)" ");
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.RMD01");
            }
        }

        /// <summary>
        /// Shows progress during loading, for example "Loading ( 37 / 120)". The total reads 0
        /// until GetTotalMailsCount has stored it.
        /// </summary>
        public void UpdateLodingCountFooterLabel()
        {
            FooterLabelText.StringValue = "Loading ( " + curMsgCount.ToString() + " / " + mboxTotCount.ToString() + ")";
        }

        /// <summary>
        /// Shows the final count after loading, for example "Items: 120 / 120". A stopped load
        /// shows fewer loaded items than the total.
        /// </summary>
        public void UpdateTotCountFooterLabel()
        {
            try
            {
                FooterLabelText.StringValue = "Items: " + curMsgCount.ToString() + " / " + mboxTotCount.ToString();
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.SFS01");
            }
        }

        public void UpdateZeroCountFooterLabel()
        {
            try
            {
                FooterLabelText.StringValue = "Items: 0";
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.SFS01");
            }
        }

        public void EnableStopButton()
        {
            StopButton.Enabled = true;
        }

        public void DisableStopButton()
        {
            StopButton.Enabled = false;
        }

        /// <summary>
        /// Runs on a BackgroundWorker with the file path as its argument. It opens the file as
        /// mbox, starts a separate thread to count all of its messages, and reads the messages one
        /// at a time until there are none left or stopFlag is 1. Each message becomes a table row
        /// that is posted to the main thread. When the loop ends, it clears the loading and stop
        /// flags and restores the footer and buttons. The reader is disposed in every case.
        /// </summary>
        public void DisplayMsgInTable(object sender, DoWorkEventArgs arg)
        {
            MboxrdStorageReader MboxIn = null;
            try
            {
                string FileName = (string)arg.Argument;
                try
                {
                    BeginInvokeOnMainThread(() => { EnableStopButton();});
                    BeginInvokeOnMainThread(() => { ShowProgressBar(); });
                }
                catch (Exception e)
                {
                    string log = $"{e} exception caught";
                    Log.WriteErrorLog(" " + log + " in VC.DMIT01");
                }
                curMsgCount = 0;               
                mboxTotCount = 0;
                // The list is captured once here. TreeOutlineViewClick puts a fresh list in place
                // before starting this worker, and rows are always added to this captured list,
                // even if TableList is replaced later.
                List<Table> tableList = Constants.tableDataSourceObj.TableList;
                MailMessage msg = null;
                try
                {
                    // If the path cannot be opened or holds no message, this block fails. The
                    // failure is logged, msg stays null, and the loop below is skipped; the
                    // counting thread is then not started.
                    MboxIn = new MboxrdStorageReader(new FileStream(FileName, FileMode.Open, FileAccess.Read), false);
                    msg = MboxIn.ReadNextMessage();
                    msg.BodyEncoding = Encoding.UTF8;
                    // The count runs on its own thread, so rows can appear before the total is
                    // known. It stores its result only if the same file is still selected.
                    new Thread(new ParameterizedThreadStart(GetTotalMailsCount)).Start(FileName);
                }
                catch (Exception e)
                {
                    var log = $"{e} exception caught";
                    Log.WriteErrorLog(" " + log + " in VC.Thread09");
                }
                while (msg != null)
                {
                    // Checked before each message, so a stop request takes effect after the
                    // current row at the latest.
                    if (stopFlag == 1)
                    {
                        break;
                    }
                    /* Covert to outlook format to efficiently read all necessary fields into display table */
                    MapiMessage outlookMessage = MapiMessage.FromMailMessage(msg, MapiConversionOptions.UnicodeFormat);
                    string hasAtt = "false";
                    // The attachment column holds the strings "true" or "false", not a bool.
                    if (outlookMessage.Attachments.Count > 0)
                        hasAtt = "true";
                    Table row = new Table(hasAtt, msg.From.ToString(), msg.To.ToString(), msg.Subject, msg.Date.ToString(), outlookMessage.DeliveryTime.ToString(), outlookMessage);
                    // Adding to the list, the footer update and the reload are all posted to the
                    // main thread, so the table's backing list is changed only there.
                    BeginInvokeOnMainThread(() => { tableList.Add(row); });
                    curMsgCount++;

                    BeginInvokeOnMainThread(() => { UpdateLodingCountFooterLabel(); });

                    BeginInvokeOnMainThread(() => { RefreshTable(); });
                    msg = MboxIn.ReadNextMessage();
                    if (msg != null)
                        msg.BodyEncoding = Encoding.UTF8;
                }
                // These flags are cleared on the worker thread, and TreeOutlineViewClick polls
                // iTableTreadFlag to find out when a cancelled load has finished.
                iTableTreadFlag = 0;
                stopFlag = 0;
                BeginInvokeOnMainThread(() => { UpdateTotCountFooterLabel(); });
                BeginInvokeOnMainThread(() => { HideProgressBar(); });
                BeginInvokeOnMainThread(() => { DisableStopButton(); });
            }
            catch (Exception e)
            {
                // On an unexpected failure, the loading flag is cleared so that the next tree
                // click does not ask about a load in progress; the stop flag is left as it is.
                iTableTreadFlag = 0;
                BeginInvokeOnMainThread(() => { HideProgressBar(); });
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.DMIT05");
                BeginInvokeOnMainThread(() => { DisableStopButton(); });
                BeginInvokeOnMainThread(() => { ResetFooterStatus(); });
            }
            finally
            {
                MboxIn?.Dispose();
            }
        }

        /// <summary>
        /// Counts all items in an mbox file through its own stream and reader, so it does not share
        /// position with the reader in DisplayMsgInTable. If opening fails, mboxTotCount is set to
        /// 0.
        /// </summary>
        public void GetTotalMailsCount(object param)
        {
            string fileName = (string)param;
            MboxrdStorageReader MboxIn = null;
            FileStream fp = null;
            try
            {
                fp = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                MboxIn = new MboxrdStorageReader(fp, false);
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.GTMC01");
                mboxTotCount = 0;
                return;
            }

            try
            {
                int cnt = MboxIn.GetTotalItemsCount();
                // The user may have clicked another file while counting, so the total is stored
                // only if that path is still the selected one.
                if (selectedTreeRowStr == fileName)
                    mboxTotCount = cnt;
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.GTMC02");
            }

           MboxIn.Dispose();
            fp.Close();
        }

        /// <summary>
        /// Reassigns the shared data source and a new TableDelegate before each reload, so the
        /// table picks up the list currently in Constants.tableDataSourceObj, even after
        /// TreeOutlineViewClick has replaced it.
        /// </summary>
        public void RefreshTable()
        {
            try
            {
                RPaneTable.DataSource = Constants.tableDataSourceObj;
                RPaneTable.Delegate = new TableDelegate(Constants.tableDataSourceObj);
                RPaneTable.ReloadData();
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.RT01");
            }
        }

        /// <summary>
        /// Scrolls to the last row and shows the plain row count in the footer. On an empty list
        /// the scroll index is -1.
        /// </summary>
        public void ShowLastLineInTable()
        {
            try
            {
                RPaneTable.ScrollRowToVisible(Constants.tableDataSourceObj.TableList.Count - 1);
                FooterLabelText.StringValue = "Items: " + Constants.tableDataSourceObj.TableList.Count.ToString();
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.SLLIT01");
            }
        }

        public void ShowExitDlg()
        {
            try
            {
                storyboard = NSStoryboard.MainStoryboard;
                controller = storyboard.InstantiateControllerWithIdentifier("ExitSBI") as ExitDlg;
                window = NSWindow.GetWindowWithContentViewController(controller);
                window.MakeKeyAndOrderFront(Self);
                var windowController = new NSWindowController(window);
                windowController.ShowWindow(this);
            }
			catch (Exception e)
			{
				string log = $"{e} exception caught";
				Log.WriteErrorLog(" " + log + " in VC.SED01");
			}
        }

        /// <summary>
        /// Removes every half-checked node. It calls DeleteNodes from the root repeatedly until a
        /// full pass removes nothing, then sets every remaining node back to checked and redraws
        /// the tree. If no node was half-checked, it only shows the "No Selection" alert.
        /// </summary>
        public void RemoveItem(NSObject sender) //Based on arraylist
        {
            try
            {
                removeFlag = 0;
                deleteFlag = 1;
                // A removal changes a child list while DeleteNodes and its callers are still going
                // through it, so after any removal the walk starts again from the root.
                while (deleteFlag == 1)
                {
                    deleteFlag = 0;
                    DeleteNodes(nodeTree);
                }
                if (removeFlag == 0)
                {
                    var alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        InformativeText = "Please select onr or more items to remove.",
                        MessageText = "No Selection",
                    };
                    alert.RunModal();
                }
                ResetNodes(nodeTree);
                RefreshTree();
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.TOVC01");
            }
        }

        public void ResetFooterStatus()
        {
            try
            {
                FooterLabelText.StringValue = " ";
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.RFS01");
            }
        }

        /// <summary>
        /// Depth-first walk that removes the half-checked node, if there is one, from its parent
        /// and sets deleteFlag. If the removed node's name matches the file whose messages are
        /// shown, the table, details and footer are cleared first. The root, recognised by its full
        /// name "DesktopRoot", is counted but never removed.
        /// </summary>
        public void DeleteNodes(Node node)
        {
            try
            {
                if (node.State == (int)Node.CheckState.HALFCHECKED)
                {
                    removeFlag++;
                    if (node.State == (int)Node.CheckState.HALFCHECKED && node.FullName != "DesktopRoot")
                    {
                        int i = 0;
                        if (removeList.Count > 0)
                        {
                            removeList.Clear();
                        }
                        // The position i is found by going through the parent's leaf for a
                        // half-checked sibling with the same name, and that index is then removed
                        // from the parent's NodeList.
                        foreach (Node n in node.Parent.leaf)
                        {
                            if (n.State == (int)Node.CheckState.HALFCHECKED)
                            {
                                removeFlag++;
                                if (n.State == (int)Node.CheckState.HALFCHECKED && node.Name == n.Name)
                                {
                                    if (node.Name == curSelectedRowName)
                                    {
                                        Constants.tableDataSourceObj.TableList.Clear();
                                        ResetMailDetails();
                                        RPaneTable.ReloadData();
                                        ResetFooterStatus();
                                    }
                                    // The path is dropped from inputList, so the same file can be
                                    // added again through AddFiles.
                                    RemoveItemFromInputList(node.FullName);
                                    node.Parent.NodeList.RemoveAt(i);
                                    deleteFlag = 1;
                                    RefreshTree();
                                    // The loop stops after one removal, because the parent's list
                                    // has changed; RemoveItem then starts a new pass.
                                    break;
                                }
                            }
                            i++;
                        }
                    }
                }
                if (node.HasChildren)
                {
                    foreach (Node n in node.leaf)
                    {
                        DeleteNodes(n);
                    }
                }
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.DN01");
            }
        }

        /// <summary>
        /// Sets this node and every descendant back to checked, which clears any half-checked marks
        /// left after a removal.
        /// </summary>
        public void ResetNodes(Node node)
        {
            try
            {
                node.State = (int)Node.CheckState.CHECKED;
                if (node.HasChildren)
                {
                    foreach (Node n in node.leaf)
                    {
                        ResetNodes(n);
                    }
                }
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.RN01");
            }
        }

        public void ShowStatus(string text)
        {
            StatusText.StringValue = text;
        }

        public void HideStatus(string text)
        {
            StatusText.StringValue = "";
        }

        /// <summary>
        /// Starts the progress indicator. It is called when a folder scan or a message load begins.
        /// </summary>
        public void ShowProgressBar()
        {
            try
            {
                WaitCursor.StartAnimation(this);
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.SPB01");
            }
        }

        public void HideProgressBar()
        {
            try
            {
                WaitCursor.StopAnimation(this);
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.HPB01");
            }
        }

        /// <summary>
        /// Asks for confirmation and, on the first button ("Yes", which RunModal returns as 1000),
        /// sets stopFlag. The load loop checks that flag before reading each message. This handler
        /// does not wait for the loop to stop.
        /// </summary>
        partial void StopButtonClick(NSObject sender)
        {
            try
            {
                var alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Informational,
                    InformativeText = "Are you sure, you want to stop the operation?",
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = "Stop",
                };
                alert.AddButton("Yes");
                alert.AddButton("No");
                nint retVal = alert.RunModal();
                if (retVal == 1000)
                {
                    stopFlag = 1;
                }
            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.SBC01");
            }
        }

        /// <summary>
        /// Fills the detail fields from the clicked table row and shows its body in the web view. A
        /// click outside the rows gives -1 and is ignored. CC, BCC and attachment names are read in
        /// their own try blocks, so a failure there still lets the rest of the message be shown.
        /// </summary>
        partial void TableViewClick(NSObject sender)
        {
            try
            {
                int row = (int)RPaneTable.ClickedRow;
                if (row < 0)
                {
                    return;
                }

                string fromTxt = Constants.tableDataSourceObj.TableList[row].SecondColumn; //From
                string toTxt = Constants.tableDataSourceObj.TableList[row].ThirdColumn;  //To
                string subjectTxt = Constants.tableDataSourceObj.TableList[row].ForthColumn;  //Subject
                string dateTxt = Constants.tableDataSourceObj.TableList[row].SixthColumn;  //Date
                Tab1From.StringValue = fromTxt;
                Tab1From.ToolTip = fromTxt;
                Tab1To.StringValue = toTxt;
                Tab1To.ToolTip = toTxt;
                Tab1Sub.StringValue = subjectTxt;
                Tab1Sub.ToolTip = subjectTxt;
                Tab1Date.StringValue = dateTxt;
                Tab1Date.ToolTip = dateTxt; 
                Tab1Cc.StringValue = " ";
                Tab1Bcc.StringValue = " ";

                try {
                    if (Constants.tableDataSourceObj.TableList[row].EightColumn.DisplayCc != null)
                    {
                        Tab1Cc.StringValue = Constants.tableDataSourceObj.TableList[row].EightColumn.DisplayCc; //CC
                        Tab1Cc.ToolTip = Constants.tableDataSourceObj.TableList[row].EightColumn.DisplayCc; //CC
                    }
                    if(Constants.tableDataSourceObj.TableList[row].EightColumn.DisplayBcc != null)
                    {
                        Tab1Bcc.StringValue = Constants.tableDataSourceObj.TableList[row].EightColumn.DisplayBcc;
                        Tab1Bcc.ToolTip = Constants.tableDataSourceObj.TableList[row].EightColumn.DisplayBcc;
                    }
                }
                catch (Exception e)
                {
                    string log = $"{e} exception caught";
                    Log.WriteErrorLog(" " + log + " in VC.TVC01");
                }
                Tab1Att.StringValue = " ";
                string attName = string.Empty;
                try
                {
                    // Each attachment name is taken from the long file name if set, else the
                    // display name, else the file name. Non-empty names are joined with "; ", so
                    // "a.pdf" and "b.png" give "a.pdf; b.png; ".
                    foreach (MapiAttachment att in Constants.tableDataSourceObj.TableList[row].EightColumn.Attachments)
                    {
                        String attName1 = string.Empty;
                        if (att.LongFileName != null)
                        {
                            attName1 = att.LongFileName;
                        }
                        else if (att.DisplayName != null)
                        {
                            attName1 = att.DisplayName;
                        }
                        else if (att.FileName != null)
                        {
                            attName1 = att.FileName;
                        }
                        if (attName1.Length > 0)
                        {
                            attName = attName + "" + attName1;
                            attName = attName + "; ";
                        }
                    }
                    Tab1Att.StringValue = attName;
                    Tab1Att.ToolTip = attName;
                }
                catch (Exception e)
                {
                    string log = $"{e} exception caught";
                    Log.WriteErrorLog(" " + log + " in VC.TVC02");
                }

                    // HTML bodies are loaded as they are. Plain text is HTML-encoded and wrapped
                    // in a pre element with pre-wrap, so that line breaks are kept and characters
                    // such as '<' show as text. Any other body type passes the RTF body string to
                    // the web view as HTML.
                    if (Constants.tableDataSourceObj.TableList[row].EightColumn.BodyType == BodyContentType.Html)
                    {
                        var bodyHtmlStr = new NSString(Constants.tableDataSourceObj.TableList[row].EightColumn.BodyHtml, NSStringEncoding.UTF8);
                        var baseURL = new NSUrl("");
                        wkweb.LoadHtmlString(bodyHtmlStr, baseURL);
                    }
                    else if (Constants.tableDataSourceObj.TableList[row].EightColumn.BodyType == BodyContentType.PlainText)
                    {
                        var bodyHtmlStr = new NSString("<pre style=\"white-space: pre-wrap\">" + System.Net.WebUtility.HtmlEncode(Constants.tableDataSourceObj.TableList[row].EightColumn.Body) + "</pre>", NSStringEncoding.UTF8);
                        var baseURL = new NSUrl("");
                        wkweb.LoadHtmlString(bodyHtmlStr, baseURL);

                    }
                    else
                    {
                        var bodyHtmlStr = new NSString(Constants.tableDataSourceObj.TableList[row].EightColumn.BodyRtf, NSStringEncoding.UTF8);
                        var baseURL = new NSUrl("");
                        wkweb.LoadHtmlString(bodyHtmlStr, baseURL);
                    }

            }
            catch (Exception e)
            {
                string log = $"{e} exception caught";
                Log.WriteErrorLog(" " + log + " in VC.TVC03");
            }
        }

        /// <summary>
        /// Handles a click in the tree and starts loading the clicked node's messages. If a load is
        /// still running, it asks whether to cancel; on "Yes" it sets stopFlag and waits for the
        /// worker for at most nine 50 ms sleeps (about 450 ms), then continues either way. On "No"
        /// it returns and changes nothing.
        /// </summary>
        partial void TreeOutlineViewClick(NSObject sender)
        {
            try
            {
                nint rowIndex;
                if (iTableTreadFlag == 1)
                {
                    var alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "Messages are still being loaded for previously selected folder. Do you want to cancel it?",
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        MessageText = "In Progress",
                    };
                    alert.AddButton("Yes");
                    alert.AddButton("No");
                    nint retVal = alert.RunModal();
                    if (retVal == 1000)
                    {
                        stopFlag = 1;
                        int cnt = 0;
                        // The wait runs on the main thread, so work the worker has posted with
                        // BeginInvokeOnMainThread does not run until this loop ends.
                        while (iTableTreadFlag == 1)
                        {
                            cnt++;
                            Thread.Sleep(50);
                            if (cnt > 8)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                rowIndex = TreeOutlineView.ClickedRow;
                // A click at index 0 or on no row (-1) clears the table, the details and the
                // footer, and no load is started.
                if (rowIndex <= 0)
                {
                    FooterLabelText.StringValue = " ";
                    Constants.tableDataSourceObj.TableList = new List<Table>();
                    ResetMailDetails();
                    RPaneTable.ReloadData();
                    return;
                }
                Node item = (Node)TreeOutlineView.ItemAtRow(rowIndex);
                curSelectedRowName = item.Name;
                selectedTreeRowStr = item.FullName;
                // A fresh list is put in place before the worker starts, so the rows of the
                // previous file are not mixed into the new file's rows.
                Constants.tableDataSourceObj.TableList = new List<Table>();
                ResetMailDetails();
                RPaneTable.ReloadData();
                FooterLabelText.StringValue = "Loading...";
                // The flag is set before the worker starts, so a second click made right away
                // already sees a load in progress.
                iTableTreadFlag = 1;
                var thread = new BackgroundWorker();
                thread.DoWork += new DoWorkEventHandler(DisplayMsgInTable);
                // The node's full name is passed as the file path. For a folder node this path is
                // not an mbox file, so DisplayMsgInTable loads no rows and clears its flags.
                thread.RunWorkerAsync(item.FullName);
            }
			catch (Exception e)
			{
				string log = $"{e} exception caught";
				Log.WriteErrorLog(" " + log + " in VC.TOVC01");
			}
        }
    }
}
