// Stand-in for Aspose.Email: MAPI property descriptors, values and tags.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Aspose.Email.Mapi
{
    /// <summary>
    /// This stub's enum has only five data types, while Aspose.Email's PropertyDataType has more,
    /// such as Integer16, Integer64 and Floating64.
    /// </summary>
    public enum PropertyDataType
    {
        Integer32,
        Boolean,
        Time,
        String,
        Binary
    }

    /// <summary>
    /// This stub defines only the PR_RECORD_KEY tag, while Aspose.Email's MapiPropertyTag holds
    /// constants for many MAPI property tags.
    /// </summary>
    public static class MapiPropertyTag
    {
        public const long PR_RECORD_KEY = 0x0FF90102;
    }

    /// <summary>
    /// Names a property: a tagged one by its PR_ name (CanonicalName empty), a named one by its
    /// name and canonical PidName. Header is the MIME header that holds the value in a message.
    /// </summary>
    public class PropertyDescriptor
    {
        internal PropertyDescriptor(string name, string canonicalName, long tag, PropertyDataType dataType, string header)
        {
            Name = name;
            CanonicalName = canonicalName;
            Tag = tag;
            DataType = dataType;
            Header = header;
        }

        public string Name { get; }
        public string CanonicalName { get; }
        public PropertyDataType DataType { get; }
        internal long Tag { get; }
        internal string Header { get; }
        internal bool IsNamed => CanonicalName.Length > 0;
    }

    public class PropertyDescriptorList
    {
        private readonly List<PropertyDescriptor> _descriptors;

        internal PropertyDescriptorList(params PropertyDescriptor[] descriptors)
            => _descriptors = new List<PropertyDescriptor>(descriptors);

        internal IEnumerable<PropertyDescriptor> All => _descriptors;

        /// <summary>By Name or CanonicalName, ignoring case; null when unknown.</summary>
        public PropertyDescriptor Find(string name)
            => _descriptors.Find(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)
                || (d.IsNamed && string.Equals(d.CanonicalName, name, StringComparison.OrdinalIgnoreCase)));
    }

    public static class KnownPropertyList
    {
        public static readonly PropertyDescriptor InternetMessageId = new("PR_INTERNET_MESSAGE_ID", "", 0x1035001F, PropertyDataType.String, "Message-ID");
        public static readonly PropertyDescriptor DisplayTo = new("PR_DISPLAY_TO", "", 0x0E04001F, PropertyDataType.String, "X-Mapi-Display-To");
        public static readonly PropertyDescriptor StoreEntryId = new("PR_STORE_ENTRYID", "", 0x0FFB0102, PropertyDataType.Binary, "X-Mapi-Store-Entry-Id");
        public static readonly PropertyDescriptor CreationTime = new("PR_CREATION_TIME", "", 0x30070040, PropertyDataType.Time, "X-Mapi-Creation-Time");
        public static readonly PropertyDescriptor ClientSubmitTime = new("PR_CLIENT_SUBMIT_TIME", "", 0x00390040, PropertyDataType.Time, "Date");
        public static readonly PropertyDescriptor LastModificationTime = new("PR_LAST_MODIFICATION_TIME", "", 0x30080040, PropertyDataType.Time, "X-Mapi-Last-Modification-Time");
        public static readonly PropertyDescriptor FlagStatus = new("PR_FLAG_STATUS", "", 0x10900003, PropertyDataType.Integer32, "X-Mapi-Flag-Status");
        public static readonly PropertyDescriptor InternetCodepage = new("PR_INTERNET_CPID", "", 0x3FDE0003, PropertyDataType.Integer32, "X-Mapi-Internet-Codepage");
        public static readonly PropertyDescriptor MessageClass = new("PR_MESSAGE_CLASS", "", 0x001A001F, PropertyDataType.String, "X-Mapi-Message-Class");
        public static readonly PropertyDescriptor MessageCodepage = new("PR_MESSAGE_CODEPAGE", "", 0x3FFD0003, PropertyDataType.Integer32, "X-Mapi-Message-Codepage");
        public static readonly PropertyDescriptor MessageFlags = new("PR_MESSAGE_FLAGS", "", 0x0E070003, PropertyDataType.Integer32, "X-Mapi-Message-Flags");
        public static readonly PropertyDescriptor MessageStatus = new("PR_MSG_STATUS", "", 0x0E170003, PropertyDataType.Integer32, "X-Mapi-Message-Status");
        public static readonly PropertyDescriptor ReadReceiptRequested = new("PR_READ_RECEIPT_REQUESTED", "", 0x0029000B, PropertyDataType.Boolean, "Disposition-Notification-To");
        public static readonly PropertyDescriptor IconIndex = new("PR_ICON_INDEX", "", 0x10800003, PropertyDataType.Integer32, "X-Mapi-Icon-Index");
        public static readonly PropertyDescriptor Keywords = new("Keywords", "PidNameKeywords", 0x8000001F, PropertyDataType.String, "Keywords");

        internal static readonly PropertyDescriptor RecordKey = new("PR_RECORD_KEY", "", MapiPropertyTag.PR_RECORD_KEY, PropertyDataType.Binary, null);

        public static PropertyDescriptorList Values { get; } = new(InternetMessageId, DisplayTo, StoreEntryId, CreationTime,
            ClientSubmitTime, LastModificationTime, FlagStatus, InternetCodepage, MessageClass, MessageCodepage, MessageFlags,
            MessageStatus, ReadReceiptRequested, IconIndex, Keywords);
    }

    /// <summary>
    /// A property value as MAPI holds it: Data is the raw value (Integer32 4 bytes, Boolean 2, Time a
    /// FILETIME, String UTF-16), read back through the typed getters.
    /// </summary>
    public class MapiProperty
    {
        internal MapiProperty(PropertyDescriptor descriptor, byte[] data)
        {
            Descriptor = descriptor;
            Data = data;
        }

        internal MapiProperty(PropertyDescriptor descriptor, object value) : this(descriptor, Encode(descriptor.DataType, value))
        {
        }

        public PropertyDescriptor Descriptor { get; }
        public byte[] Data { get; }
        public bool IsNamed => Descriptor.IsNamed;
        public string PropertyTagName => IsNamed ? null : Descriptor.Name;

        public int GetInt32() => BitConverter.ToInt32(Data, 0);
        public bool GetBoolean() => BitConverter.ToInt16(Data, 0) != 0;
        public DateTime GetDateTime() => DateTime.FromFileTimeUtc(BitConverter.ToInt64(Data, 0));

        public override string ToString() => Descriptor.DataType switch
        {
            PropertyDataType.Integer32 => GetInt32().ToString(CultureInfo.InvariantCulture),
            PropertyDataType.Boolean => GetBoolean().ToString(),
            PropertyDataType.Time => GetDateTime().ToString("u", CultureInfo.InvariantCulture),
            PropertyDataType.String => Encoding.Unicode.GetString(Data),
            _ => Convert.ToHexString(Data)
        };

        /// <summary>Converts a value given as its own type, as text, or as long for Integer32.</summary>
        internal static object Normalize(PropertyDataType type, object value) => type switch
        {
            PropertyDataType.Integer32 => Convert.ToInt32(value, CultureInfo.InvariantCulture),
            PropertyDataType.Boolean => Convert.ToBoolean(value, CultureInfo.InvariantCulture),
            PropertyDataType.Time => value switch
            {
                DateTimeOffset offset => offset.UtcDateTime,
                DateTime time => time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc),
                _ => Normalize(type, DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture))
            },
            PropertyDataType.String => value is IEnumerable<string> list && value is not string ? string.Join(", ", list) : Convert.ToString(value, CultureInfo.InvariantCulture),
            _ => value as byte[] ?? Convert.FromHexString(Convert.ToString(value, CultureInfo.InvariantCulture))
        };

        private static byte[] Encode(PropertyDataType type, object value) => Normalize(type, value) switch
        {
            int number => BitConverter.GetBytes(number),
            bool flag => BitConverter.GetBytes((short)(flag ? 1 : 0)),
            DateTime time => BitConverter.GetBytes(time.ToFileTimeUtc()),
            string text => Encoding.Unicode.GetBytes(text),
            var bytes => (byte[])bytes
        };
    }

    public class MapiPropertyCollection
    {
        private readonly Dictionary<long, MapiProperty> _properties = new();

        internal void Add(MapiProperty property) => _properties[property.Descriptor.Tag] = property;

        /// <summary>Null when the property is absent.</summary>
        public MapiProperty this[long tag] => _properties.GetValueOrDefault(tag);

        public MapiProperty this[PropertyDescriptor descriptor] => this[descriptor.Tag];
    }
}
