/*
 * Renders a SharePoint Web Part that opens a Remote Desktop session in the browser, either through
 * a small connection form or at once when the saved settings ask for it. CreateChildControls
 * builds the form table, a hidden Literal for the ActiveX markup and two desktop size text boxes,
 * and InitializeTableForm seeds the form from the stored personal and shared properties. When the
 * Connect button posts back, or when StartConnected is set with a server name, CreateRdpObject
 * reads the form controls into an RdpControl, writes its HTML into the Literal and hides the form.
 * RenderWebPart writes the style block and a VBScript block built once by CreateClientSideScript.
 * It then writes either the form or the connection markup, and last the size boxes inside a hidden
 * div. The client script fills those boxes from the screen size before submit and reacts to
 * connect and disconnect events from the control.
 */
namespace Microsoft.RemoteDesktop
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml.Serialization;
    using System.Security.Permissions;
    using Microsoft.SharePoint.WebPartPages;

    /// <summary>
    /// This sample Web Part generates ActiveX components
    /// enabling Remote Desktop Conenctivity.
    /// </summary>
    [DefaultProperty("ServerName"),
    ToolboxData("<{0}:RemoteDesktopWebPart runat=server></{0}:RemoteDesktopWebPart>"),
    XmlRoot(Namespace="Microsoft.RemoteDesktop")]
    public class RemoteDesktopWebPart : Microsoft.SharePoint.WebPartPages.WebPart
    {
        private const string FONTNAME = "Tahoma";
        private const int FONTPOINTSIZE = 8;
        /// <summary>
        /// Backing fields for the web part properties below; InitializeTableForm copies serverName,
        /// userName, domain and screenResolution into the form controls, and only activeXPath and
        /// startConnected are read directly at connect or render time.
        /// </summary>
        private string serverName = null;
        /// <summary>
        /// When false, InitializeTableForm empties styleSection, so RenderWebPart writes no style
        /// block and the button's .button class matches no rule.
        /// </summary>
        private bool showFormatting = true;
        private RdpResolution screenResolution = RdpResolution.SixFortyByFourEighty;
        private string userName = null;
        private string domain = null;
        /// <summary>
        /// Shared across all users through Storage.Shared on ActiveXPath, and handed unchanged to
        /// each RdpControl that CreateRdpObject builds.
        /// </summary>
        private string activeXPath = null;
        /// <summary>
        /// Read in RenderWebPart together with serverName to decide whether to skip the form and
        /// build the connection markup during render.
        /// </summary>
        private bool startConnected = false;

        /// <summary>
        /// Rebuilt on every CreateRdpObject call; only the HTML it produces is kept, in
        /// rdpObject.Text.
        /// </summary>
        private RdpControl rdpControl;
        /// <summary>
        /// CSS written at the top of RenderWebPart; assigned in InitializeTableForm, so it stays
        /// null until child controls exist, which RenderWebPart ensures before writing it.
        /// </summary>
        private string styleSection;
        /// <summary>
        /// Cache for the generated client script; null until scriptSection is first read, after
        /// which the same text is reused for the life of this instance.
        /// </summary>
        private StringBuilder sb;


        /// <summary>
        /// Form controls created in InitializeTableForm; CreateRdpObject and the event handlers
        /// read txtServerName, ddlSize, txtUserName, txtDomain and chkSendLogon, so
        /// CreateChildControls must have run before any of them is called.
        /// </summary>
        protected Label lblServer;
        protected TextBox txtServerName;
        protected Label lblSize;
        protected DropDownList ddlSize;
        protected Table tblConnectionInfo;
        protected Label lblUserName;
        protected TextBox txtUserName;
        protected Label lblDomain;
        protected TextBox txtDomain;
        protected System.Web.UI.WebControls.Image imgHorizontal;
        protected System.Web.UI.WebControls.Image imgVertical;
        protected CheckBox chkSendLogon;
        protected TableRow tblRowUser;
        protected Button btnRDPConnect;
        /// <summary>
        /// Holds the connection markup; CreateChildControls adds it hidden and CreateRdpObject
        /// fills its text and makes it visible.
        /// </summary>
        protected Literal rdpObject;
        /// <summary>
        /// Carry the client screen size back to the server: PopulateDesktopValues writes
        /// screen.height and screen.width into them when Connect is clicked, and CreateRdpObject
        /// reads them for the full screen size.
        /// </summary>
        protected TextBox txtDesktopHeight;
        protected TextBox txtDesktopWidth;
        /// <summary>
        /// Kept as fields so UserNameDomainVisible can show or hide both logon rows after the table
        /// has been built.
        /// </summary>
        protected System.Web.UI.WebControls.TableRow tblRowUserName;
        protected System.Web.UI.WebControls.TableRow tblRowDomain;

        protected System.Web.UI.WebControls.Label lblStatus;

        /// <summary>
        /// Custom properties
        /// </summary>
        #region Custom properties

        /// <summary>
        /// Sets the path to the virtual directory containing the ActiveX Cab.
        /// </summary>
        [WebPartStorage(Storage.Shared),
        Category("RDP Configuration"),
        FriendlyName("URL to ActiveX CAB"),
        Description("URL to virtual directory of ActiveX Cab."),
        DefaultValue(""),
        Browsable(true)]
        public string ActiveXPath
        {
            get{ return activeXPath; }
            set{ activeXPath = value; }
        }

        /// <summary>
        /// Personal storage, so each user keeps a separate server name; it seeds txtServerName and,
        /// with StartConnected, makes RenderWebPart connect without showing the form.
        /// </summary>
        [WebPartStorage(Storage.Personal),
        Category("RDP Configuration"),
        FriendlyName("Remote Server Name"),
        Description("Name of server to connect."),
        DefaultValue(""),
        Browsable(true)]
        public string ServerName
        {
            get{ return serverName; }
            set{ serverName = value; }
        }

        /// <summary>
        /// Its numeric value doubles as the dropdown index in InitializeTableForm, so value N
        /// selects the N-th resolution item added there.
        /// </summary>
        [WebPartStorage(Storage.Personal),
        Category("RDP Configuration"),
        FriendlyName("Screen Resolution"),
        Description("Resolution of remote desktop window in browser."),
        DefaultValue(RdpResolution.SixFortyByFourEighty),
        Browsable(true)]
        public RdpResolution ScreenResolution
        {
            get{ return screenResolution; }
            set{ screenResolution = value; }
        }

        [WebPartStorage(Storage.Personal),
        Category("RDP Configuration"),
        FriendlyName("Show Formatting?"),
        Description("Display form with style applied."),
        DefaultValue(true),
        Browsable(true)]
        public bool ShowFormatting
        {
            get{ return showFormatting; }
            set{ showFormatting = value; }
        }

        /// <summary>
        /// RenderWebPart tests only that ServerName is not null, so an empty string still takes the
        /// connection path.
        /// </summary>
        [WebPartStorage(Storage.Personal),
        Category("RDP Configuration"),
        FriendlyName("Start Connected?"),
        Description("Bypass form and attempt connection when page loads.  Requires that the server name is entered."),
        DefaultValue(false),
        Browsable(true)]
        public bool StartConnected
        {
            get{ return startConnected; }
            set{ startConnected = value; }
        }

        /// <summary>
        /// Any non-null value, including an empty string, makes InitializeTableForm tick the logon
        /// checkbox and show the user name and domain rows.
        /// </summary>
        [WebPartStorage(Storage.Personal),
        Category("RDP Configuration"),
        FriendlyName("User Name"),
        Description("User name to be used in logon dialog box on remote machine."),
        DefaultValue(""),
        Browsable(true)]
        public string UserName
        {
            get{ return userName; }
            set{ userName = value; }
        }

        /// <summary>
        /// Only copied into txtDomain; unlike UserName it has no effect on whether the logon rows
        /// are shown.
        /// </summary>
        [WebPartStorage(Storage.Personal),
        Category("RDP Configuration"),
        FriendlyName("Domain Name"),
        Description("Domain name to be used in logon dialog box on remote machine."),
        DefaultValue("false"),
        Browsable(true)]
        public string Domain
        {
            get{ return domain; }
            set{ domain = value; }
        }

        #endregion

        /// <summary>
        /// Client side script, built on first use.
        /// </summary>
        private string scriptSection
        {
            get
            {
                // Builds the script on the first read only; CreateClientSideScript embeds the
                // ClientIDs of the desktop size boxes, so that first read has to come after
                // CreateChildControls, which RenderWebPart secures with EnsureChildControls.
                if (sb == null)
                {
                    CreateClientSideScript();
                }
                return sb.ToString();
            }
        }

        #region EventHandlers

        /// <summary>
        /// Raised by btnRDPConnect_Click after the connection markup has been built, so subscribers
        /// find rdpObject already filled and the form hidden.
        /// </summary>
        public event EventHandler Submit;
        protected void OnSubmit(EventArgs e)
        {
            // The null test skips the call when nobody has subscribed, since invoking a null
            // delegate throws NullReferenceException.
            if (Submit != null)
            {
                Submit(this, e);
            }
        }
        #endregion

        #region WebPart methods
        /// <summary>
        /// Add the HTML text boxes and buttons.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Child controls are added in the order below, but RenderWebPart renders each one
            // explicitly, so their order in Controls does not set the page layout.
            base.CreateChildControls();

            // Create the form; it is only rendered when we don't go straight to the connection
            InitializeTableForm();
            // The table joins the control tree even when it will not be rendered, so its text
            // boxes, checkbox and button still load posted data and raise their events on
            // postback.
            this.Controls.Add(this.tblConnectionInfo);

            // Layer for our ActiveX components
            this.rdpObject = new Literal();
            // Hidden by default so nothing is written for it until CreateRdpObject supplies
            // markup.
            this.rdpObject.Visible = false;
            this.Controls.Add(this.rdpObject);

            // Different sized layer for our Hiddden form
            this.txtDesktopHeight = new TextBox();
            // Fixed IDs give stable ClientIDs, which CreateClientSideScript writes into
            // PopulateDesktopValues so the browser script can find these inputs.
            this.txtDesktopHeight.ID = "txtDesktopHeight";
            // 400 is only a starting value: a Connect click replaces it with the screen height
            // before submit, while the start-connected branch of RenderWebPart sees 400 on a first
            // load or whatever value was posted.
            this.txtDesktopHeight.Text = "400";
            this.Controls.Add(this.txtDesktopHeight);

            this.txtDesktopWidth = new TextBox();
            this.txtDesktopWidth.ID = "txtDesktopWidth";
            this.txtDesktopWidth.Text = "400";
            this.Controls.Add(this.txtDesktopWidth);

            this.lblStatus = new Label();
            this.lblStatus.ID = "lblStatus";
            this.Controls.Add(this.lblStatus);

        }

        /// <summary>
        /// Post back function to toggle visibility of
        /// username and doman fields.
        /// </summary>
        protected void chkSendLogon_CheckedChanged(
            object sender, 
            EventArgs e)
        {
            // AutoPostBack on the checkbox means this runs on the postback that follows each
            // toggle, before RenderWebPart, so the row visibility it sets is what gets rendered.
            if(chkSendLogon.Checked == true)
            {
                this.UserNameDomainVisible(true);
            }
            else
            {
                this.UserNameDomainVisible(false);
            }
        }

        /// <summary>
        /// Enable or disable Username and domain
        /// </summary>
        /// <param name="bVisible">bool indicating visibility</param>
        private void UserNameDomainVisible(bool bVisible)
        {
            // The user name and domain rows must be toggled together.
            tblRowUserName.Visible = bVisible;
            tblRowDomain.Visible = bVisible;        
        }

        /// <summary>
        /// Actions to take place when user clicks connect button.
        /// </summary>
        public void btnRDPConnect_Click(
            Object sender, 
            EventArgs e)
        {
            // Builds the markup from the posted form values before raising Submit, so a subscriber
            // runs after the form has been replaced by the connection view.
            this.CreateRdpObject();
            this.OnSubmit(e);
        }

        /// <summary>
        /// Server side processing to render the WebPart
        /// </summary>
        protected override void RenderWebPart(HtmlTextWriter writer)
        {
            // Makes sure the form controls and size boxes exist before scriptSection reads their
            // ClientIDs and before either branch below touches them.
            EnsureChildControls();
            
            // set the styles now
            writer.WriteLine(this.styleSection);

            // Write the script to the page
            writer.WriteLine(this.scriptSection);

            // if we're starting connected, there's no reason to load the form
            if(this.startConnected && this.serverName != null){
                // On this path the dropdown and text boxes still hold the saved property values
                // that InitializeTableForm put into them. So the saved settings are what gets
                // used.
                this.CreateRdpObject();
            // otherwise, show the form
            } else {
                // After a Connect postback CreateRdpObject has already set this table invisible,
                // so rendering it writes nothing and only the connection markup appears.
                this.tblConnectionInfo.RenderControl(writer);
            }
            // Rendered on both paths; it writes output only once CreateRdpObject has made it
            // visible, whether from the click handler or from the start-connected branch above.
            rdpObject.RenderControl(writer);

            // render the hidden fields at the end
            writer.WriteLine("<div id='hiddenBox' style='DISPLAY: none'>");
            // The boxes sit in a div styled display none, so they are posted with the form but
            // never seen by the user.
            txtDesktopHeight.RenderControl(writer);
            txtDesktopWidth.RenderControl(writer);
            writer.WriteLine("</div>");

        }

        /// <summary>
        /// Server side function to create the ActiveX object for RDP connection
        /// </summary>
        private void CreateRdpObject()
        {
            // initialize our RdpObject
            rdpControl = new RdpControl();
            // The selected item's value string is parsed and cast to RdpResolution, so the item
            // values must equal the enum's numeric values; picking 1024x768 yields
            // (RdpResolution)3.
            rdpControl.ScreenResolution = (RdpResolution) Convert.ToInt32(ddlSize.SelectedValue);
            // Reads the text boxes, not the stored properties, so on a postback the user's typed
            // values win; the logon boxes are read even when their rows are hidden.
            rdpControl.ServerName = txtServerName.Text;
            rdpControl.UserName = txtUserName.Text;
            rdpControl.Domain = txtDomain.Text;
            rdpControl.ActiveXPath = this.activeXPath;
            // Set to true on every call, as both callers build this markup to connect at once.
            rdpControl.StartConnected = true;
            // Only full screen takes the posted size; Convert.ToInt32 throws FormatException if a
            // size box holds an empty or non-numeric text.
            if( rdpControl.ScreenResolution == RdpResolution.FullScreen){
                // On a 1280x1024 screen a Connect click posts 1024 and 1280 in the height and
                // width boxes, which become DesktopHeight 1024 and DesktopWidth 1280 here.
                rdpControl.DesktopHeight = Convert.ToInt32(txtDesktopHeight.Text);
                rdpControl.DesktopWidth = Convert.ToInt32(txtDesktopWidth.Text);
            }

            // add the rdp and our status label
            rdpObject.Text = "<table style='font-family:tahoma'><tr><td>" + 
                rdpControl.ToHtml() + "</td></tr><tr><td align='center'><span " +
                "id='connectionStatus'>Attempting connection to: </span><span " +
                "id='serverName'>" + HttpUtility.HtmlEncode(rdpControl.ServerName) + "</span></td></tr></table>";

            // Once we have the RDP Object, pull off the server form and 
            // display only the active x
            tblConnectionInfo.Visible = false;
            // The connectionStatus span written above is the element whose text the client
            // script's connect, load and disconnect handlers replace, while the server name span
            // is HTML-encoded so typed text shows as plain text.
            rdpObject.Visible = true;
        }
        #endregion

        /// <summary>
        /// Initializes the HTML form where the user specifies
        /// the Server name they wish to connect to.
        /// </summary>
        private void InitializeTableForm()
        {

            // This sample WebPart builder should look as close to the
            // Terminal Services tab objects as possible.
            this.styleSection = "<style type='text/css' media='screen'>" +
                ".button { MARGIN-TOP: 6pt; FONT-WEIGHT: normal; FONT-SIZE: 8pt; " +
                "BORDER-LEFT-COLOR: #6699ff; BORDER-BOTTOM-COLOR: #6699ff; " +
                "MARGIN-LEFT: 0.5em; COLOR: #000000; BORDER-TOP-COLOR: #6699ff; " +
                "FONT-FAMILY: Verdana, Helvetica, Arial, San-Serif; " +
                "BACKGROUND-COLOR: #ffffff; BORDER-RIGHT-COLOR: #6699ff }</style>";

            #region create the HTML Table
            
            // We will hold the rows of this table in a table custom made for what we're accomplishing today
            tblConnectionInfo = new Table();
            // Zero padding and spacing keep the label and input columns flush with each other.
            tblConnectionInfo.CellPadding = 0;
            tblConnectionInfo.CellSpacing = 0;

            // first row is blank for top border
            TableRow tblRowCaption = new TableRow();
            TableCell tblCellCaption = new TableCell();
            // Spans all three columns: the empty leading column, the label column and the input
            // column.
            tblCellCaption.ColumnSpan = 3;
            tblRowCaption.Cells.Add(tblCellCaption);
            tblConnectionInfo.Rows.Add(tblRowCaption);

            // Image, Server Name
            TableRow tblServerRow = new TableRow();
            TableCell tblServerCell0 = new TableCell();            
            // Spans this row and the six rows added after it (size, logon checkbox, user name,
            // domain, button, spacer), keeping an empty column at the left of them.
            tblServerCell0.RowSpan = 7;
            tblServerRow.Cells.Add(tblServerCell0);
            TableCell tblServerCell1 = new TableCell();            
            tblServerCell1.HorizontalAlign = HorizontalAlign.Right;
            lblServer = new Label();
            // The underlined S matches txtServerName's AccessKey, as Z, L, U and D do for the
            // size, logon, user name and domain controls below.
            lblServer.Text = "<u>S</u>erver:&nbsp;&nbsp;";
            tblServerCell1.Controls.Add(lblServer);
            tblServerRow.Cells.Add(tblServerCell1);

            TableCell tblServerCell2 = new TableCell();            
            txtServerName = new TextBox();
            txtServerName.AccessKey = "S";
            // Seeded from the stored ServerName; on a postback the posted text replaces it before
            // CreateRdpObject reads it.
            txtServerName.Text = serverName;
            // Copies the table's font and color settings, which this method never sets itself, so
            // the inputs share whatever the table has.
            txtServerName.Font.Names = tblConnectionInfo.Font.Names;
            txtServerName.Font.Size = tblConnectionInfo.Font.Size;
            txtServerName.ForeColor = tblConnectionInfo.ForeColor;

            tblServerCell2.Controls.Add(txtServerName);
            tblServerRow.Cells.Add(tblServerCell2);
            tblConnectionInfo.Rows.Add(tblServerRow);

            // Resolution
            TableRow tblSizeRow = new TableRow();
            TableCell tblSizeCell1 = new TableCell();            
            tblSizeCell1.HorizontalAlign = HorizontalAlign.Right;
            lblSize = new Label();
            lblSize.Text = "Si<u>z</u>e:&nbsp;&nbsp;";            
            tblSizeCell1.Controls.Add(lblSize);
            tblSizeRow.Cells.Add(tblSizeCell1);

            TableCell tblSizeCell2 = new TableCell();            
            ddlSize = new DropDownList();
            ddlSize.Font.Names = tblConnectionInfo.Font.Names;
            ddlSize.Font.Size = tblConnectionInfo.Font.Size;
            ddlSize.ForeColor = tblConnectionInfo.ForeColor;
            ddlSize.AccessKey = "Z";

            // Add screen resolutions
            ddlSize.Items.Add(new ListItem("Full Screen", "0"));
            ddlSize.Items.Add(new ListItem("640x480", "1"));
            ddlSize.Items.Add(new ListItem("800x600", "2"));
            ddlSize.Items.Add(new ListItem("1024x768", "3"));
            ddlSize.Items.Add(new ListItem("1280x1024", "4"));
            ddlSize.Items.Add(new ListItem("1600x1200", "5"));
            // With ScreenResolution at numeric value 2 this selects index 2, the 800x600 item.
            ddlSize.SelectedIndex = (int) this.screenResolution;

            tblSizeCell2.Controls.Add(ddlSize);
            tblSizeRow.Cells.Add(tblSizeCell2);
            tblConnectionInfo.Rows.Add(tblSizeRow);

            // Logon Checkbox
            TableRow tblCheck = new TableRow();
            TableCell tblCell1 = new TableCell();
            tblCheck.Cells.Add(tblCell1);
            TableCell tblCheckCell = new TableCell();
            chkSendLogon = new CheckBox();
            chkSendLogon.AccessKey = "L";
            chkSendLogon.ID = "chkSendLogon";
            // AutoPostBack submits the page on each toggle so chkSendLogon_CheckedChanged can show
            // or hide the logon rows on the server.
            chkSendLogon.AutoPostBack = true;
            chkSendLogon.Font.Names = tblConnectionInfo.Font.Names;
            chkSendLogon.Font.Size = tblConnectionInfo.Font.Size;
            chkSendLogon.ForeColor = tblConnectionInfo.ForeColor;           
            chkSendLogon.Text = "&nbsp;&nbsp;Send <u>l</u>ogon information for this connection";
            chkSendLogon.CheckedChanged += new EventHandler(this.chkSendLogon_CheckedChanged);

            // Toggle this checkbox to make user and domain line visible
            tblCheckCell.Controls.Add(chkSendLogon);
            tblCheck.Cells.Add(tblCheckCell);
            tblConnectionInfo.Rows.Add(tblCheck);

            // Username
            this.tblRowUserName = new TableRow();
            // Hidden by default; UserNameDomainVisible shows it when the checkbox is ticked or a
            // stored user name exists.
            this.tblRowUserName.Visible = false;            

            TableCell tblUserName = new TableCell();
            tblUserName.HorizontalAlign = HorizontalAlign.Right;
            lblUserName = new Label();
            lblUserName.Text = "&nbsp;&nbsp;&nbsp;&nbsp;<u>U</u>ser Name:&nbsp;&nbsp;";
            tblUserName.Controls.Add(lblUserName);
            this.tblRowUserName.Cells.Add(tblUserName);

            TableCell tblUserNameCell2 = new TableCell();
            tblUserNameCell2.Text = "";
            txtUserName = new TextBox();
            txtUserName.AccessKey = "U";
            txtUserName.Font.Names = tblConnectionInfo.Font.Names;
            txtUserName.Font.Size = tblConnectionInfo.Font.Size;
            txtUserName.ForeColor = tblConnectionInfo.ForeColor;
            // Seeded from the stored UserName; CreateRdpObject later reads this box, not the
            // property.
            txtUserName.Text = this.userName;
            tblUserNameCell2.Controls.Add(txtUserName);
            this.tblRowUserName.Cells.Add(tblUserNameCell2);
            tblConnectionInfo.Rows.Add(this.tblRowUserName);

            // Domain            
            this.tblRowDomain = new TableRow();
            // Hidden together with the user name row so both logon rows always change visibility
            // as a pair.
            this.tblRowDomain.Visible = false;
            TableCell tblDomain = new TableCell();
            tblDomain.HorizontalAlign = HorizontalAlign.Right;
            lblDomain = new Label();
            lblDomain.Text = "&nbsp;&nbsp;&nbsp;&nbsp;<u>D</u>omain:&nbsp;&nbsp;";
            tblDomain.Controls.Add(lblDomain);
            this.tblRowDomain.Cells.Add(tblDomain);

            TableCell tblDomainCell2 = new TableCell();
            tblDomainCell2.Text = "";

            txtDomain = new TextBox();
            txtDomain.AccessKey = "D";
            txtDomain.Font.Names = tblConnectionInfo.Font.Names;
            txtDomain.Font.Size = tblConnectionInfo.Font.Size;
            txtDomain.ForeColor = tblConnectionInfo.ForeColor;
            txtDomain.Text = this.domain;

            tblDomainCell2.Controls.Add(txtDomain);
            this.tblRowDomain.Cells.Add(tblDomainCell2);
            tblConnectionInfo.Rows.Add(this.tblRowDomain);

            // Button
            TableRow tblRowButton = new TableRow();
            TableCell tblButtonCell1 = new TableCell();
            tblRowButton.Cells.Add(tblButtonCell1);
            TableCell tblButtonCell2 = new TableCell();
            tblButtonCell2.Text = "";

            btnRDPConnect = new Button();
            // A fixed ID keeps the posted button name tied to this control, so its Click event
            // fires on the postback.
            btnRDPConnect.ID = "btnRDPConnect";
            btnRDPConnect.AccessKey = "C";
            // Uses the .button rule in styleSection; with ShowFormatting off that rule is not
            // written and the button keeps default styling.
            btnRDPConnect.CssClass = "button";

            /* FORM SUBMIT ACTIONS */           
            btnRDPConnect.Text = "Connect";            
            // The onclick attribute names the VBScript sub PopulateDesktopValues, which runs in
            // the browser before the form submits, so the hidden size boxes carry the screen size
            // on the Connect postback.
            btnRDPConnect.Attributes.Add("language","VBScript");
            btnRDPConnect.Attributes.Add("onclick", "PopulateDesktopValues");

            /* SERVER SIDE ACTIONS */
            // Note: Server Side must go after VB script
            btnRDPConnect.Click += new EventHandler( this.btnRDPConnect_Click );
            /* END ACTIONS */          

            tblButtonCell2.Controls.Add(btnRDPConnect);
            tblRowButton.Cells.Add(tblButtonCell2);
            tblConnectionInfo.Rows.Add(tblRowButton);

            // Spacer at the bottom
            TableRow tblRowSpacer = new TableRow();

            TableCell tblSpacerCell = new TableCell();
            // Spans only two columns because the first column is still covered by the row-spanning
            // cell from the server row.
            tblSpacerCell.ColumnSpan = 2;
            // A 120-pixel empty row that gives the form fixed extra height under the button.
            tblSpacerCell.Height = Unit.Pixel(120);
            tblRowSpacer.Cells.Add(tblSpacerCell);
            tblConnectionInfo.Rows.Add(tblRowSpacer);
            
            #endregion

            // A non-null stored user name ticks the checkbox and shows both logon rows on first
            // render; a null one leaves them hidden until the user ticks the box.
            if(this.userName != null)
            {
                this.chkSendLogon.Checked = true;
                this.UserNameDomainVisible(true);
            }

            // Runs last so it overrides the style text assigned at the top of this method.
            if(!this.showFormatting)
            {
                this.styleSection = string.Empty;
            }

        }

        /// <summary>
        /// Write the client side script used go create the 
        /// object for RDP connection.
        /// </summary>
        private void CreateClientSideScript()
        {
            // Starts a fresh buffer each call; the whole VBScript block is assembled here once and
            // cached through scriptSection.
            sb = new StringBuilder();
            // The script body is wrapped in an HTML comment so browsers that do not run the script
            // element do not show its text as page content.
            sb.Append("<script language='vbscript'>\n");            
            sb.Append("<!--\n");
            // The L_ constants hold the message texts that window_onload and the disconnect
            // handler choose from by name.
            sb.Append("const L_FullScreenWarn1_Text = \"Your current security settings do not allow automatically switching to fullscreen mode.\"\n");
            sb.Append("const L_FullScreenWarn2_Text = \"You can use ctrl-alt-pause to toggle your remote desktop session to fullscreen mode.\"\n");
            sb.Append("const L_FullScreenTitle_Text = \"Remote Desktop Web Connection \"\n");
            sb.Append("const L_ErrMsg_Text         = \"Error connecting to remote computer: \"\n");
            sb.Append("const L_PlatformCheck_ErrorMessage = \"The Remote Desktop Web connection ActiveX control can only run in the 32-bit version of Internet Explorer.\"\n");
            sb.Append("' error messages\n");
            sb.Append("const L_DisconnectedCaption_ErrorMessage =  \"Remote Desktop Disconnected\"\n");
            sb.Append("const L_ErrConnectCallFailed_ErrorMessage =  \"An error occurred when the client attempted to connect to the remote computer. Check your system memory and then try the connection again.\"\n");
            sb.Append("const L_DisconnectRemoteByServer_ErrorMessage = \"The remote computer has ended the connection.\"\n");
            sb.Append("const L_LowMemory_ErrorMessage = \"The local computer is low on memory. Close some programs, and then connect to the remote computer again.\"\n");
            sb.Append("const L_SecurityErr_ErrorMessage = \"Because of a security error, the client could not connect to the remote computer. Verify that you are logged on to the network, and then try connecting again.\"\n");
            sb.Append("const L_BadServerName_ErrorMessage = \"The specified remote computer could not be found. Verify that you have typed the correct computer name or IP address, and then try connecting again.\"\n");
            sb.Append("const L_ConnectFailedProtocol_ErrorMessage = \"Because of a protocol error, the client could not connect to the remote computer. Please try connecting to the remote computer again. If the client still fails to connect, contact your network administrator.\"\n");
            sb.Append("const L_CannotLoopBackConnect_ErrorMessage = \"The client could not connect. You cannot connect to the console from a console session of the same computer.\"\n");
            sb.Append("const L_NetworkErr_ErrorMessage = \"The connection was ended because of a network error. Please try connecting to the remote computer again.\"\n");
            sb.Append("const L_InternalErr_ErrorMessage = \"An internal error has occurred.\"\n");
            sb.Append("const L_NotResponding_ErrorMessage = \"The client could not connect to the remote computer. Remote connections might not be enabled or the computer might be too busy to accept new connections.It is also possible that network problems are preventing your connection.Please try connecting again later. If the problem continues to occur, contact your administrator.\"\n");
            sb.Append("const L_VersionMismatch_ErrorMessage = \"Client and server versions do not match. Please upgrade your client software and then try connecting again.\"\n");
            sb.Append("const L_EncryptionError_ErrorMessage = \"Because of an error in data encryption, this session will end. Please try connecting to the remote computer again.\"\n");
            sb.Append("const L_ProtocolErr_ErrorMessage = \"Because of a protocol error, this session will be disconnected. Please try connecting to the remote computer again.\"\n");
            sb.Append("const L_IllegalServerName_ErrorMessage = \"The specified computer name contains invalid characters. Please verify the name and try again.\"\n");
            sb.Append("const L_ConnectionTimeout_ErrorMessage = \"The remote connection has timed out. Please try connecting to the remote computer again.\"\n");
            sb.Append("const L_DisconnectIdleTimeout_ErrorMessage = \"The remote session was ended because the idle timeout limit was reached. This limit is set by the server administrator or by network policies.\"\n");
            sb.Append("const L_DisconnectLogonTimeout_ErrorMessage =\"The remote session ended because the total logon time limit was reached. This limit is set by the server administrator or by network policies.\"\n");
            sb.Append("const L_ProtocolErrWITHCODE_ErrorMessage  = \"Client disconnected due to internal protocol error: \"\n");
            sb.Append("const L_LicensingTimeout_ErrorMessage = \"A licensing error occurred while the client was attempting to connect (Licensing timed out).Please try connecting to the remote computer again.\"\n");
            sb.Append("const L_LicensingNegotFailed_ErrorMessage = \"The remote computer disconnected the session because of an error in the licensing protocol.Please try connecting to the remote computer again or contact your server administrator.\"\n");
            sb.Append("const L_DisconnectRemoteByServerTool_ErrorMessage = \"The remote session to the remote computer was ended by means of an administration tool.Your administrator might have ended your connection.\"\n");
            sb.Append("const L_LogoffRemoteByServer_ErrorMessage = \"The remote session was disconnected because your session was logged off at the remote computer.Your administrator or another user might have ended your connection.\"\n");
            sb.Append("const L_DisconnectByOtherConnection_ErrorMessage = \"The remote session was disconnected because another user has connected to the session.\"\n");
            sb.Append("const L_ConnectionBroken_ErrorMessage  = \"The connection to the remote computer was broken. This may have been caused by a network error.Please try connecting to the remote computer again.\"\n");
            sb.Append("const L_ServerOutOfMemory_ErrorMessage = \"The connection was disconnected because the remote computer is low on memory.\"\n");
            sb.Append("const L_LicenseInternal_ErrorMessage = \"The remote session was disconnected because there was an internal error in the remote computer's licensing protocol.\"\n");
            sb.Append("const L_NoLicenseServer_ErrorMessage = \"The remote session was disconnected because there are no Terminal Server License Servers available to provide a license.Please contact the server administrator.\"\n");
            sb.Append("const L_NoLicense_ErrorMessage = \"The remote session was disconnected because there are no Terminal Server client access licenses available for this computer.Please contact the server administrator.\"\n");
            sb.Append("const L_LicenseBadClientMsg_ErrorMessage = \"The remote session was disconnected because the remote computer received an invalid licensing message from this computer.\"\n");
            sb.Append("const L_LicenseHwidDoesntMatch_ErrorMessage = \"The remote session was disconnected because the Terminal Server client access license stored on this computer has been modified.\"\n");
            sb.Append("const L_BadClientLicense_ErrorMessage = \"The remote session was disconnected because the Terminal Server client access license stored on this computer is in an invalid format.\"\n");
            sb.Append("const L_LicenseCantFinishProtocol_ErrorMessage = \"The remote session was disconnected because there were network problems during the licensing protocol.Please try connecting to the remote computer again.\"\n");
            sb.Append("const L_LicenseClientEndedProtocol_ErrorMessage = \"The remote session was disconnected because the client prematurely ended the licensing protocol.\"\n");
            sb.Append("const L_LicenseBadClientEncryption_ErrorMessage = \"The remote session was disconnected because a licensing message was incorrectly encrypted.\"\n");
            sb.Append("const L_CantUpgradeLicense_ErrorMessage = \"The remote session was disconnected because the local computer's client access license could not be upgraded or renewed.Please contact the server administrator.\"\n");
            sb.Append("const L_LicenseNoRemoteConnections_ErrorMessage = \"The remote session was disconnected because the remote computer is not licensed to accept remote connections.Please contact the server administrator.\"\n");
            sb.Append("const L_DecompressionFailed_ErrorMessage = \"The remote session was disconnected because of a decompression failure at the client side. Please try connecting to the remote computer again.\"\n");
            sb.Append("const L_ServerDeniedConnection_ErrorMessage =\"The client could not establish a connection to the remote computer.The most likely causes for this error are:1) Remote connections might not be enabled at the remote computer.2) The maximum number of connections was exceeded at the remote computer.3) A network error occurred while establishing the connection.\"\n");
            // The object-underscore-event name lets the browser's script engine bind this sub to
            // the MsRdpClient element's connected event; it rewrites the status span that
            // CreateRdpObject wrote.
            sb.Append("sub MsRdpClient_OnConnected()\n");
            sb.Append("document.all.connectionStatus.innerHtml =  \"Connected to: \"\n");
            sb.Append("end sub\n");
            // Looks the control up by id; if it exists and reports readyState 4 (complete) the
            // default settings are applied, and if it is missing the status span reads Unable to
            // connect to.
            sb.Append("sub OnControlLoad\n");
            sb.Append("set Control = document.getElementById(\"MsRdpClient\")\n");
            sb.Append("if Not Control is Nothing then\n");
            sb.Append("if Control.readyState = 4 then\n");
            sb.Append("SetRdpDefaultSettings\n");
            sb.Append("end if\n");
            sb.Append("else\n");
            sb.Append("document.all.connectionStatus.innerHtml =  \"Unable to connect to: \"\n");
            sb.Append("end if\n");
            sb.Append("end sub\n");
            // Shows a warning box, without stopping the page, when the browser's CPU class is not
            // x86, in line with the 32-bit-only message.
            sb.Append("sub window_onload()\n");
            sb.Append("if not LCase(Navigator.CpuClass) = \"x86\" then\n");
            sb.Append("msgbox L_PlatformCheck_ErrorMessage\n");
            sb.Append("end if\n");
            sb.Append("end sub\n");
            // Called from the Connect button's onclick before submit; it copies the browser's
            // screen size into the hidden text boxes, found by the ClientIDs taken from
            // CreateChildControls.
            sb.Append("sub PopulateDesktopValues\n");
            sb.Append("document.all." + this.txtDesktopWidth.ClientID + ".value =  screen.width\n");
            sb.Append("document.all." + this.txtDesktopHeight.ClientID + ".value = screen.height\n");
            sb.Append("end sub\n");
            // Turns drive, port and smart card redirection off and printer redirection on through
            // the control's AdvancedSettings2 object, then sizes a full screen desktop.
            sb.Append("sub SetRdpDefaultSettings\n");
            sb.Append("set MsRdp = document.getElementById(\"MsRdpClient\")\n");
            sb.Append("'Device redirection options\n");
            sb.Append("MsRdp.AdvancedSettings2.RedirectDrives     = FALSE\n");
            sb.Append("MsRdp.AdvancedSettings2.RedirectPrinters   = TRUE\n");
            sb.Append("MsRdp.AdvancedSettings2.RedirectPorts      = FALSE\n");
            sb.Append("MsRdp.AdvancedSettings2.RedirectSmartCards = FALSE\n");
            // On the Start Connected path the Connect button's script never filled the size boxes,
            // so a full screen desktop takes the screen size here.
            sb.Append("if MsRdp.FullScreen then\n");
            sb.Append("MsRdp.DesktopWidth = screen.width\n");
            sb.Append("MsRdp.DesktopHeight = screen.height\n");
            sb.Append("end if\n");
            sb.Append("end sub\n");
            // Reloads the current URL as a fresh request, which shows the form again unless
            // StartConnected with a server name makes RenderWebPart connect at once.
            sb.Append("sub ReturnToConnectPage()\n");
            sb.Append("   Window.Navigate(document.url)\n");
            sb.Append("end sub\n");
            // Handles the control's disconnected event: it first decides whether to go back
            // quietly to the form, otherwise picks a message from the extended reason or the
            // disconnect code, shows it and updates the status span.
            sb.Append("sub MsRdpClient_OnDisconnected(disconnectCode)\n");
            sb.Append("set MsRdp = document.getElementById(\"MsRdpClient\")\n");
            sb.Append("extendedDiscReason = MsRdp.ExtendedDisconnectReason\n");
            // Keeps only the low byte of the code: 516 And &hFF gives 4, while 2 And &hFF gives 2.
            sb.Append("majorDiscReason = disconnectCode And &hFF\n");
            // Goes back without a message when the code equals &hB08 or its low byte is 1 or 2,
            // unless the extended reason is 5; code 2 with extended reason 0 returns to the form,
            // while code 516 goes on to the messages below.
            sb.Append("if (disconnectCode = &hB08 or majorDiscReason = 2 or majorDiscReason = 1) and not (extendedDiscReason = 5) then\n");
            sb.Append("'Switch back to login area\n");
            sb.Append("ReturnToConnectPage\n");
            sb.Append("exit sub\n");
            sb.Append("end if\n");
            // Starting text, replaced by whichever of the two branches below runs.
            sb.Append("errMsgText = L_DisconnectRemoteByServer_ErrorMessage\n");
            sb.Append("if not extendedDiscReason = 0 then\n");
            sb.Append("'Use the extended disconnect code\n");
            // A nonzero extended reason takes precedence over disconnectCode here; any value not
            // listed falls to the generic L_ErrMsg_Text.
            sb.Append("select case extendedDiscReason\n");
            sb.Append("case 0   errMsgText  = \"\"\n");
            sb.Append("case 1   errMsgText  = L_DisconnectRemoteByServerTool_ErrorMessage\n");
            sb.Append("case 2   errMsgText  = L_LogoffRemoteByServer_ErrorMessage\n");
            sb.Append("case 3   errMsgText  = L_DisconnectIdleTimeout_ErrorMessage\n");
            sb.Append("case 4   errMsgText  = L_DisconnectLogonTimeout_ErrorMessage\n");
            sb.Append("case 5   errMsgText  = L_DisconnectByOtherConnection_ErrorMessage\n");
            sb.Append("case 6   errMsgText  = L_ServerOutOfMemory_ErrorMessage\n");
            sb.Append("case 7   errMsgText  = L_ServerDeniedConnection_ErrorMessage\n");
            sb.Append("case 256 errMsgText  = L_LicenseInternal_ErrorMessage\n");
            sb.Append("case 257 errMsgText  = L_NoLicenseServer_ErrorMessage\n");
            sb.Append("case 258 errMsgText  = L_NoLicense_ErrorMessage\n");
            sb.Append("case 259 errMsgText  = L_LicenseBadClientMsg_ErrorMessage\n");
            sb.Append("case 260 errMsgText  = L_LicenseHwidDoesntMatch_ErrorMessage\n");
            sb.Append("case 261 errMsgText  = L_BadClientLicense_ErrorMessage\n");
            sb.Append("case 262 errMsgText  = L_LicenseCantFinishProtocol_ErrorMessage\n");
            sb.Append("case 263 errMsgText  = L_LicenseClientEndedProtocol_ErrorMessage\n");
            sb.Append("case 264 errMsgText  = L_LicenseBadClientEncryption_ErrorMessage\n");
            sb.Append("case 265 errMsgText  = L_CantUpgradeLicense_ErrorMessage\n");
            sb.Append("case 266 errMsgText  = L_LicenseNoRemoteConnections_ErrorMessage\n");
            sb.Append("case else errMsgText = L_ErrMsg_Text\n");
            sb.Append("end select\n");
            // Values above 4096 get the protocol error prefix on top of the chosen text: extended
            // reason 5000 hits case else and ends up as that prefix followed by L_ErrMsg_Text.
            sb.Append("if extendedDiscReason > 4096 then\n");
            sb.Append("errMsgText = L_ProtocolErrWITHCODE_ErrorMessage  & errMsgText\n");
            sb.Append("end if\n");
            sb.Append("else\n");
            sb.Append("' no extended error information, use the disconnect code\n");
            // With no extended reason the full disconnect code picks the message and several codes
            // share one; 520 and 776 both give the bad server name text, and any unlisted code
            // gives the internal error text.
            sb.Append("select case disconnectCode\n");
            sb.Append("case 0   errMsgText  = L_ErrMsg_Text\n");
            sb.Append("case 1   errMsgText  = L_ErrMsg_Text\n");
            sb.Append("case 2   errMsgText  = L_ErrMsg_Text\n");
            sb.Append("case 260 errMsgText  = L_BadServerName_ErrorMessage\n");
            sb.Append("case 262 errMsgText  = L_LowMemory_ErrorMessage\n");
            sb.Append("case 264 errMsgText  = L_ConnectionTimeout_ErrorMessage\n");
            sb.Append("case 516 errMsgText  = L_NotResponding_ErrorMessage\n");
            sb.Append("case 518 errMsgText  = L_LowMemory_ErrorMessage\n");
            sb.Append("case 520 errMsgText  = L_BadServerName_ErrorMessage\n");
            sb.Append("case 772 errMsgText  = L_NetworkErr_ErrorMessage\n");
            sb.Append("case 774 errMsgText  = L_LowMemory_ErrorMessage\n");
            sb.Append("case 776 errMsgText  = L_BadServerName_ErrorMessage\n");
            sb.Append("case 1028 errMsgText = L_NetworkErr_ErrorMessage\n");
            sb.Append("case 1030 errMsgText = L_SecurityErr_ErrorMessage\n");
            sb.Append("case 1032 errMsgText = L_IllegalServerName_ErrorMessage\n");
            sb.Append("case 1286 errMsgText = L_EncryptionError_ErrorMessage\n");
            sb.Append("case 1288 errMsgText = L_BadServerName_ErrorMessage\n");
            sb.Append("case 1540 errMsgText = L_BadServerName_ErrorMessage\n");
            sb.Append("case 1542 errMsgText = L_SecurityErr_ErrorMessage\n");
            sb.Append("case 1544 errMsgText = L_LowMemory_ErrorMessage\n");
            sb.Append("case 1796 errMsgText = L_NotResponding_ErrorMessage\n");
            sb.Append("case 1798 errMsgText = L_SecurityErr_ErrorMessage\n");
            sb.Append("case 1800 errMsgText = L_CannotLoopBackConnect_ErrorMessage\n");
            sb.Append("case 2052 errMsgText = L_BadServerName_ErrorMessage\n");
            sb.Append("case 2056 errMsgText = L_LicensingNegotFailed_ErrorMessage\n");
            sb.Append("case 2310 errMsgText = L_SecurityErr_ErrorMessage\n");
            sb.Append("case 2566 errMsgText = L_SecurityErr_ErrorMessage\n");
            sb.Append("case 2822 errMsgText = L_EncryptionError_ErrorMessage\n");
            sb.Append("case 3078 errMsgText = L_EncryptionError_ErrorMessage\n");
            sb.Append("case 3080 errMsgText = L_DecompressionFailed_ErrorMessage\n");
            sb.Append("case 3334 errMsgText = L_ProtocolErr_ErrorMessage\n");
            sb.Append("case 10500 errMsgText = L_ProtocolErr_ErrorMessage\n");
            sb.Append("case else errMsgText = L_InternalErr_ErrorMessage\n");
            sb.Append("end select\n");
            sb.Append("end if\n");
            // The buttons value 0 shows an OK-only box, titled with the disconnected caption.
            sb.Append("msgbox errMsgText,0,L_DisconnectedCaption_ErrorMessage\n");
            // The status span then reads Disconnected from: next to the server name span written
            // by CreateRdpObject.
            sb.Append("document.all.connectionStatus.innerHtml =  \"Disconnected from: \"\n");
            sb.Append("end sub\n");
            sb.Append("-->\n");
            sb.Append("</script>\n");
        }
    }
}
