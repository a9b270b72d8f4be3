<%@ Control Language="C#" Inherits="BravoRo.ServiceWebClient.ExampleConfig" AutoEventWireup="false" %>
<h2>Example 1: Configuration</h2>
<p>The forms post their changes back to the service action, the page that calls
<code>JetProxyHelper.updateForm</code> and writes the updated form:</p>
<p>Service action: <asp:Label id="ServerActionLabel" runat="server" /></p>
<p>The browser side needs <code>js/obtalio.js</code>; the settings are read from Web.config.</p>
