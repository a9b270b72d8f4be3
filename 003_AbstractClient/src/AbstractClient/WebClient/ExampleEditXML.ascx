<%@ Control Language="C#" Inherits="BravoRo.ServiceWebClient.ExampleEditXML" AutoEventWireup="false" %>
<asp:Label id="xdoc" runat="server" />
<p><input type="submit" value="Save" formaction="Index.aspx?content=example_save" /></p>
