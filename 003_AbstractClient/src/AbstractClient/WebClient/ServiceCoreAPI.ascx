<%@ Control Language="C#" AutoEventWireup="false" %>
<h2>Core API</h2>
<p>The static class <code>BravoRo.Service.ObtaLioService</code> in BravoRo.Service.dll:</p>
<ul>
	<li><code>License</code>: sets the licence key, which decides how many XSN files may be registered.</li>
	<li><code>Register</code>, <code>List</code>, <code>Remove</code>, <code>ContainsXSN</code>, <code>GetMD5</code>: manage the registered XSN files.</li>
	<li><code>BuildFormByTemplate</code>, <code>BuildFormByXML</code>, <code>BuildFormByMerger</code>: build a form; the result holds its XML, its XHTML and whether it is valid.</li>
	<li><code>UpdateForm</code>: handles a post-back from the browser; <code>ReloadForm</code>: rebuilds the XML from the posted fields when the form is saved.</li>
	<li><code>ClearFormCache</code>, <code>ClearUserCache</code>: drop what the session holds for a form or a user.</li>
</ul>
