// ObtaLio browser runtime: makes the forms that BravoRo.Service writes editable.
// The page holds div#xdoc_doc with the view (div#xdoc_view), the posted fields (div#xdoc_form: hidden inputs
// named xdoc_param_* and "xdoc_doc" + jet id) and the client data (div#xdoc_data). A change or a command posts the
// fields with xdoc_param_command to xdoc_param_action; the answer brings the three divs again (JetConstant,
// FormBuildHTMLFormWorker, FormBuildHTMLDataWorker, FormServiceRefreshWorker).

// settings the service's pre-script may change (FormBuildHTMLScriptWorker)
var ObtaLio_WebContext = window.ObtaLio_WebContext || '';
var ObtaLio_UseAjax = true;
var ObtaLio_ShowProgress = false;
var ObtaLio_IsCanvasTranparent = true;
var ObtaLio_ValidSubmit = true;
var ObtaLio_NoValidation = false;
var ObtaLio_NoPostback = false;
var ObtaLio_ValueChangePostBack = false;
var ObtaLio_BrowserQuick = false;
var ObtaLio_ReplaceBrowserContextMenu = true;
var ObtaLio_ShowMenuArrow = true;
var ObtaLio_ViewSwitchValidation = false;
var ObtaLio_ScrollFollowUpFormViewIntoView = false;
var ObtaLio_EnableUnderline = false;
var ObtaLio_EnableReplaceGroupingSymbol = false;
var ObtaLio_EnableFormFieldsCache = false;
var ObtaLio_HideTryAgainNotification = false;
var ObtaLio_RemoveReadonlyDTButton = false;
var ObtaLio_SaveAsPage = null;
var ObtaLio_SelectFileMessage = '[Please select a file ...]';
var ObtaLio_NumberDecimalSeparator = '.', ObtaLio_NumberGroupSeparator = ',';
var ObtaLio_CurrencyDecimalSeparator = '.', ObtaLio_CurrencyGroupSeparator = ',';
var ObtaLio_LocalResources = { CorrectFirstMessage: 'Correct the errors in the form first.' };
var ObtaLio_NonProofingNodeNameArrays = null, ObtaLio_CurrentViewName = null;
var ObtaLio_PSVITable = {}, ObtaLio_OnChangeTable = {}, ObtaLio_OnClickTable = {};
// state the answers set
var ObtaLio_Postbacking = 0;
var ObtaLio_FocusControlId = null;
var ObtaLio_NewStructureNodeId = null;
var ObtaLio_Unauthorized = false;
var ObtaLio_CurrentDialog = null;
var ObtaLio_CachedPostback = null;
var ObtaLio_ContextIds = null;

// names of JetConstant
var ObtaLio_DocId = 'xdoc_doc', ObtaLio_FormId = 'xdoc_form', ObtaLio_DataId = 'xdoc_data', ObtaLio_ViewId = 'xdoc_view';
var ObtaLio_FrameId = 'xdoc_frame', ObtaLio_FunctionId = 'xdoc_function';
var ObtaLio_Separator = '----$ObtaLio_Separator$----';
var ObtaLio_ID_SEPARATOR = ';', ObtaLio_INNER_SEPARATOR = '|';

function ObtaLio_$(id) { return document.getElementById(id); }
function ObtaLio_Text(id) { var e = ObtaLio_$(id); return e ? e.textContent : ''; }
function ObtaLio_List(id) { var t = ObtaLio_Text(id); return t.length ? t.split(ObtaLio_ID_SEPARATOR) : []; }
function ObtaLio_Xd(name) { return (ObtaLio_Text('xdoc_data_xd_prefix') || 'xd:') + name; }
// a jet id ("_0_3_0_my:item"): its index path ("_0_3_0"); an id of a duplicated control ends with "|n"
function ObtaLio_IsJetId(id) { return /^(_\d+)+_[^_\d]/.test(id || ''); }
function ObtaLio_PureId(id) { var i = id.indexOf(ObtaLio_INNER_SEPARATOR); return i < 0 ? id : id.substring(0, i); }
function ObtaLio_Path(id) { var m = /^((?:_\d+)+)_/.exec(id); return m ? m[1] + '_' : id + '#'; }
function ObtaLio_Field(id) { return ObtaLio_$(ObtaLio_DocId + ObtaLio_PureId(id)); }

// the jet ids of the element and its ancestors in the view, nearest first
function ObtaLio_AncestorIds(el) {
	var ids = [];
	for (; el && el.id != ObtaLio_ViewId; el = el.parentNode)
		if (el.id && ObtaLio_IsJetId(el.id) && ids.indexOf(ObtaLio_PureId(el.id)) < 0) ids.push(ObtaLio_PureId(el.id));
	return ids;
}

// context of an xmlToEdit action: the view's ancestors, then the xmlToEdit's containers and items
// (FormBuildXmlToEditFieldsWorker) that lie above or below the nearest one
function ObtaLio_ContextIdsFor(ids, xmlToEdit) {
	var result = ids.slice(0);
	if (ids.length && xmlToEdit) {
		var near = ObtaLio_Path(ids[0]);
		var more = ObtaLio_List(xmlToEdit + '_item').concat(ObtaLio_List(xmlToEdit + '_container'));
		more.sort(function (a, b) { return b.length - a.length; });
		more.forEach(function (id) { if (near.indexOf(ObtaLio_Path(id)) == 0 && result.indexOf(id) < 0) result.push(id); });
		more.reverse().forEach(function (id) { if (ObtaLio_Path(id).indexOf(near) == 0 && result.indexOf(id) < 0) result.push(id); });
	}
	return result.join(ObtaLio_ID_SEPARATOR);
}

