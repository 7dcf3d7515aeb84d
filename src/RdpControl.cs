/*
 * Builds an HTML OBJECT tag that embeds the Remote Desktop ActiveX client, using settings the
 * caller sets through the properties or constructors. ToHtml reads that state only when it is
 * called, so property changes made before the call are reflected in the markup. The resolution
 * sets both the tag's size and its FullScreen parameter. Every text value is HTML-encoded, and
 * single quotes are escaped as well, because each attribute is wrapped in single quotes.
 */
using System;
using System.Text;
using System.Web;

namespace Microsoft.RemoteDesktop
{
	public class RdpControl
	{
    private RdpResolution _resolution;
    private bool _bStartConnected = false;
    private int _iDesktopHeight;
    private int _iDesktopWidth;
		/// <summary>
		/// Starts as "localhost", but the two-argument constructor overwrites it, even with null,
		/// which then renders as an empty value.
		/// </summary>
		private string _sServerName = "localhost";
    private string _sUserName;
    private string _sPassword;
    private string _sDomain;
		private string _sActiveXPath;

		public string ServerName{get{return _sServerName; } set{_sServerName = value;}}
    public string UserName{get{return _sUserName; } set{_sUserName = value;}}
    public string Domain{get{return _sDomain; } set{_sDomain = value;}}
    /// <summary>
    /// Forces a trailing backslash so ToHtml can append the cab file name directly; null leaves
    /// the previous path in place.
    /// </summary>
    public string ActiveXPath{get{return _sActiveXPath; } set{ if (value != null) { if (!value.EndsWith("\\")) _sActiveXPath = value + @"\"; else _sActiveXPath = value; }}}
    public bool StartConnected{get{return _bStartConnected; } set{_bStartConnected = value;}}

    public RdpResolution ScreenResolution
    {
      get { return _resolution; }
      set { _resolution = value; }
    }

    /// <summary>
    /// Read by ToHtml only when the resolution is FullScreen; otherwise the fixed ControlWidth is
    /// used.
    /// </summary>
    public int DesktopWidth
    {
      get { return _iDesktopWidth; }
      set { _iDesktopWidth = value;}
    }

    public int DesktopHeight
    {
      get { return _iDesktopHeight; }
      set { _iDesktopHeight = value; }
    }

    /// <summary>
    /// Maps the resolution to a pixel width, such as TwelveEightyByTenTwentyFour giving 1280.
    /// FullScreen gives 1 and any unlisted value gives 0.
    /// </summary>
    public int ControlWidth
    {
      get 
      {
        switch (_resolution)
        {
          case RdpResolution.EightHundredBySixHundred:
            return 800;
          case RdpResolution.SixFortyByFourEighty:
            return 640;
          case RdpResolution.SixteenHunderedByTwelveHundred:
            return 1600;
          case RdpResolution.TenTwentyFourBySevenSixtyEight:
            return 1024;
          case RdpResolution.TwelveEightyByTenTwentyFour:
            return 1280;
          case RdpResolution.FullScreen:
            return 1;
          default:
            return 0;
        }
      }
    }

    /// <summary>
    /// Mirrors ControlWidth, so TwelveEightyByTenTwentyFour gives 1024 here.
    /// </summary>
    public int ControlHeight
    {
      get
      {
        switch (_resolution)
        {
          case RdpResolution.EightHundredBySixHundred:
            return 600;
          case RdpResolution.SixFortyByFourEighty:
            return 480;
          case RdpResolution.SixteenHunderedByTwelveHundred:
            return 1200;
          case RdpResolution.TenTwentyFourBySevenSixtyEight:
            return 768;
          case RdpResolution.TwelveEightyByTenTwentyFour:
            return 1024;
          case RdpResolution.FullScreen:
            return 1;
          default:
            return 0;
        }
      }
    }

		public RdpControl()
		{
			this._resolution = RdpResolution.EightHundredBySixHundred;
		}

		public RdpControl(string sServerName, RdpResolution resolution)
		{
			this._resolution = resolution;
			this._sServerName = sServerName;
		}

		public string ToHtml() {
			StringBuilder sb = new StringBuilder();

			sb.Append("<OBJECT language='vbscript' id='MsRdpClient' onreadystatechange='OnControlLoad' ");
			// If ActiveXPath was never set, the encoded prefix is empty and codeBase becomes just
			// the cab name.
			sb.AppendFormat("codeBase='{0}msrdp.cab#version=5,1,2600,1095' ", AttributeEncode(_sActiveXPath));
			sb.Append("classid='CLSID:9059f30f-4eb1-4bd2-9fdc-36f43a218f4a' ");
			// With FullScreen and a desktop of 1440x900, this writes height='900' width='1440'.
			// With TenTwentyFourBySevenSixtyEight it writes height='768' width='1024'.
			sb.AppendFormat("height='{0}' width='{1}' ", (_resolution == RdpResolution.FullScreen) ? DesktopHeight : ControlHeight, (_resolution == RdpResolution.FullScreen) ? DesktopWidth : ControlWidth);
			sb.Append(" VIEWASTEXT>");
			sb.AppendFormat("<PARAM NAME='Server' VALUE='{0}'>", AttributeEncode(_sServerName));
			sb.AppendFormat("<PARAM NAME='FullScreen' VALUE='{0}'>", (_resolution == RdpResolution.FullScreen) ? 1 : 0);
			// Convert.ToInt32 turns true into 1 and false into 0.
			sb.AppendFormat("<PARAM NAME='StartConnected' VALUE='{0}'>", Convert.ToInt32(_bStartConnected));
			// The prefix is joined before encoding, so a null server name still yields "Connecting
			// to: ".
			sb.AppendFormat("<PARAM NAME='ConnectingText' VALUE='{0}'>", AttributeEncode("Connecting to: " + _sServerName));
			sb.AppendFormat("<PARAM NAME='DisconnectingText' VALUE='{0}'>", AttributeEncode("Disconnecting from: " + _sServerName));
			sb.AppendFormat("<PARAM NAME='FullScreenTitle' VALUE='{0}'>", AttributeEncode(_sServerName));
			sb.AppendFormat("<PARAM NAME='UserName' VALUE='{0}'>", AttributeEncode(_sUserName));
			sb.AppendFormat("<PARAM NAME='Domain' VALUE='{0}'>", AttributeEncode(_sDomain));
			// Browsers show this text when they cannot create the object.
			sb.Append("Unable to find Remote Desktop ActiveX Object</OBJECT>");

			return sb.ToString();
		}

		/// <summary>
		/// Turns null into an empty string. After HTML-encoding, any remaining apostrophe is
		/// replaced so a value like "it's" cannot close the single-quoted attribute early.
		/// </summary>
		private static string AttributeEncode(string value)
		{
			if (value == null) return string.Empty;
			return HttpUtility.HtmlEncode(value).Replace("'", "&#39;");
		}

	}
}
