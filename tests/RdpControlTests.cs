/*
 * Checks the HTML that RdpControl.ToHtml builds for the Remote Desktop ActiveX object. The output
 * is the OBJECT tag with its codebase and size, one PARAM per setting, and fallback text before
 * the closing tag. The second test checks that attribute values are HTML-encoded and that unset
 * fields still yield PARAMs with empty values.
 */
using Microsoft.RemoteDesktop;
using Xunit;

public class RdpControlTests
{
    [Fact]
    public void ToHtmlWritesObjectForSettings()
    {
        RdpControl rdp = new RdpControl("ts01", RdpResolution.TwelveEightyByTenTwentyFour);
        rdp.UserName = "bob";
        rdp.Domain = "CORP";
        rdp.ActiveXPath = "http://portal/tsweb";
        rdp.StartConnected = true;
        string html = rdp.ToHtml();

        Assert.StartsWith("<OBJECT language='vbscript' id='MsRdpClient' onreadystatechange='OnControlLoad' codeBase='http://portal/tsweb\\msrdp.cab#version=5,1,2600,1095' ", html);
        // The 1280x1024 resolution puts height 1024 and width 1280 on the tag, and a fixed size
        // like this gives FullScreen 0.
        Assert.Contains("height='1024' width='1280'", html);
        Assert.Contains("<PARAM NAME='Server' VALUE='ts01'>", html);
        Assert.Contains("<PARAM NAME='FullScreen' VALUE='0'>", html);
        Assert.Contains("<PARAM NAME='StartConnected' VALUE='1'>", html);
        Assert.Contains("<PARAM NAME='UserName' VALUE='bob'>", html);
        Assert.Contains("<PARAM NAME='Domain' VALUE='CORP'>", html);
        Assert.EndsWith("Unable to find Remote Desktop ActiveX Object</OBJECT>", html);
    }

    [Fact]
    public void AttributeValuesAreEncodedAndUnsetFieldsEmpty()
    {
        string html = new RdpControl("a'b\"c<d", RdpResolution.EightHundredBySixHundred).ToHtml();

        Assert.Contains("<PARAM NAME='Server' VALUE='a&#39;b&quot;c&lt;d'>", html);
        Assert.Contains("<PARAM NAME='ConnectingText' VALUE='Connecting to: a&#39;b&quot;c&lt;d'>", html);
        // With no ActiveXPath set, the codebase is the bare cab name.
        Assert.Contains("codeBase='msrdp.cab", html);
        Assert.Contains("<PARAM NAME='UserName' VALUE=''>", html);
        Assert.Contains("<PARAM NAME='Domain' VALUE=''>", html);
    }
}