// the value of a control as the XML holds it
function ObtaLio_ControlValue(c) {
	var tag = c.tagName.toLowerCase(), type = (c.type || '').toLowerCase();
	if (tag == 'input' && type == 'checkbox')
		return c.checked ? (c.getAttribute(ObtaLio_Xd('onValue')) || 'true') : (c.getAttribute(ObtaLio_Xd('offValue')) || 'false');
	if (tag == 'input' && type == 'radio') return c.getAttribute(ObtaLio_Xd('onValue')) || c.value;
	if (tag == 'input' || tag == 'select' || tag == 'textarea') return c.value;
	var field = ObtaLio_Field(c.id);
	return field && field.tagName.toLowerCase() == 'textarea' ? c.innerHTML : c.textContent;
}

// copies a control's value into its posted field and into the other controls bound to the same node
function ObtaLio_SyncControl(c) {
	var field = ObtaLio_Field(c.id);
	if (!field) return false;
	var value = ObtaLio_ControlValue(c);
	if ((c.type || '').toLowerCase() == 'radio' && !c.checked) return false;
	if (field.value == value) return false;
	field.value = value;
	var id = ObtaLio_PureId(c.id), view = ObtaLio_$(ObtaLio_ViewId);
	view.querySelectorAll('[id]').forEach(function (o) {
		if (o != c && ObtaLio_PureId(o.id) == id && o.tagName.toLowerCase() == 'input' && o.type == 'text') o.value = value;
	});
	return true;
}

function ObtaLio_SyncFields() {
	var view = ObtaLio_$(ObtaLio_ViewId);
	if (!view) return;
	view.querySelectorAll('input[id], select[id], textarea[id], [contenteditable][id]').forEach(function (c) {
		if (ObtaLio_IsJetId(c.id)) ObtaLio_SyncControl(c);
	});
}

function ObtaLio_SetParam(name, value) {
	var formDiv = ObtaLio_$(ObtaLio_FormId), input = ObtaLio_$(name);
	if (!input || !formDiv.contains(input)) {
		input = document.createElement('input');
		input.type = 'hidden'; input.id = input.name = name;
		formDiv.appendChild(input);
	}
	input.value = value == null ? '' : value;
}

// posts the form's fields with the command; a post-back started while one runs waits for the next answer
function ObtaLio_Post(command, params) {
	if (!ObtaLio_$(ObtaLio_FormId)) return false;
	if (ObtaLio_Postbacking) {
		ObtaLio_CachedPostback = function () { ObtaLio_Post(command, params); };
		return false;
	}
	ObtaLio_SyncFields();
	params = params || {};
	params['xdoc_param_command'] = command;
	var bracket = 'obtalio' + Math.random().toString(36).substring(2);
	params['xdoc_param_ajax_bracket'] = bracket;
	for (var name in params) ObtaLio_SetParam(name, params[name]);
	var action = ObtaLio_$('xdoc_param_action').value;
	ObtaLio_Postbacking = 1;
	ObtaLio_StartProgress();
	if (!ObtaLio_UseAjax && ObtaLio_$(ObtaLio_FrameId)) {
		var form = document.createElement('form');
		form.method = 'post'; form.action = action; form.target = ObtaLio_FrameId; form.style.display = 'none';
		ObtaLio_Inputs().forEach(function (p) {
			var i = document.createElement('textarea'); i.name = p[0]; i.value = p[1]; form.appendChild(i);
		});
		document.body.appendChild(form);
		form.submit();
		document.body.removeChild(form);
		return false;
	}
	var body = new URLSearchParams();
	ObtaLio_Inputs().forEach(function (p) { body.append(p[0], p[1]); });
	for (var name in params) ObtaLio_SetParam(name, '');
	ObtaLio_Fetch(action, body, function (text) { ObtaLio_Answer(text, '--' + bracket + '--'); });
	return false;
}

function ObtaLio_Inputs() {
	var list = [];
	ObtaLio_$(ObtaLio_FormId).querySelectorAll('input[name], textarea[name]').forEach(function (i) { list.push([i.name, i.value]); });
	return list;
}

function ObtaLio_Fetch(action, body, done) {
	fetch(action, { method: 'POST', body: body, credentials: 'same-origin' })
		.then(function (r) { return r.text(); })
		.then(done, function (e) { ObtaLio_Failed(String(e)); });
}

// an AJAX answer: bracket view SEP form SEP data SEP script bracket, or bracket script bracket
function ObtaLio_Answer(text, bracket) {
	var i = text.indexOf(bracket), j = text.lastIndexOf(bracket);
	if (i < 0 || j <= i) { ObtaLio_Failed(text); return; }
	var parts = text.substring(i + bracket.length, j).split(ObtaLio_Separator);
	if (parts.length == 4) {
		ObtaLio_Replace(parts[0], parts[1], parts[2]);
		ObtaLio_Eval(parts[3]);
	}
	else ObtaLio_Eval(parts[0]);
}

// the iframe answer (UseAJAX false) holds the three parts in hidden inputs and calls this
function ObtaLio_ReloadForm() {
	var frame = ObtaLio_$(ObtaLio_FrameId), doc = frame.contentDocument || frame.contentWindow.document;
	ObtaLio_Replace(doc.getElementById(ObtaLio_ViewId).value, doc.getElementById(ObtaLio_FormId).value,
		doc.getElementById(ObtaLio_DataId).value);
}

function ObtaLio_Replace(view, form, data) {
	var focused = document.activeElement, keep = null;
	if (focused && ObtaLio_IsJetId(focused.id) && ObtaLio_Field(focused.id) && ObtaLio_ControlValue(focused) != ObtaLio_Field(focused.id).value)
		keep = { id: focused.id, value: focused.value };
	if (view.length) ObtaLio_$(ObtaLio_ViewId).innerHTML = view;
	ObtaLio_$(ObtaLio_FormId).innerHTML = form;
	ObtaLio_$(ObtaLio_DataId).innerHTML = data;
	// a value typed while the answer was on its way stays, and is posted when its control is left
	if (keep && ObtaLio_$(keep.id) && 'value' in ObtaLio_$(keep.id)) ObtaLio_$(keep.id).value = keep.value;
	ObtaLio_InitView();
}

