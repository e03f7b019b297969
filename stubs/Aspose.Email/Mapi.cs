// Replacement for Aspose.Email's Mapi namespace: a message converted to the fields the viewer shows, read with MimeKit.
using System;
using System.Collections.Generic;
using System.Linq;
using MimeKit;
using MimeKit.Utils;

namespace Aspose.Email.Mapi
{
	public enum BodyContentType { PlainText, Html, Rtf }

	public class MapiConversionOptions
	{
		public static MapiConversionOptions UnicodeFormat { get; } = new MapiConversionOptions ();
	}

	public class MapiAttachment
	{
		internal MapiAttachment (MimeEntity entity)
		{
			LongFileName = (entity as MimePart)?.FileName;
			DisplayName = entity.ContentType.Name;
			FileName = entity.ContentDisposition?.FileName;
		}

		public string LongFileName { get; }
		public string DisplayName { get; }
		public string FileName { get; }
	}

	public class MapiMessage
	{
		MapiMessage (MailMessage mail)
		{
			var message = mail.Message;
			Attachments = message.Attachments.Select (a => new MapiAttachment (a)).ToList ();
			var received = message.Headers.Where (h => h.Id == HeaderId.Received && h.Value.Contains (';'))
				.Select (h => DateUtils.TryParse (h.Value.Substring (h.Value.LastIndexOf (';') + 1), out var date) ? date : (DateTimeOffset?)null)
				.OfType<DateTimeOffset> ().ToList ();
			DeliveryTime = received.Count > 0 ? received.Max ().DateTime : mail.Date;
			DisplayCc = Display (message.Cc);
			DisplayBcc = Display (message.Bcc);
			string Text (string subtype)
			{
				var part = message.BodyParts.OfType<TextPart> ().FirstOrDefault (p => !p.IsAttachment && p.ContentType.IsMimeType ("text", subtype));
				return part == null ? null : part.ContentType.Charset == null && mail.BodyEncoding != null ? part.GetText (mail.BodyEncoding) : part.Text;
			}
			BodyHtml = Text ("html");
			BodyRtf = Text ("rtf");
			Body = Text ("plain") ?? "";
			BodyType = BodyHtml != null ? BodyContentType.Html : BodyRtf != null ? BodyContentType.Rtf : BodyContentType.PlainText;
		}

		public static MapiMessage FromMailMessage (MailMessage mail, MapiConversionOptions options) => new MapiMessage (mail);

		public List<MapiAttachment> Attachments { get; }
		public DateTime DeliveryTime { get; }
		public string DisplayCc { get; }
		public string DisplayBcc { get; }
		public BodyContentType BodyType { get; }
		public string BodyHtml { get; }
		public string Body { get; }
		public string BodyRtf { get; }

		// Names, else addresses, joined by "; "; null when there are none.
		static string Display (InternetAddressList list)
		{
			var names = list.Mailboxes.Select (m => string.IsNullOrEmpty (m.Name) ? m.Address : m.Name).ToList ();
			return names.Count > 0 ? string.Join ("; ", names) : null;
		}
	}
}
