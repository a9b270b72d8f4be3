<%@ Page Language="C#" Inherits="BravoRo.ServiceWebClient.xdoc" AutoEventWireup="false" %>