// the answer's script ends the post-back itself; it may start the next one
function ObtaLio_Eval(script) {
	ObtaLio_Postbacking = 0;
	ObtaLio_StopProgress();
	try { (0, eval)(script); }
	catch (e) { ObtaLio_Message('Script error: ' + e.message); }
}

function ObtaLio_Failed(text) {
	ObtaLio_Postbacking = 0;
	ObtaLio_CachedPostback = null;
	ObtaLio_StopProgress();
	var div = document.createElement('div');
	div.innerHTML = text;
	ObtaLio_Message('The form could not be updated: ' + div.textContent.replace(/\s+/g, ' ').substring(0, 500));
}

function ObtaLio_Message(text) {
	var doc = ObtaLio_$(ObtaLio_DocId), box = ObtaLio_$('xdoc_message');
	if (!box) {
		box = document.createElement('div');
		box.id = 'xdoc_message';
		box.style.cssText = 'color:#a00;border:1px solid #a00;padding:4px;margin:4px 0;';
		box.onclick = function () { box.style.display = 'none'; };
		(doc || document.body).insertBefore(box, doc ? doc.firstChild : null);
	}
	box.textContent = text;
	box.style.display = '';
}

// called by the answers
function ObtaLio_OnPostbackEnd() {
	if (ObtaLio_NewStructureNodeId) {
		var el = ObtaLio_$(ObtaLio_NewStructureNodeId);
		var c = el && (ObtaLio_IsControl(el) ? el : el.querySelector('input, select, textarea, [contenteditable]'));
		if (c) { c.focus(); ObtaLio_FocusControlId = c.id; }
		ObtaLio_NewStructureNodeId = null;
	}
}
function ObtaLio_RestoreFocus() {
	var c = ObtaLio_FocusControlId && ObtaLio_$(ObtaLio_FocusControlId);
	if (c && c.focus) c.focus();
}
function ObtaLio_CheckCachedPostback(isUpdated) {
	var post = ObtaLio_CachedPostback;
	ObtaLio_CachedPostback = null;
	if (post) { ObtaLio_Postbacking = 0; post(); }
}
function ObtaLio_ClearCachedPostback() { ObtaLio_CachedPostback = null; }

function ObtaLio_StartProgress() {
	if (!ObtaLio_ShowProgress) return;
	var p = ObtaLio_$('xdoc_progress');
	if (!p) {
		p = document.createElement('div');
		p.id = 'xdoc_progress';
		p.innerHTML = '<span style="position:fixed;top:8px;right:8px;background:#ffc;border:1px solid #999;padding:2px 8px;">Working...</span>';
		document.body.appendChild(p);
	}
	p.style.cssText = 'position:fixed;left:0;top:0;right:0;bottom:0;z-index:100;'
		+ (ObtaLio_IsCanvasTranparent ? 'pointer-events:none;' : 'background:rgba(128,128,128,0.3);');
}
function ObtaLio_StopProgress() { var p = ObtaLio_$('xdoc_progress'); if (p) p.style.display = 'none'; }

// page start (window.onload) and every new view
function ObtaLio_Init() {
	var fn = ObtaLio_$(ObtaLio_FunctionId);
	if (fn) {
		var m = /#Script#([\s\S]*)#Script#/.exec(fn.innerHTML);
		if (m && m[1].length) ObtaLio_Eval(m[1]);
	}
	var doc = ObtaLio_$(ObtaLio_DocId);
	if (!doc) return;
	document.addEventListener('contextmenu', ObtaLio_OnContextMenu);
	document.addEventListener('mousedown', function (e) { if (!e.target.closest('#xdoc_menu, .xdoc_menu_arrow')) ObtaLio_HideMenu(); });
	document.addEventListener('keydown', function (e) { if (e.key == 'Escape') ObtaLio_HideMenu(); });
	// the host page posts the fields itself (save): they must hold what was typed
	var host = doc.closest('form');
	if (host) host.addEventListener('submit', ObtaLio_SyncFields);
	ObtaLio_InitView();
}

