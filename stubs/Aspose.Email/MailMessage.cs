// Replacement for Aspose.Email's MailMessage and License, handing on to MimeKit.
using System;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;

namespace Aspose.Email
{
	public class MailMessage
	{
		internal readonly MimeMessage Message;

		internal MailMessage (MimeMessage message)
		{
			Message = message;
		}

		public MailAddressCollection From => new MailAddressCollection (Message.From);
		public MailAddressCollection To => new MailAddressCollection (Message.To);
		public string Subject => Message.Subject ?? "";
		public DateTime Date => Message.Date.DateTime;

		// Used for the text parts that name no charset.
		public Encoding BodyEncoding { get; set; }
	}

	public class MailAddressCollection
	{
		readonly InternetAddressList list;

		internal MailAddressCollection (InternetAddressList list)
		{
			this.list = list;
		}

		// "Name <address>" (the address alone when there is no name), joined by ", ".
		public override string ToString ()
		{
			return string.Join (", ", list.Mailboxes.Select (m => string.IsNullOrEmpty (m.Name) ? m.Address : m.Name + " <" + m.Address + ">"));
		}
	}

	// There is no licence to be had here: every licence is refused.
	public class License
	{
		public void SetLicense (Stream stream)
		{
			throw new InvalidOperationException ("The Aspose.Email replacement takes no licence.");
		}
	}
}
