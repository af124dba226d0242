/*
 * Attributes that attach a relative URL path to an API type. The base class prefixes "/ajax", so
 * "/user" becomes the path "/ajax/user" and the key "ajax/user"; the debug variant uses the path
 * as given. Description and defaultRegion stay null unless a longer constructor sets them.
 */
using System;

namespace Drarivan.Networking
{
    public class DebugEntryPointAttribute : EntryPointAttribute
    {
        public DebugEntryPointAttribute(string partialUrl) : base(partialUrl) { }

        public override string prefixedPartialUrl { get { return partialUrl; } }
    }

    public class EntryPointAttribute : Attribute, IHasDescriptionAttribute
    {
        public EntryPointAttribute(string partialUrl)
        {
            this.partialUrl = partialUrl;
        }

        public EntryPointAttribute(string partialUrl, string description) : this(partialUrl)
        {
            this.description = description;
        }

        public EntryPointAttribute(string partialUrl, string description, string defaultRegion) : this(partialUrl, description)
        {
            this.defaultRegion = defaultRegion;
        }

        protected string partialUrl { get; private set; }
        public virtual string prefixedPartialUrl { get { return "/ajax" + partialUrl; } }
        public virtual string regeionApiKey { get { return "ajax" + partialUrl; } }
        public string description { get; private set; }
        public string defaultRegion { get; private set; }
    }
}
