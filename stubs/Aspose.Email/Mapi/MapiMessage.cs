// Stand-in for Aspose.Email: a mail message, held as MIME (MimeKit); .msg files are read with MsgReader and written with MsgKit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;
using MimeKit.Utils;
using MsgStorage = MsgReader.Outlook.Storage;

namespace Aspose.Email.Mapi
{
    /// <summary>
    /// Each known property lives in the MIME header its descriptor names (a standard header, or an
    /// X-Mapi-* header kept by the stand-in). Without that header some are derived from the content:
    /// display-to from To, creation and modification times from Date, the flags from attachments,
    /// the code pages from the body charset, and the message class from the content type.
    /// </summary>
    public class MapiMessage : IDisposable
    {
        private const string OwnHeaderPrefix = "X-Mapi-";
        private MimeMessage _mime;
        private MapiPropertyCollection _properties;
        private readonly bool _hasTransportHeaders;

        static MapiMessage() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        private MapiMessage(MimeMessage mime, bool hasTransportHeaders)
        {
            _mime = mime;
            _hasTransportHeaders = hasTransportHeaders;
        }

        public string Subject => _mime.Subject;
        public string MessageClass => Properties[KnownPropertyList.MessageClass]?.ToString();

        /// <summary>The message's header block (MimeKit keeps the Content-* headers on the body), less the stand-in's own X-Mapi-* headers; null if it has none.</summary>
        public string TransportMessageHeaders
        {
            get
            {
                if (!_hasTransportHeaders) return null;
                var block = new StringBuilder();
                foreach (var header in _mime.Headers.Concat(_mime.Body?.Headers ?? Enumerable.Empty<Header>()).Where(h => !h.Field.StartsWith(OwnHeaderPrefix, StringComparison.OrdinalIgnoreCase)))
                    block.Append(header.Field).Append(':').Append(Encoding.UTF8.GetString(header.RawValue));
                return block.Length == 0 ? null : block.ToString();
            }
        }

        /// <summary>Read from the headers once, and again after SetProperty.</summary>
        public MapiPropertyCollection Properties
        {
            get
            {
                if (_properties != null) return _properties;
                var properties = new MapiPropertyCollection();
                foreach (var descriptor in KnownPropertyList.Values.All)
                {
                    var value = ReadValue(descriptor);
                    if (value != null) properties.Add(new MapiProperty(descriptor, value));
                }
                return _properties = properties;
            }
        }

        /// <summary>
        /// This stub ignores the options, whereas Aspose.Email applies the EmlLoadOptions settings
        /// while it converts the EML.
        /// </summary>
        public static MapiMessage Load(Stream stream, EmlLoadOptions options)
            => new MapiMessage(MimeMessage.Load(stream), true);

        /// <summary>Reads a .msg file: its headers, recipients, bodies, attachments and known properties.</summary>
        public static MapiMessage Load(string path)
        {
            using var msg = new MsgStorage.Message(path, FileAccess.Read);
            bool hasHeaders = !string.IsNullOrWhiteSpace(msg.TransportMessageHeaders);
            var mime = hasHeaders
                ? MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(msg.TransportMessageHeaders.TrimEnd() + "\r\n\r\n")))
                : new MimeMessage();
            if (!hasHeaders)
            {
                // A new MimeMessage stamps its own date and id; the MSG's properties give those.
                mime.Headers.RemoveAll(HeaderId.Date);
                mime.Headers.RemoveAll(HeaderId.MessageId);
                if (msg.Sender?.Email != null) mime.From.Add(new MailboxAddress(msg.Sender.DisplayName, msg.Sender.Email));
                foreach (var recipient in msg.Recipients.Where(r => r.Email != null))
                {
                    var list = recipient.Type switch { MsgReader.Outlook.RecipientType.Cc => mime.Cc, MsgReader.Outlook.RecipientType.Bcc => mime.Bcc, _ => mime.To };
                    list.Add(new MailboxAddress(recipient.DisplayName, recipient.Email));
                }
            }
            if (string.IsNullOrEmpty(mime.Subject) && msg.Subject != null) mime.Subject = msg.Subject;

            var body = new BodyBuilder { TextBody = msg.BodyText, HtmlBody = msg.BodyHtml };
            foreach (var attachment in msg.Attachments)
            {
                if (attachment is MsgStorage.Attachment file && file.Data != null)
                    body.Attachments.Add(file.FileName ?? "attachment", file.Data);
                else if (attachment is MsgStorage.Message embedded)
                {
                    var data = new MemoryStream();
                    embedded.Save(data);
                    body.Attachments.Add((embedded.FileName ?? "message") + ".msg", data.ToArray(), new ContentType("application", "vnd.ms-outlook"));
                }
            }
            mime.Body = body.ToMessageBody();

