<%@ Control Language="C#" Inherits="BravoRo.ServiceWebClient.ExampleXMLControl" AutoEventWireup="false" %>
