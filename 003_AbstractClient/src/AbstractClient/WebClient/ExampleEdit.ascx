<%@ Control Language="C#" Inherits="BravoRo.ServiceWebClient.ServiceEdit" AutoEventWireup="false" %>
<h2>Example 3: Edit a form</h2>
<asp:PlaceHolder id="EditPlaceHolder" runat="server"></asp:PlaceHolder>