            var message = new MapiMessage(mime, hasHeaders);
            foreach (var descriptor in KnownPropertyList.Values.All.Where(d => !mime.Headers.Contains(d.Header)))
            {
                object value = descriptor == KnownPropertyList.Keywords
                    ? (msg.Categories?.Count > 0 ? msg.Categories : null)
                    : msg.GetMapiProperty(((descriptor.Tag >> 16) & 0xFFFF).ToString("X4"));
                if (value != null && !(value is string text && text.Length == 0)) message.SetProperty(descriptor, value);
            }
            return message;
        }

        public void SetProperty(PropertyDescriptor descriptor, object value)
        {
            var normalized = MapiProperty.Normalize(descriptor.DataType, value);
            _properties = null;
            if (descriptor == KnownPropertyList.Keywords) _mime.Headers.RemoveAll(HeaderId.Keywords); // read back as all Keywords headers joined
            if (descriptor == KnownPropertyList.ReadReceiptRequested)
            {
                if ((bool)normalized) _mime.Headers[descriptor.Header] = _mime.From.Count > 0 ? _mime.From.ToString() : _mime.Sender?.ToString() ?? "";
                else _mime.Headers.RemoveAll(descriptor.Header);
            }
            else if (descriptor == KnownPropertyList.InternetMessageId)
            {
                string id = ((string)normalized).Trim();
                _mime.Headers[descriptor.Header] = id.StartsWith('<') ? id : "<" + id + ">";
            }
            else _mime.Headers[descriptor.Header] = ToHeaderText(normalized);
        }

        public void Save(Stream stream, SaveOptions options)
        {
            // Any option other than EML throws here. Aspose.Email's MapiMessage can also be saved
            // to a stream in MSG format.
            if (options != SaveOptions.DefaultEml) throw new ArgumentException("Only EML can be saved to a stream", nameof(options));
            _mime.WriteTo(stream);
        }

        /// <summary>
        /// Writes a .msg file through MsgKit. Every property value is first put into its header,
        /// so that the file reads back with the values it was written with.
        /// </summary>
        public void Save(string path)
        {
            var eml = new MemoryStream();
            _mime.WriteTo(eml);
            eml.Position = 0;
            using var copy = new MapiMessage(MimeMessage.Load(eml), true);
            foreach (var descriptor in KnownPropertyList.Values.All.Where(d => !copy._mime.Headers.Contains(d.Header)))
            {
                var value = ReadValue(descriptor);
                if (value != null) copy.SetProperty(descriptor, value);
            }
            eml.SetLength(0);
            copy._mime.WriteTo(eml);
            eml.Position = 0;
            using var msg = new FileStream(path, FileMode.Create, FileAccess.Write);
            MsgKit.Converter.ConvertEmlToMsg(eml, msg);
        }

        public void Dispose()
        {
            _mime?.Dispose();
            _mime = null;
            _properties = null;
        }

        private object ReadValue(PropertyDescriptor descriptor)
        {
            string text = _mime.Headers[descriptor.Header]?.Trim();
            if (descriptor == KnownPropertyList.ReadReceiptRequested) return text != null ? true : null;
            if (text != null)
            {
                return descriptor.DataType switch
                {
                    // A header value that does not parse leaves the property absent.
                    PropertyDataType.Integer32 => int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number) ? number : null,
                    PropertyDataType.Time => DateUtils.TryParse(text, out var time) ? time.UtcDateTime : null,
                    PropertyDataType.Binary => Convert.FromHexString(text),
                    _ => descriptor == KnownPropertyList.Keywords ? string.Join(", ", _mime.Headers.Where(h => h.Id == HeaderId.Keywords)
                        .SelectMany(h => h.Value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))) : text
                };
            }
            if (descriptor == KnownPropertyList.DisplayTo)
                return _mime.To.Mailboxes.Any() ? string.Join("; ", _mime.To.Mailboxes.Select(m => string.IsNullOrEmpty(m.Name) ? m.Address : m.Name)) : null;
            if (descriptor == KnownPropertyList.CreationTime || descriptor == KnownPropertyList.LastModificationTime)
                return ReadValue(KnownPropertyList.ClientSubmitTime);
            if (descriptor == KnownPropertyList.MessageFlags)
                return _mime.Attachments.Any() ? 0x10 : 0; // MSGFLAG_HASATTACH
            if (descriptor == KnownPropertyList.InternetCodepage)
                return BodyCodepage();
            if (descriptor == KnownPropertyList.MessageCodepage)
                return ReadValue(KnownPropertyList.InternetCodepage);
            if (descriptor == KnownPropertyList.MessageClass)
                return ClassOf(_mime.Body?.ContentType);
            return null;
        }

        private object BodyCodepage()
        {
            var text = _mime.BodyParts.OfType<TextPart>().FirstOrDefault(p => !p.IsAttachment);
            if (text == null) return null;
            try { return Encoding.GetEncoding(text.ContentType.Charset ?? "us-ascii").CodePage; }
            catch (ArgumentException) { return null; }
        }

        private static string ClassOf(ContentType type)
        {
            if (type == null) return "IPM.Note";
            if (type.IsMimeType("multipart", "signed")) return "IPM.Note.SMIME.MultipartSigned";
            if (type.IsMimeType("application", "pkcs7-mime") || type.IsMimeType("application", "x-pkcs7-mime")) return "IPM.Note.SMIME";
            if (type.IsMimeType("multipart", "report"))
            {
                type.Parameters.TryGetValue("report-type", out string report);
                if (string.Equals(report, "delivery-status", StringComparison.OrdinalIgnoreCase)) return "REPORT.IPM.Note.NDR";
                if (string.Equals(report, "disposition-notification", StringComparison.OrdinalIgnoreCase)) return "REPORT.IPM.Note.IPNRN";
            }
            return "IPM.Note";
        }

        private static string ToHeaderText(object value) => value switch
        {
            int number => number.ToString(CultureInfo.InvariantCulture),
            DateTime time => DateUtils.FormatDate(new DateTimeOffset(time)),
            byte[] bytes => Convert.ToHexString(bytes),
            _ => (string)value
        };
    }
}
