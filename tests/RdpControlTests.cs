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
        Assert.Contains("height='1024' width='1280'", html);
        Assert.Contains("<PARAM NAME='Server' VALUE='ts01'>", html);
        Assert.Contains("<PARAM NAME='FullScreen' VALUE='0'>", html);
        Assert.Contains("<PARAM NAME='StartConnected' VALUE='1'>", html);
        Assert.Contains("<PARAM NAME='UserName' VALUE='bob'>", html);
        Assert.Contains("<PARAM NAME='Domain' VALUE='CORP'>", html);
        Assert.EndsWith("Unable to find Remote Desktop ActiveX Object</OBJECT>", html);
    }

    [Fact]
    public void FullScreenUsesDesktopSizeAndFixedSizeIgnoresIt()
    {
        RdpControl rdp = new RdpControl("ts01", RdpResolution.FullScreen);
        rdp.DesktopWidth = 1920;
        rdp.DesktopHeight = 1080;
        Assert.Contains("height='1080' width='1920'", rdp.ToHtml());
        Assert.Contains("<PARAM NAME='FullScreen' VALUE='1'>", rdp.ToHtml());

        rdp.ScreenResolution = RdpResolution.SixFortyByFourEighty;
        Assert.Contains("height='480' width='640'", rdp.ToHtml());
    }

    [Fact]
    public void AttributeValuesAreEncodedAndUnsetFieldsEmpty()
    {
        string html = new RdpControl("a'b\"c<d", RdpResolution.EightHundredBySixHundred).ToHtml();

        Assert.Contains("<PARAM NAME='Server' VALUE='a&#39;b&quot;c&lt;d'>", html);
        Assert.Contains("<PARAM NAME='ConnectingText' VALUE='Connecting to: a&#39;b&quot;c&lt;d'>", html);
        Assert.Contains("codeBase='msrdp.cab", html);
        Assert.Contains("<PARAM NAME='UserName' VALUE=''>", html);
        Assert.Contains("<PARAM NAME='Domain' VALUE=''>", html);
    }
}
