<%@ Control Language="C#" Inherits="BravoRo.ServiceWebClient.ExampleSave" AutoEventWireup="false" %>
<h2>Example 4: Save a form</h2>
<p><asp:Label id="MessageLabel" runat="server" /></p>
<p>The XML of the document, as rebuilt from the posted fields:</p>
<input type="hidden" id="xsnURIHidden" runat="server" visible="false" />
<textarea id="xmlArea" runat="server" visible="false"></textarea>
<asp:PlaceHolder id="XMLPlaceHolder" runat="server"></asp:PlaceHolder>
<p><input type="submit" id="Submit1" value="Open this XML" formaction="Index.aspx?content=example_edit" runat="server" /></p>