function ObtaLio_InitView() {
	var arrow = ObtaLio_$('xdoc_menu_arrow');
	if (arrow) arrow.style.display = 'none';
	var menuHtml = ObtaLio_$('xdoc_data_menu') && ObtaLio_$('xdoc_data_menu').getAttribute('html');
	if (menuHtml) {
		var old = ObtaLio_$('xdoc_menu');
		if (old) old.parentNode.removeChild(old);
		var holder = document.createElement('div');
		holder.innerHTML = menuHtml;
		document.body.appendChild(holder.firstChild);
	}
	var view = ObtaLio_$(ObtaLio_ViewId);
	// errors (schema, errorCondition, program): marked at their controls
	ObtaLio_$(ObtaLio_DataId).querySelectorAll('#xdoc_data_error > div').forEach(function (e) {
		view.querySelectorAll('[id]').forEach(function (c) {
			if (ObtaLio_PureId(c.id) == e.getAttribute('jetid')) {
				c.classList.add('xdoc_error');
				c.style.outline = '1px dashed red';
				if (e.textContent) c.title = e.textContent;
			}
		});
	});
	ObtaLio_List('xdoc_data_max_length_list').forEach(function (item) {
		var p = item.split(ObtaLio_INNER_SEPARATOR), c = ObtaLio_$(p[0]);
		if (c && 'maxLength' in c) c.maxLength = parseInt(p[1], 10);
	});
	ObtaLio_List('xdoc_data_datepicker_id_array').forEach(ObtaLio_AttachDatePicker);
	ObtaLio_LoadInkPictures();
	// inline pictures: xd:inline holds the inline file's URL (after "xdInlineFile:") or the picture's BASE64
	view.querySelectorAll('img').forEach(function (img) {
		var value = img.getAttribute(ObtaLio_Xd('inline'));
		if (!value) return;
		if (value.indexOf('xdInlineFile:') == 0) img.src = value.substring('xdInlineFile:'.length);
		else img.src = 'data:image/' + (/^\/9j\//.test(value) ? 'jpeg' : /^R0lG/.test(value) ? 'gif' : /^Qk/.test(value) ? 'bmp' : 'png') + ';base64,' + value;
	});
	var names = ObtaLio_NonProofingNodeNameArrays && ObtaLio_NonProofingNodeNameArrays[ObtaLio_CurrentViewName];
	if (names) view.querySelectorAll('[id]').forEach(function (c) {
		names.forEach(function (n) { if (ObtaLio_PureId(c.id).slice(-n.length) == n) c.spellcheck = false; });
	});
}

function ObtaLio_OnOpenView(isNew) {
	if (!isNew && ObtaLio_ScrollFollowUpFormViewIntoView && ObtaLio_$(ObtaLio_DocId)) ObtaLio_$(ObtaLio_DocId).scrollIntoView();
}

function ObtaLio_SetViewReadonly() {
	var view = ObtaLio_$(ObtaLio_ViewId);
	if (!view) return;
	view.querySelectorAll('input, select, textarea, button').forEach(function (c) { c.disabled = true; });
	view.querySelectorAll('[contenteditable]').forEach(function (c) { c.contentEditable = 'false'; });
	view.querySelectorAll('.optionalPlaceholder').forEach(function (c) { c.style.display = 'none'; });
}

function ObtaLio_IsControl(el) { return /^(input|select|textarea)$/i.test(el.tagName) || el.isContentEditable; }

// ---- controls (XSNViewFormatControlWorker)
function ObtaLio_OnControlChange(event, c) {
	if (!ObtaLio_SyncControl(c)) return true;
	ObtaLio_CheckControl(c);
	var binding = c.getAttribute(ObtaLio_Xd('binding'));
	if (binding && ObtaLio_OnChangeTable[binding]) ObtaLio_OnChangeTable[binding](c);
	// only a node some rule, calculation, code or expression depends on needs the server (XSNManifestServerNodeWorker)
	if (ObtaLio_NoPostback || (c.getAttribute('xdoc_server_control') == 'no' && !ObtaLio_ValueChangePostBack)) return true;
	ObtaLio_Post('Refresh', {
		xdoc_param_update_id: c.id,
		xdoc_param_update_format: c.getAttribute(ObtaLio_Xd('datafmt')) || '',
		xdoc_param_xml_value_formatted: c.getAttribute('xdoc_iso_value') ? '0' : '1'
	});
	return true;
}

// a quick check against the schema type (ObtaLio_PSVITable) before the server's validation
function ObtaLio_CheckControl(c) {
	var psvi = ObtaLio_PSVITable[c.getAttribute('psvi_id')], v = ObtaLio_ControlValue(c), ok = true;
	if (!psvi || ObtaLio_NoValidation || (v == '' && psvi.nillable == 'true')) return;
	var num = v.split(ObtaLio_NumberGroupSeparator).join('').replace(ObtaLio_NumberDecimalSeparator, '.');
	if (/^(integer|int|long|short|byte|nonNegativeInteger|positiveInteger|unsignedInt|unsignedLong)$/.test(psvi.type)) ok = /^[-+]?\d+$/.test(num);
	else if (/^(decimal|double|float)$/.test(psvi.type)) ok = v != '' && !isNaN(Number(num));
	if (ok && psvi.pattern) ok = new RegExp('^(' + psvi.pattern + ')$').test(v);
	if (ok && psvi.maxLength) ok = v.length <= parseInt(psvi.maxLength, 10);
	c.classList.toggle('xdoc_error', !ok);
	c.style.outline = ok ? '' : '1px dashed red';
}

function ObtaLio_OnClick(event, c, kind) {
	if (/^(checkbox|radio)$/i.test(c.type || '')) ObtaLio_OnControlChange(event, c);
	return true;
}
function ObtaLio_OnFocus(event, c, kind) {
	ObtaLio_FocusControlId = c.id;
	ObtaLio_ShowArrow(c);
	return true;
}
function ObtaLio_OnBlur(event, c, kind) {
	// a value kept over an answer (ObtaLio_Replace) has no change event of its own
	var field = ObtaLio_Field(c.id);
	if (field && !/^(checkbox|radio)$/i.test(c.type || '') && ObtaLio_ControlValue(c) != field.value) ObtaLio_OnControlChange(event, c);
	return true;
}
function ObtaLio_OnMouseOver(event, c, kind) { return true; }
function ObtaLio_OnKeyPress(event, c) { return true; }
function ObtaLio_OnKeyUp(event, c, kind) { return true; }
function ObtaLio_OnKeyDown(event, c) {
	if (event.key != 'Enter' || /textarea/i.test(c.tagName)) return true;
	// Enter in an item of a bulleted or numbered list adds an item (xTextList); elsewhere it must not submit the page
	event.preventDefault();
	ObtaLio_List('xdoc_data_list_id_array').forEach(function (item) {
		var p = item.split(ObtaLio_INNER_SEPARATOR);
		if (p[0] == ObtaLio_PureId(c.id))
			ObtaLio_Post('XmlToEdit', { xdoc_param_xml_to_edit_name: p[1], xdoc_param_xml_to_edit_action: 'xTextList::insert',
				xdoc_param_context_id_array: ObtaLio_ContextIdsFor(ObtaLio_AncestorIds(c), p[1]) });
	});
	return false;
}
function ObtaLio_SelectText(jetId, controlId) {
	var c = ObtaLio_$(jetId) || ObtaLio_$(controlId);
	if (c) { c.focus(); if (c.select) c.select(); }
}

// the date picker (FormBuildBrowserInitIdsWorker): the DTPicker's button opens the browser's own calendar
function ObtaLio_AttachDatePicker(id) {
	var c = ObtaLio_$(id), box = c && c.parentNode;
	var button = box && box.querySelector('[' + ObtaLio_Xd('xctname').replace(':', '\\:') + '="DTPicker_DTButton"]');
	if (!button || button.obtalioPicker) return;
	button.obtalioPicker = true;
	button.onclick = function () {
		var d = document.createElement('input');
		d.type = 'date';
		d.style.cssText = 'position:absolute;opacity:0;width:1px;height:1px;';
		button.parentNode.insertBefore(d, button);
		d.onchange = function () {
			c.value = d.value;
			c.setAttribute('xdoc_iso_value', '1');
			ObtaLio_OnControlChange(null, c);
			c.removeAttribute('xdoc_iso_value');
			d.parentNode.removeChild(d);
		};
		if (d.showPicker) d.showPicker(); else d.focus();
		return false;
	};
}

// ---- buttons (XSNViewFormatButtonWorker): the button's name is its xd:CtrlId, its source the nearest node
function ObtaLio_ButtonParams(btn) {
	var ids = ObtaLio_AncestorIds(btn.parentNode);
	return { xdoc_param_button: btn.getAttribute(ObtaLio_Xd('CtrlId')) || btn.id, xdoc_param_button_source: ids.length ? ids[0] : '' };
}
function ObtaLio_DoButton(btn) {
	var onClick = ObtaLio_OnClickTable[ObtaLio_$('xdoc_param_view_id').value + '#' + btn.getAttribute(ObtaLio_Xd('CtrlId'))];
	if (onClick && onClick(btn) === false) return false;
	return ObtaLio_Post('Button', ObtaLio_ButtonParams(btn));
}
function ObtaLio_DoButtonDirect(button, source) {
	return ObtaLio_Post('Button', { xdoc_param_button: button, xdoc_param_button_source: source });
}
function ObtaLio_HasErrors() { return !ObtaLio_NoValidation && !!ObtaLio_$(ObtaLio_ViewId).querySelector('.xdoc_error'); }
function ObtaLio_DoSubmit(btn) {
	if (ObtaLio_ValidSubmit && ObtaLio_HasErrors()) { alert(ObtaLio_LocalResources['CorrectFirstMessage']); return false; }
	return ObtaLio_Post('Submit', btn ? ObtaLio_ButtonParams(btn) : {});
}
function ObtaLio_DoSubmitDirect() { return ObtaLio_Post('Submit', {}); }
function ObtaLio_SubmitToHost(btn) {
	ObtaLio_SyncFields();
	var host = btn.closest('form');
	if (host) host.submit();
	return false;
}
function ObtaLio_DoQuery(btn) { return ObtaLio_Post('Query', {}); }
function ObtaLio_DoQueryDirect() { return ObtaLio_Post('Query', {}); }
function ObtaLio_DoNew(btn) { return ObtaLio_Post('New', {}); }
function ObtaLio_DoRefresh(btn) { return ObtaLio_Post('Refresh', {}); }
function ObtaLio_Refresh() { return ObtaLio_Post('Refresh', {}); }
function ObtaLio_RebuildByCommand(command) { return ObtaLio_Post('Rebuild', { xdoc_param_rebuild_command: command }); }
function ObtaLio_DoSwitchView(viewId) {
	if (ObtaLio_ViewSwitchValidation && ObtaLio_HasErrors()) { alert(ObtaLio_LocalResources['CorrectFirstMessage']); return false; }
	return ObtaLio_Post('View', { xdoc_param_view_id: viewId });
}
function ObtaLio_OnButtonMouseDown(event, btn) { return true; }
function ObtaLio_OnButtonFocus(event, btn) { return true; }
function ObtaLio_OnPictureButtonMouseOver(btn) { btn.style.opacity = '0.8'; }
function ObtaLio_OnPictureButtonMouseOut(btn) { btn.style.opacity = ''; }

function ObtaLio_OpenNewForm(publishUrl, same) {
	var url = new URL(location.href);
	url.searchParams.set('xdoc_param_xsn_uri', decodeURIComponent(publishUrl.replace(/\+/g, ' ')));
	url.searchParams.delete('xdoc_param_xml');
	window.open(url.toString());
}
function ObtaLio_Try2CloseWindow(prompt) {
	if (prompt && !confirm('Close the form? Changes that were not saved are lost.')) return;
	window.close();
}

// ---- xmlToEdit: placeholders ("Insert item") and the context menu (XSNManifestMenuBuildWorker)
function ObtaLio_OnPlaceholderClick(event, el) {
	if (event) event.preventDefault();
	var name = el.getAttribute(ObtaLio_Xd('xmlToEdit')), action = el.getAttribute(ObtaLio_Xd('action'));
	return ObtaLio_Post('XmlToEdit', { xdoc_param_xml_to_edit_name: name, xdoc_param_xml_to_edit_action: action,
		xdoc_param_context_id_array: ObtaLio_ContextIdsFor(ObtaLio_AncestorIds(el.parentNode), name) });
}
function ObtaLio_OnPlaceholderKeydown(event, el) {
	if (event.key == 'Enter' || event.key == ' ') ObtaLio_OnPlaceholderClick(event, el);
}
function ObtaLio_DisableContextMenu(event) { event.preventDefault(); return false; }

function ObtaLio_OnContextMenu(event) {
	var view = ObtaLio_$(ObtaLio_ViewId);
	if (ObtaLio_ReplaceBrowserContextMenu === false || !view || !view.contains(event.target)) return;
	event.preventDefault();
	ObtaLio_ShowMenu(event.target, event.pageX, event.pageY);
}

// shows the view's menu with the items that apply where it was opened
function ObtaLio_ShowMenu(target, x, y) {
	var menu = ObtaLio_$('xdoc_menu');
	if (!menu) return;
	ObtaLio_HideMenu();
	ObtaLio_ContextIds = ObtaLio_AncestorIds(target);
	var table = menu.querySelector('table'), shown = 0, last = null;
	table.querySelectorAll(':scope > tbody > tr, :scope > tr').forEach(function (tr) {
		var action = tr.getAttribute('action'), name = tr.getAttribute('xmltoedit'), show = !!action || tr.getAttribute('type') == 'group';
		if (name) {
			var ids = ObtaLio_List(name + (action == 'insert' ? '_container' : '_item'));
			show = ObtaLio_ContextIds.some(function (id) { return ids.indexOf(id) >= 0; });
		}
		if (action == 'none') show = shown > 0 && last != 'none';
		tr.style.display = show ? '' : 'none';
		if (show) { shown++; last = action; }
	});
	if (!shown) return;
	table.style.left = x + 'px';
	table.style.top = y + 'px';
	table.style.display = 'block';
}
function ObtaLio_HideMenu() {
	var menu = ObtaLio_$('xdoc_menu');
	if (menu) menu.querySelectorAll('table').forEach(function (t) { t.style.display = 'none'; });
}
function ObtaLio_MenuOver(event, tr) {
	tr.style.backgroundColor = '#FFEEC2';
	tr.style.borderColor = '#4B4B6F';
	if (tr.getAttribute('type') == 'group') {
		var sub = ObtaLio_$(tr.id.replace('menu', 'group')), r = tr.getBoundingClientRect();
		if (sub) { sub.style.left = (r.right + window.scrollX) + 'px'; sub.style.top = (r.top + window.scrollY) + 'px'; sub.style.display = 'block'; }
	}
}
function ObtaLio_MenuOut(event, tr) { tr.style.backgroundColor = ''; tr.style.borderColor = '#FFFFFF'; }
function ObtaLio_OnMenuClick(event, tr) {
	if (tr.getAttribute('type') == 'group') return;
	var action = tr.getAttribute('action'), component = tr.getAttribute('component'), name = tr.getAttribute('xmltoedit');
	ObtaLio_HideMenu();
	if (action == 'switchView') ObtaLio_DoSwitchView(component);
	// only Internet Explorer shows MHT; other browsers get the HTML printable version
	else if (action == 'printableVersion') ObtaLio_DoButtonDirect(/MSIE |Trident\//.test(navigator.userAgent) ? 'ObtaLio_ExportMHT' : 'ObtaLio_ExportHTML4FF', '');
	else if (action == 'noErrorFormatting') ObtaLio_$(ObtaLio_ViewId).classList.toggle('xdoc_no_error_formatting');
	else if (name && component == 'xFileAttachment') ObtaLio_FileMenu(action);
	else if (name) ObtaLio_Post('XmlToEdit', { xdoc_param_xml_to_edit_name: name, xdoc_param_xml_to_edit_action: component + '::' + action,
		xdoc_param_context_id_array: ObtaLio_ContextIdsFor(ObtaLio_ContextIds, name) });
}

// the arrow beside a control inside an item opens the menu without a right click
function ObtaLio_ShowArrow(c) {
	var arrow = ObtaLio_$('xdoc_menu_arrow');
	if (arrow) arrow.style.display = 'none';
	if (ObtaLio_ShowMenuArrow === false || !ObtaLio_$('xdoc_menu')) return;
	var ids = ObtaLio_AncestorIds(c), names = ObtaLio_List('xdoc_data_xmltoedit_name_array');
	if (!names.some(function (n) { var items = ObtaLio_List(n + '_item'); return ids.some(function (id) { return items.indexOf(id) >= 0; }); })) return;
	if (!arrow) {
		arrow = document.createElement('span');
		arrow.id = 'xdoc_menu_arrow';
		arrow.className = 'xdoc_menu_arrow';
		arrow.textContent = '\u25BE';
		arrow.title = 'Menu';
		arrow.style.cssText = 'position:absolute;cursor:pointer;z-index:98;font-size:12px;border:1px solid #8A867A;background:#fff;padding:0 2px;';
		arrow.onmousedown = function (e) { e.preventDefault(); };
		arrow.onclick = function (e) {
			var r = arrow.getBoundingClientRect();
			ObtaLio_ShowMenu(arrow.control, r.left + window.scrollX, r.bottom + window.scrollY);
		};
		document.body.appendChild(arrow);
	}
	var r = c.getBoundingClientRect();
	arrow.control = c;
	arrow.style.left = (r.right + window.scrollX + 2) + 'px';
	arrow.style.top = (r.top + window.scrollY) + 'px';
	arrow.style.display = '';
}

// ---- files and pictures: posted with xdoc_param_command File (PostedFileEncodeWorker); the answer's
// file_content becomes the node's value, which a refresh shows
function ObtaLio_Upload(type, id, file, ink) {
	var body = new FormData();
	ObtaLio_Inputs().forEach(function (p) { if (!/^xdoc_doc/.test(p[0])) body.append(p[0], p[1]); });
	body.set('xdoc_param_command', 'File');
	body.append('xdoc_param_uploadfile_type', type);
	if (file) body.append('UploadFile', file); else body.append('UploadInk', ink);
	ObtaLio_Postbacking = 1;
	ObtaLio_StartProgress();
	ObtaLio_Fetch(ObtaLio_$('xdoc_param_action').value, body, function (text) {
		ObtaLio_Postbacking = 0;
		ObtaLio_StopProgress();
		var doc = new DOMParser().parseFromString(text, 'text/html'), content = doc.getElementById('file_content');
		if (!content) { ObtaLio_Failed(text); return; }
		ObtaLio_$(ObtaLio_DocId + ObtaLio_PureId(id)).value = content.textContent;
		ObtaLio_Post('Refresh', { xdoc_param_update_id: id });
	});
}
function ObtaLio_ChooseFile(type, id, accept) {
	var input = document.createElement('input');
	input.type = 'file';
	if (accept) input.accept = accept.split(/[ ,;]+/).filter(Boolean).map(function (t) { return '.' + t; }).join(',');
	input.onchange = function () { if (input.files.length) ObtaLio_Upload(type, id, input.files[0]); };
	input.click();
}
function ObtaLio_AttachFile(a) {
	var c = a.closest('[allowedFileTypes]');
	ObtaLio_ChooseFile('xFileAttachment', a.id, c ? c.getAttribute('allowedFileTypes') : null);
	return false;
}
// the file attachment's menu: open or save the file, remove it (the node becomes empty), attach another
function ObtaLio_FileMenu(action) {
	var id = ObtaLio_ContextIds[0], link = id && ObtaLio_$(id);
	if (action == 'open' || action == 'saveAs') { if (link && link.href) window.open(link.href); }
	else if (action == 'remove') { ObtaLio_Field(id).value = ''; ObtaLio_Post('Refresh', { xdoc_param_update_id: id }); }
	else if (link) ObtaLio_AttachFile(link);
}
function ObtaLio_OnInlinePictureClick(event, c, kind) { ObtaLio_ChooseFile('xImage', c.id, 'jpg gif png bmp'); }
function ObtaLio_OnLinkedPictureClick(event, c, kind) {
	var url = prompt('Picture address:', ObtaLio_Field(c.id) ? ObtaLio_Field(c.id).value : '');
	if (url == null) return;
	ObtaLio_Field(c.id).value = url;
	ObtaLio_Post('Refresh', { xdoc_param_update_id: c.id });
}
// an ink picture is drawn on a canvas and posted as UploadInk
function ObtaLio_OnInkPictureClick(event, c, kind) {
	var pad = document.createElement('div');
	pad.style.cssText = 'position:fixed;left:30%;top:20%;z-index:101;background:#fff;border:1px solid #666;padding:6px;';
	pad.innerHTML = '<canvas width="320" height="200" style="border:1px solid #ccc;touch-action:none"></canvas><br><button type="button">OK</button> <button type="button">Cancel</button>';
	document.body.appendChild(pad);
	var canvas = pad.querySelector('canvas'), g = canvas.getContext('2d'), down = false;
	g.fillStyle = '#fff'; g.fillRect(0, 0, 320, 200);
	canvas.onpointerdown = function (e) { down = true; g.beginPath(); g.moveTo(e.offsetX, e.offsetY); };
	canvas.onpointermove = function (e) { if (down) { g.lineTo(e.offsetX, e.offsetY); g.stroke(); } };
	canvas.onpointerup = function () { down = false; };
	var buttons = pad.querySelectorAll('button');
	buttons[1].onclick = function () { document.body.removeChild(pad); };
	buttons[0].onclick = function () {
		document.body.removeChild(pad);
		ObtaLio_Upload('xImage', c.id, null, canvas.toDataURL('image/png').split(',')[1]);
	};
}
function ObtaLio_InkControls() {
	var xct = ObtaLio_Xd('xctname');
	return Array.prototype.filter.call(ObtaLio_$(ObtaLio_ViewId).querySelectorAll('img[id]'), function (c) {
		return (c.getAttribute(xct) || '').toLowerCase() == 'inkpicture' && ObtaLio_Field(c.id);
	});
}
// the ink pictures' values (BASE64 GIF) become image urls (LoadInkPictures, InkPicturesLoadWorker)
function ObtaLio_LoadInkPictures() {
	var inks = ObtaLio_InkControls();
	if (!inks.some(function (c) { return ObtaLio_Field(c.id).value.length > 0; })) return;
	var body = new URLSearchParams();
	body.append('xdoc_param_command', 'LoadInkPictures');
	body.append('xdoc_param_form_id', ObtaLio_$('xdoc_param_form_id').value);
	inks.forEach(function (c) { body.append('UploadInk', ObtaLio_Field(c.id).value); });
	ObtaLio_Fetch(ObtaLio_$('xdoc_param_action').value, body, function (text) {
		var doc = new DOMParser().parseFromString(text, 'text/html'), urls = [];
		for (var i = 0; doc.getElementById('ink_picture_' + i); i++) urls.push(doc.getElementById('ink_picture_' + i).textContent);
		ObtaLio_InkPicturesLoaded(urls);
	});
}
function ObtaLio_InkPicturesLoaded(urls) {
	ObtaLio_InkControls().forEach(function (c, i) { if (urls[i]) c.src = urls[i]; });
}

// ---- people picker (XSNViewFormatPNGPickerWorker) and item picker (XSNViewFormatEXIPickerWorker): a small dialog
// searches (SearchPrincipals / SearchEXIItems), the answer calls ObtaLio_ShowPNGPrincipals / ObtaLio_ShowEXIItems
function ObtaLio_PickerDialog(search, add) {
	var box = document.createElement('div');
	box.style.cssText = 'position:fixed;left:30%;top:20%;z-index:101;background:#fff;border:1px solid #666;padding:6px;min-width:300px;';
	box.innerHTML = '<input type="text" style="width:200px"> <button type="button">Find</button> <button type="button">Close</button><div style="max-height:240px;overflow:auto"></div>';
	document.body.appendChild(box);
	var text = box.querySelector('input'), buttons = box.querySelectorAll('button'), list = box.querySelector('div');
	var dialog = {
		EnableFindButton: function () { buttons[0].disabled = false; },
		show: function (items) {
			list.innerHTML = '';
			items.forEach(function (item) {
				var row = document.createElement('div');
				row.textContent = item.label;
				row.style.cursor = 'pointer';
				row.onclick = function () { dialog.close(); add(item); };
				list.appendChild(row);
			});
		},
		close: function () { if (box.parentNode) document.body.removeChild(box); ObtaLio_CurrentDialog = null; }
	};
	buttons[0].onclick = function () { buttons[0].disabled = true; search(text.value); };
	buttons[1].onclick = dialog.close;
	text.onkeydown = function (e) { if (e.key == 'Enter') { e.preventDefault(); buttons[0].onclick(); } };
	ObtaLio_CurrentDialog = dialog;
	text.focus();
}
function ObtaLio_XmlText(s) { return String(s).replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;'); }
function ObtaLio_OnPNGPickerClick(event, btn) {
	if (event) event.preventDefault();
	var tr = btn.closest('[pngid]'), contextId = tr.getAttribute('contextid'), pngId = tr.getAttribute('pngid');
	ObtaLio_PickerDialog(function (text) {
		ObtaLio_Post('SearchPrincipals', { xdoc_param_png_id: pngId, xdoc_param_png_search_text: text });
	}, function (p) {
		ObtaLio_Post('AddPrincipals', { xdoc_param_png_id: pngId, xdoc_param_png_context_id: contextId,
			xdoc_param_png_added_xml: '<Principals><Principal><DisplayName>' + ObtaLio_XmlText(p.DisplayName) + '</DisplayName><AccountName>'
				+ ObtaLio_XmlText(p.AccountName) + '</AccountName><PrincipalType>' + ObtaLio_XmlText(p.PrincipalType) + '</PrincipalType></Principal></Principals>' });
	});
	return false;
}
function ObtaLio_ShowPNGPrincipals(principals) {
	if (ObtaLio_CurrentDialog) ObtaLio_CurrentDialog.show(principals.map(function (p) { p.label = p.DisplayName + ' (' + p.AccountName + ')'; return p; }));
}
function ObtaLio_OnEXIPickerClick(event, btn) {
	if (event) event.preventDefault();
	var tr = btn.closest('[exiid]'), contextId = tr.getAttribute('contextid'), exiId = tr.getAttribute('exiid');
	ObtaLio_PickerDialog(function (text) {
		ObtaLio_Post('SearchEXIItems', { xdoc_param_exi_id: exiId, xdoc_param_exi_search_text: text });
	}, function (item) {
		ObtaLio_Post('AddEXIItems', { xdoc_param_exi_id: exiId, xdoc_param_exi_context_id: contextId,
			xdoc_param_exi_added_xml: '<Items><Item><Id>' + ObtaLio_XmlText(item.Id) + '</Id><DisplayName>' + ObtaLio_XmlText(item.DisplayName)
				+ '</DisplayName><EIR>' + ObtaLio_XmlText(item.EIR) + '</EIR></Item></Items>' });
	});
	return false;
}
// items: { Headers: [{ Name, IsIdentifierSet }], Rows: [{ Fields: [...], EIR }] } (EXISearchItemsWorker)
function ObtaLio_ShowEXIItems(items) {
	if (!ObtaLio_CurrentDialog || !items) return;
	var key = Math.max(0, items.Headers.findIndex(function (h) { return h.IsIdentifierSet; }));
	var label = items.Headers.findIndex(function (h) { return !h.IsIdentifierSet; });
	ObtaLio_CurrentDialog.show(items.Rows.map(function (r) {
		return { Id: r.Fields[key], DisplayName: r.Fields[label < 0 ? key : label], EIR: r.EIR, label: r.Fields.join(' | ') };
	}));
}
// a picked item shows its delete button while it is selected
function ObtaLio_OnPNGItemClick(a) { var img = a.querySelector('img'); if (img) img.style.display = 'inline'; return false; }
function ObtaLio_OnPNGItemBlur(a) { var img = a.querySelector('img'); if (img) setTimeout(function () { img.style.display = 'none'; }, 200); }
function ObtaLio_OnPNGItemDelete(img) {
	var tr = img.closest('[pngid]');
	ObtaLio_Post('DeletePrincipal', { xdoc_param_png_id: tr.getAttribute('pngid'), xdoc_param_png_context_id: tr.getAttribute('contextid'),
		xdoc_param_png_account_id: img.getAttribute('acccountid') });
}
function ObtaLio_OnEXIItemClick(a) { return ObtaLio_OnPNGItemClick(a); }
function ObtaLio_OnEXIItemBlur(a) { ObtaLio_OnPNGItemBlur(a); }
function ObtaLio_OnEXIItemDelete(img) {
	var tr = img.closest('[exiid]');
	ObtaLio_Post('DeleteEXIItem', { xdoc_param_exi_id: tr.getAttribute('exiid'), xdoc_param_exi_context_id: tr.getAttribute('contextid'),
		xdoc_param_exi_entity_id: img.getAttribute('entityid1') });
}

// ---- a data connection answered 401: the service's script asks for a login with IE's showModalDialog
// (js/unauthorized_dialog.htm, arguments [window, connections]); here the browser's prompts ask instead,
// and the login goes with the next post-back as xdoc_param_unauth_* (DataWebUnauthorizedWorker)
if (!window.showModalDialog) window.showModalDialog = function (url, args, features) {
	if (String(url).indexOf('unauthorized_dialog.htm') < 0 || !args) return null;
	var connections = args[1];
	for (var i = 0; i < connections.length; i++) {
		var c = connections[i];
		var user = prompt('User name for ' + c.name + (c.realm ? ' (' + c.realm + ')' : '') + ':', '');
		if (user == null) return 0;
		var password = prompt('Password for ' + user + ':', '');
		if (password == null) return 0;
		ObtaLio_SetParam('xdoc_param_unauth_name' + i, c.name);
		ObtaLio_SetParam('xdoc_param_unauth_auth' + i, c.auth);
		ObtaLio_SetParam('xdoc_param_unauth_realm' + i, c.realm);
		ObtaLio_SetParam('xdoc_param_unauth_username' + i, user);
		ObtaLio_SetParam('xdoc_param_unauth_password' + i, password);
	}
	return 1;
};
