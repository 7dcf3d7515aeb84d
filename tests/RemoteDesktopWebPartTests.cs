/*
 * Drives RemoteDesktopWebPart through a postback without a live request. Each test hosts the part
 * in a page, feeds posted values to its child controls, fires the Connect button, then renders the
 * part and inspects the markup. Before Connect, the part renders a form with a server box, a size
 * list, a logon checkbox and a script that copies the screen size into the desktop boxes. After
 * Connect, or on load when StartConnected is set and a server name is saved, it renders the
 * ActiveX object instead.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.RemoteDesktop;
using Xunit;

public class RemoteDesktopWebPartTests
{
    // The page that hosts the part; outside a live request there is no server form to render in.
    class HostPage : Page
    {
        public override void VerifyRenderingInServerForm(Control control) { }
    }

    static RemoteDesktopWebPart Host(RemoteDesktopWebPart part)
    {
        // The ID rdp prefixes the child client IDs, which gives names such as rdp_txtDesktopWidth
        // that the page script addresses.
        part.ID = "rdp";
        HostPage page = new HostPage();
        // Event validation is turned off so the simulated posts are not checked against values
        // registered during a render.
        page.EnableEventValidation = false;
        page.Controls.Add(part);
        return part;
    }

    static string Render(Control part)
    {
        StringWriter sw = new StringWriter();
        part.RenderControl(new HtmlTextWriter(sw));
        return sw.ToString();
    }

    // Hands a control its posted value as ASP.NET does, then raises its change event.
    static void Post(Control control, string value)
    {
        IPostBackDataHandler handler = (IPostBackDataHandler) control;
        NameValueCollection form = new NameValueCollection();
        // A null value leaves the key out of the form, as a browser does for an unticked checkbox,
        // so the control reads it as cleared.
        if (value != null) form.Add(control.UniqueID, value);
        // LoadPostData reports whether the value changed, and only then is the change event
        // raised.
        if (handler.LoadPostData(control.UniqueID, form)) handler.RaisePostDataChangedEvent();
    }

    static T First<T>(Control root) where T : Control
    {
        foreach (Control child in root.Controls)
        {
            // The search is depth-first and tests a child before its descendants, so it returns
            // the first match in document order, or null if there is none.
            T found = child as T ?? First<T>(child);
            if (found != null) return found;
        }
        return null;
    }

    static void Connect(RemoteDesktopWebPart part, string server, string size)
    {
        IPostBackEventHandler button = (IPostBackEventHandler) part.FindControl("btnRDPConnect");
        // This relies on the server box being the first TextBox and the size list the first
        // DropDownList in the part's tree. Both are posted before the click so the Connect handler
        // reads the new values.
        Post(First<TextBox>(part), server);
        Post(First<DropDownList>(part), size);
        button.RaisePostBackEvent(null);
    }

    [Fact]
    public void ConnectFormShowsSavedSettingsAndScript()
    {
        string html = Render(Host(new RemoteDesktopWebPart { ServerName = "ts01", ScreenResolution = RdpResolution.TenTwentyFourBySevenSixtyEight }));

        Assert.Contains("value=\"ts01\"", html);
        // The list's option values number the sizes: here 3 is 1024x768, and the other tests post
        // 2 for 800x600 and 0 for full screen.
        Assert.Contains("<option selected=\"selected\" value=\"3\">1024x768</option>", html);
        Assert.Contains("Send <u>l</u>ogon information", html);
        Assert.Contains("value=\"Connect\"", html);
        Assert.Contains("<style", html);
        Assert.Contains("document.all.rdp_txtDesktopWidth.value =  screen.width", html);
        Assert.Contains("id=\"rdp_txtDesktopWidth\"", html);
        Assert.DoesNotContain("<OBJECT", html);
    }

    [Fact]
    public void SendLogonShowsAndHidesUserNameAndDomain()
    {
        RemoteDesktopWebPart part = Host(new RemoteDesktopWebPart { Domain = "CORP" });
        Control check = part.FindControl("chkSendLogon");
        Assert.DoesNotContain("<u>U</u>ser Name", Render(part));

        // Posting on ticks the checkbox, which adds the user name and domain rows, with the domain
        // prefilled from the saved setting.
        Post(check, "on");
        string html = Render(part);
        Assert.Contains("<u>U</u>ser Name", html);
        Assert.Contains("value=\"CORP\"", html);

        Post(check, null);
        Assert.DoesNotContain("<u>U</u>ser Name", Render(part));
    }

    [Fact]
    public void ConnectReplacesFormWithObject()
    {
        RemoteDesktopWebPart part = Host(new RemoteDesktopWebPart { ActiveXPath = "/tsweb", UserName = "bob", Domain = "CORP" });
        Connect(part, "ts02", "2");
        string html = Render(part);

        Assert.Contains("codeBase='/tsweb\\msrdp.cab", html);
        // Size value 2 gives an 800x600 object, and the saved user name and domain pass straight
        // into their PARAMs.
        Assert.Contains("height='600' width='800'", html);
        Assert.Contains("<PARAM NAME='Server' VALUE='ts02'>", html);
        Assert.Contains("<PARAM NAME='UserName' VALUE='bob'>", html);
        Assert.Contains("<PARAM NAME='Domain' VALUE='CORP'>", html);
        Assert.Contains("Attempting connection to: </span><span id='serverName'>ts02</span>", html);
        Assert.DoesNotContain("value=\"Connect\"", html);
    }

    [Fact]
    public void FullScreenTakesSizeFromDesktopBoxes()
    {
        RemoteDesktopWebPart part = Host(new RemoteDesktopWebPart());
        Post(part.FindControl("txtDesktopWidth"), "1920");
        Post(part.FindControl("txtDesktopHeight"), "1080");
        // Size 0 means full screen, so the object takes its size from the posted desktop boxes and
        // sets FullScreen to 1.
        Connect(part, "ts03", "0");
        string html = Render(part);

        Assert.Contains("height='1080' width='1920'", html);
        Assert.Contains("<PARAM NAME='FullScreen' VALUE='1'>", html);
    }

    [Fact]
    public void StartConnectedOpensOnObjectOnlyWithServerName()
    {
        string html = Render(Host(new RemoteDesktopWebPart { StartConnected = true, ServerName = "ts04" }));
        Assert.Contains("<PARAM NAME='Server' VALUE='ts04'>", html);
        // With no saved resolution the object defaults to 640x480.
        Assert.Contains("height='480' width='640'", html);
        Assert.DoesNotContain("value=\"Connect\"", html);

        // StartConnected without a server name falls back to the connect form.
        html = Render(Host(new RemoteDesktopWebPart { StartConnected = true }));
        Assert.Contains("value=\"Connect\"", html);
        Assert.DoesNotContain("<OBJECT", html);

        // A setting equal to its declared default is not saved, so turning it on must differ from it.
        RemoteDesktopWebPart saved = new RemoteDesktopWebPart { StartConnected = true };
        Assert.True(TypeDescriptor.GetProperties(saved)["StartConnected"].ShouldSerializeValue(saved));
    }

    [Fact]
    public void ConnectRaisesSubmit()
    {
        RemoteDesktopWebPart part = Host(new RemoteDesktopWebPart());
        object sender = null;
        part.Submit += delegate(object s, EventArgs e) { sender = s; };
        // The Submit handler records its sender, which must be the part itself.
        Connect(part, "ts05", "1");
        Assert.Same(part, sender);
    }

    [Fact]
    public void SavedUserNameTicksLogonEvenWhenEmptyButNullDoesNot()
    {
        // An empty saved user name still ticks logon and shows the rows; only null leaves the box
        // unticked.
        RemoteDesktopWebPart part = Host(new RemoteDesktopWebPart { UserName = "" });
        Assert.Contains("<u>U</u>ser Name", Render(part));
        Assert.True(((CheckBox) part.FindControl("chkSendLogon")).Checked);

        part = Host(new RemoteDesktopWebPart { UserName = null });
        Assert.DoesNotContain("<u>U</u>ser Name", Render(part));
        Assert.False(((CheckBox) part.FindControl("chkSendLogon")).Checked);
    }

    [Fact]
    public void ShowFormattingOffDropsStyleBlock()
    {
        // Turning ShowFormatting off leaves out the style block but still renders the form.
        string html = Render(Host(new RemoteDesktopWebPart { ShowFormatting = false }));
        Assert.DoesNotContain("<style", html);
        Assert.Contains("value=\"Connect\"", html);
    }
}
