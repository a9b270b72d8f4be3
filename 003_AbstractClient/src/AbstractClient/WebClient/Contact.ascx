<%@ Control Language="C#" AutoEventWireup="false" %>
<h2>Contact</h2>
<p>Questions and problems about ObtaLio Service go to the team that maintains the service.</p>
