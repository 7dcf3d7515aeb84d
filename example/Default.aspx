<%@ Page Language="C#" %>
<%@ Register TagPrefix="rdp" Namespace="Microsoft.RemoteDesktop" Assembly="RemoteDesktopWebPart" %>
<html>
<head><title>Remote Desktop</title></head>
<body>
<form runat="server">
<rdp:RemoteDesktopWebPart ID="RemoteDesktop" runat="server" ServerName="ts01" ScreenResolution="EightHundredBySixHundred" ActiveXPath="/tsweb" Domain="CORP" />
</form>
</body>
</html>
