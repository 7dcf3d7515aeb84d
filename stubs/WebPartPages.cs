// Stand-in for the portal host's Web Part base classes (the page host that loads Web Parts is not
// available here). Only the members that src/ uses: the base class, which is a naming container
// and renders through RenderWebPart, and the two attributes and the enum on the saved settings;
// only the host reads the attributes, so they keep no value.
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

    public sealed class WebPartStorageAttribute : Attribute
    {
        public WebPartStorageAttribute(Storage storage) { }
    }

    public sealed class FriendlyNameAttribute : Attribute
    {
        public FriendlyNameAttribute(string friendlyName) { }
    }
}
