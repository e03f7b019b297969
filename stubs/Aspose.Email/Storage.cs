// Replacement for Aspose.Email's storages: the mbox reader hands on to MimeKit's parser; PST files,
// which no served package reads, are refused.
using System;
using System.IO;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
	public class MboxrdStorageReader : IDisposable
	{
		readonly Stream stream;
		readonly bool leaveOpen;
		readonly MimeParser parser;

		public MboxrdStorageReader (Stream stream, bool leaveOpen)
		{
			this.stream = stream;
			this.leaveOpen = leaveOpen;
			parser = new MimeParser (stream, MimeFormat.Mbox);
		}

		// The next message, or null at the end of the mailbox.
		public MailMessage ReadNextMessage () => parser.IsEndOfStream ? null : new MailMessage (parser.ParseMessage ());

		// Counts the messages from where the reader stands to the end.
		public int GetTotalItemsCount ()
		{
			var count = 0;
			for (; !parser.IsEndOfStream; count++)
				parser.ParseMessage ();
			return count;
		}

		public void Dispose ()
		{
			if (!leaveOpen)
				stream.Dispose ();
		}
	}
}

namespace Aspose.Email.Storage.Pst
{
	public class PersonalStorage
	{
		PersonalStorage ()
		{
		}

		public FolderInfo RootFolder { get; }

		public static PersonalStorage FromFile (string path, bool writable)
		{
			throw new NotSupportedException ("PST files cannot be read here: " + path);
		}
	}

	// No storage opens, so no folder is ever made.
	public class FolderInfo
	{
		FolderInfo ()
		{
		}

		public string DisplayName { get; }
		public int ContentCount { get; }
		public bool HasSubFolders { get; }

		public FolderInfo[] GetSubFolders () => throw new NotSupportedException ();

		public FolderInfo GetSubFolder (string name) => throw new NotSupportedException ();
	}
}
