// Stand-in for the portal host's Web Part base classes (the page host that loads Web Parts is not
// available here). Only the members that src/ uses: the base class, which is a naming container
// and renders through RenderWebPart, and the two attributes and the enum on the saved settings.
namespace Microsoft.SharePoint.WebPartPages
{
    using System;
    using System.Web.UI;

    public abstract class WebPart : Control, INamingContainer
    {
        protected abstract void RenderWebPart(HtmlTextWriter output);

        protected override void Render(HtmlTextWriter writer)
        {
            RenderWebPart(writer);
        }
    }

    public enum Storage
    {
        Personal,
        Shared
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class WebPartStorageAttribute : Attribute
    {
        private Storage storage;

        public WebPartStorageAttribute(Storage storage)
        {
            this.storage = storage;
        }

        public Storage Storage
        {
            get{ return storage; }
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FriendlyNameAttribute : Attribute
    {
        private string friendlyName;

        public FriendlyNameAttribute(string friendlyName)
        {
            this.friendlyName = friendlyName;
        }

        public string FriendlyName
        {
            get{ return friendlyName; }
        }
    }
}
