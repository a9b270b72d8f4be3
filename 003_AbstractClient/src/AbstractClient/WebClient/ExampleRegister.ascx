<%@ Control Language="C#" Inherits="BravoRo.ServiceWebClient.ExampleRegister" AutoEventWireup="false" %>
<h2>Example 2: Register an XSN file</h2>
<p>Upload an InfoPath form template (XSN); it is registered as <code>onlyone.xsn</code>.</p>
<input type="hidden" id="id" runat="server" />
<input type="hidden" name="action" value="upload" />
XSN file: <input type="file" id="xsnfile" runat="server" />
<input type="submit" id="UploadButton" value="Upload" formaction="Index.aspx?content=example_register" runat="server" />
<a href="Index.aspx?content=example_register&amp;action=remove">Remove</a>
<p><asp:Label id="RegisterLabel" runat="server" /></p>
<script runat="server">
	// Mono sets HtmlInputFile.PostedFile only when it loads the control's post data, and for a control that
	// Index adds in its Page_Load that happens after this control's Page_Load: load it first (harmless on .NET).
	protected override void OnLoad(EventArgs e)
	{
		if (IsPostBack) ((IPostBackDataHandler)xsnfile).LoadPostData(xsnfile.UniqueID, Request.Form);
		base.OnLoad(e);
	}
</script>
