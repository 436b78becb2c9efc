/*
 * Reads and writes MAPI properties of one Item's underlying Aspose message. Each getter looks up a
 * known descriptor and returns a (name, value) pair. GetPropertyName chooses the name, and a
 * missing property yields a null name plus a type-specific default. Writes take two routes. Text
 * in "name=value" form is split, resolved against KnownPropertyList and parsed to the descriptor's
 * data type, while typed setters pass their value straight on. Both routes end in the object
 * overload, which checks editability and nulls before writing.
 */
using System;
using System.Collections.Generic;
using Aspose.Email.Mapi;

namespace BelsaRel.Outlook
{
    public class MapiProperties
    {
        /// <summary>
        /// Goes through the Item setter, so constructing with a null item throws
        /// ArgumentNullException and every instance starts with a non-null Item.
        /// </summary>
        public MapiProperties(Item item)
            => Item = item;

        private Item _item;

        public Item Item
        {
            get
            {
                return _item;
            }

            private set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value), "Mapi properties must be associated with an item");
                }

                _item = value;
            }
        }

        public (string, string) GetInternetMessageId()
            => GetStringProperty(KnownPropertyList.InternetMessageId);

        public (string, string) GetDisplayTo()
            => GetStringProperty(KnownPropertyList.DisplayTo);

        /// <summary>
        /// Subject is read from the message object directly rather than through a descriptor, so
        /// the name is the fixed literal and the value is null only when the message is absent.
        /// </summary>
        public (string, string) GetSubject()
            => ("PR_SUBJECT", Item?.AsposeItem?.Subject);

        public (string, string) GetStoreEntryId()
            => GetStringProperty(KnownPropertyList.StoreEntryId);

        /// <summary>
        /// The entry ID comes from Item.ID, not from the property set, and is also paired with a
        /// fixed name.
        /// </summary>
        public (string, string) GetEntryId()
            => ("PR_ENTRYID", Item?.ID);

        public (string, DateTime) GetCreationTime()
            => GetDateTimeProperty(KnownPropertyList.CreationTime);

        public (string, DateTime) GetClientSubmitTime()
            => GetDateTimeProperty(KnownPropertyList.ClientSubmitTime);

        public (string, DateTime) GetLastModificationTime()
            => GetDateTimeProperty(KnownPropertyList.LastModificationTime);

        public (string, int) GetFlagStatus()
            => GetIntegerProperty(KnownPropertyList.FlagStatus);

        public (string, int) GetInternetCodepage()
            => GetIntegerProperty(KnownPropertyList.InternetCodepage);

        public (string, string) GetMessageClass()
            => GetStringProperty(KnownPropertyList.MessageClass);

        public (string, int) GetMessageCodepage()
            => GetIntegerProperty(KnownPropertyList.MessageCodepage);

        public (string, int) GetMessageFlags()
            => GetIntegerProperty(KnownPropertyList.MessageFlags);

        public (string, int) GetMessageStatus()
            => GetIntegerProperty(KnownPropertyList.MessageStatus);

        public (string, bool) GetReadReceiptRequested()
            => GetBooleanProperty(KnownPropertyList.ReadReceiptRequested);

        public (string, int) GetIconIndex()
            => GetIntegerProperty(KnownPropertyList.IconIndex);

        public (string, string) GetKeywords()
            => GetStringProperty(KnownPropertyList.Keywords);


        /// <summary>
        /// Uses the single-string SetProperty as the handler for each entry, so every entry must be
        /// in name=value form.
        /// </summary>
        public void SetProperties(List<string> properties)
            => Tools.String.ProcessMultiple(properties, SetProperty);

        public void SetProperty(string nameAndValue)
        {
            if (nameAndValue == null)
            {
                throw new ArgumentNullException(nameof(nameAndValue), "Property name and value are missing");
            }

            // Example: "Name = 2" splits into "Name " and " 2", which are trimmed to "Name" and
            // "2". "A=B=C" gives three parts and "A" gives one, and both throw below, so a value
            // cannot itself contain '='.
            var nameAndValueSplit = nameAndValue.Split('=');
            if (nameAndValueSplit.Length != 2)
            {
                throw new ArgumentException("Property name and value are not specified correctly");
            }

            var name  = nameAndValueSplit[0].Trim();
            var value = nameAndValueSplit[1].Trim();

            SetProperty(name, value);
        }

        /// <summary>
        /// Numeric and boolean setters bind to the object overload, so the value is passed boxed as
        /// given (a long here) with no parsing step.
        /// </summary>
        public void SetFlagStatus(long value)
            => SetProperty(KnownPropertyList.FlagStatus, value);

        public void SetIconIndex(long value)
            => SetProperty(KnownPropertyList.IconIndex, value);

        public void SetMessageFlags(long value)
            => SetProperty(KnownPropertyList.MessageFlags, value);

        public void SetMessageStatus(long value)
            => SetProperty(KnownPropertyList.MessageStatus, value);

        public void SetReadReceiptRequested(bool value)
            => SetProperty(KnownPropertyList.ReadReceiptRequested, value);

        /// <summary>
        /// A string argument binds to the parsing overload instead, so the text is converted when
        /// the descriptor's type is Integer32, Time or Boolean.
        /// </summary>
        public void SetMessageClass(string value)
            => SetProperty(KnownPropertyList.MessageClass, value);


        /// <summary>
        /// Every getter follows one pattern: look up the descriptor on the message, name it through
        /// GetPropertyName, then convert. A missing property or message gives a null name with -1
        /// here, false for booleans, DateTime.MinValue for times and null for strings. Any lookup
        /// or conversion failure is rewrapped with the descriptor name.
        /// </summary>
        private (string, int) GetIntegerProperty(PropertyDescriptor descriptor)
        {
            try
            {
                var property     = Item?.AsposeItem?.Properties[descriptor];
                var propertyName = GetPropertyName(property);
                var value        = property != null ? property.GetInt32() : -1;

                return (propertyName, value);
            }
            catch (Exception e)
            {
                throw new Exception($"Unable to get property: {descriptor.Name}", e);
            }
        }

        private (string, bool) GetBooleanProperty(PropertyDescriptor descriptor)
        {
            try
            {
                var property     = Item?.AsposeItem?.Properties[descriptor];
                var propertyName = GetPropertyName(property);
                var value        = property != null ? property.GetBoolean() : false;

                return (propertyName, value);
            }
            catch (Exception e)
            {
                throw new Exception($"Unable to get property: {descriptor.Name}", e);
            }
        }

        private (string, DateTime) GetDateTimeProperty(PropertyDescriptor descriptor)
        {
            try
            {
                var property     = Item?.AsposeItem?.Properties[descriptor];
                var propertyName = GetPropertyName(property);
                var value        = property != null ? property.GetDateTime() : DateTime.MinValue;

                return (propertyName, value);
            }
            catch (Exception e)
            {
                throw new Exception($"Unable to get property: {descriptor.Name}", e);
            }
        }

        private (string, string) GetStringProperty(PropertyDescriptor descriptor)
        {
            try
            {
                var property     = Item?.AsposeItem?.Properties[descriptor];
                var propertyName = GetPropertyName(property);
                // Strings use ToString rather than a typed accessor, so the value is whatever text
                // the property object produces.
                var value        = property?.ToString();

                return (propertyName, value);
            }
            catch (Exception e)
            {
                throw new Exception($"Unable to get property: {descriptor.Name}", e);
            }
        }

        /// <summary>
        /// Returns null only for a missing property; otherwise it tries the canonical name for
        /// named properties, then a non-empty tag name, then the descriptor name.
        /// </summary>
        private static string GetPropertyName(MapiProperty property)
        {
            if (property == null)
            {
                return null;
            }

            // Some properties may have Name or PropertyTagName set to null or empty or non-standard names, and a
            // standard descriptor name is therefore sometimes preferrable.
            // Named properties ignore the descriptor name and should use CanonicalName
            // It should also be noted that all other properties with standard names have the CanonicalName field set to
            // empty.  Use of CanonicalName is therefore specifically for named properties.

            if (property.IsNamed)
            {
                // Note that CanonicalName will generally be the GUID, and the Name the person-readable name
                return property.Descriptor.CanonicalName;
            }

            // There may be properties that don't have a descriptor or descriptor name, and Name may be empty. This
            // is really a fall-back safeguard for the possibility that trying CanonicalName fails (e.g. an unknown
            // property with DataType unknown numeric or any string/chat type), but Name fails (e.g. an unknown
            // property with any DataType, including unknown), and any name (if Tag is valid) is better than no name.

            if (!string.IsNullOrEmpty(property.PropertyTagName))
            {
                return property.PropertyTagName;
            }

            return property.Descriptor.Name;
        }

        private void SetProperty(string name, string value)
        {
            // Lookup uses the trimmed name from the text form; an unknown name throws
            // ArgumentException before any parsing or editability check.
            var propertyDescriptor = KnownPropertyList.Values.Find(name);
            if (propertyDescriptor == null)
            {
                throw new ArgumentException("MAPI property not recognized: " + name);
            }

            SetProperty(propertyDescriptor, value);
        }

        private void SetProperty(PropertyDescriptor propertyDescriptor, string value)
        {
            // Starts as the raw string, so descriptors of any other data type are written as
            // unchanged text.
            object propertyValue = value;

            try
            {
                if (propertyDescriptor != null && propertyDescriptor.DataType == PropertyDataType.Integer32)
                {
                    // Example: "2" becomes int 2, while "2.5" or "" throws and is rewrapped below
                    // as an ArgumentException naming the descriptor and the value.
                    propertyValue = int.Parse(value);
                }
                else if (propertyDescriptor != null && propertyDescriptor.DataType == PropertyDataType.Time)
                {
                    // DateTime.Parse reads the text using the current culture's date formats.
                    propertyValue = DateTime.Parse(value);
                }
                else if (propertyDescriptor != null && propertyDescriptor.DataType == PropertyDataType.Boolean)
                {
                    // bool.Parse accepts only "True" or "False", ignoring case and surrounding
                    // whitespace, so "1" or "yes" fails.
                    propertyValue = bool.Parse(value);
                }
            }
            catch (Exception exception)
            {
                throw new ArgumentException($"Value for {propertyDescriptor.Name} cannot be parsed: {value}", exception);
            }

            SetProperty(propertyDescriptor, propertyValue);
        }

        private void SetProperty(PropertyDescriptor propertyDescriptor, object value)
        {
            // Editability is checked first, so a file that is not editable rejects the call even
            // when the descriptor or value is also null.
            ThrowIfFileNotEditable();

            if (propertyDescriptor == null)
            {
                throw new ArgumentNullException(nameof(propertyDescriptor), "No property specified");
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value), "No property value specified");
            }

            try
            {
                // When the item has no underlying message, the null-conditional call skips the
                // write without any error.
                Item?.AsposeItem?.SetProperty(propertyDescriptor, value);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to set property: " + propertyDescriptor.Name, e);
            }
        }

        private void ThrowIfFileNotEditable()
        {
            // Items without a file pass this check; only an attached file reporting IsEditable
            // false blocks writes.
            if (Item.HasFile && !Item.File.IsEditable)
            {
                throw new InvalidOperationException("File is not editable");
            }
        }
    }
}
