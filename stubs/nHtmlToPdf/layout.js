// Part of the stand-in for the HTML rendering engine nHtmlToPdf.exe: the script that the stand-in runs in the
// loaded page to measure it. It hides the elements of the hidden selectors, then returns the page size and the
// layout records of the protocol as plain arrays, in pixels of the rendered page (CSS pixels times the zoom,
// from the top left of the page or of the rendered element).
// Mapped elements: those of the mapping selectors and every element with a data-mapping-id attribute.
// Form fields carry these attributes: type, name, value, checked (only when checked), size, selected,
// option0..optionN (the option texts), text (a button's text), font-size (px), action and method (of the form).
// A control that becomes a PDF form field is not painted, so that the field takes its place.
(function (p) {
	var zoom = p.zoom, sx = window.scrollX, sy = window.scrollY, ox = 0, oy = 0;
	var out = { links: [], anchors: [], internal: [], breaks: [], bookmarks: [], toc: [], mapped: [], fields: [], hidden: [], heads: [], feet: [] };

	function all(selector) {
		try { return Array.prototype.slice.call(document.querySelectorAll(selector)); } catch (e) { return []; }
	}
	function box(r) {
		var x = Math.round((r.left + sx) * zoom), y = Math.round((r.top + sy) * zoom);
		var right = Math.round((r.right + sx) * zoom), bottom = Math.round((r.bottom + sy) * zoom);
		return [x - ox, y - oy, Math.max(1, right - x), Math.max(1, bottom - y)];
	}
	function shown(e) { return e.getClientRects().length > 0; }
	function rects(e) {
		var list = [], rs = e.getClientRects();
		for (var i = 0; i < rs.length; i++)
			if (rs[i].width > 0 && rs[i].height > 0) list.push(box(rs[i]));
		if (list.length == 0 && rs.length > 0) list.push(box(e.getBoundingClientRect()));
		return list;
	}
	function text(e) { return (e.innerText || e.textContent || '').replace(/\s+/g, ' ').trim(); }
	function cut(s, max) { return max > 0 && s.length > max ? s.substring(0, max) : s; }
	function meta(name) {
		var m = document.querySelector('meta[name="' + name + '" i]');
		return m ? (m.getAttribute('content') || '') : '';
	}
	function level(e, index) { var m = /^H([1-6])$/.exec(e.tagName); return m ? +m[1] : index + 1; }

	var de = document.documentElement, body = document.body;
	out.width = Math.round(Math.max(de.scrollWidth, body ? body.scrollWidth : 0) * zoom);
	out.height = Math.round(Math.max(de.scrollHeight, body ? body.scrollHeight : 0) * zoom);
	if (p.element) {
		var target = all(p.element)[0];
		if (!target || !shown(target)) return { missing: true };
		out.element = box(target.getBoundingClientRect());
		ox = out.element[0]; oy = out.element[1];
	}

	p.hidden.forEach(function (s) {
		all(s).forEach(function (e) {
			if (shown(e)) out.hidden.push(box(e.getBoundingClientRect()));
			e.style.setProperty('visibility', 'hidden', 'important');
		});
	});

	out.title = document.title || '';
	out.description = meta('description');
	out.keywords = meta('keywords');
	out.subject = meta('subject');
	out.author = meta('author');
	if (!p.layout) return out;

	var page = location.href.split('#')[0], linksBase = (p.linksBase || '').split('#')[0];
	all('a[href]').forEach(function (a) {
		var raw = (a.getAttribute('href') || '').trim(), href = a.href;
		if (typeof href != 'string' || !href || /^javascript:/i.test(href)) return;
		var hash = href.indexOf('#');
		var target = hash >= 0 ? href.substring(0, hash) : href;
		if (raw.charAt(0) == '#' || (hash >= 0 && (target == page || target == linksBase))) {
			var name = decodeURIComponent(href.substring(hash + 1));
			if (name) rects(a).forEach(function (r) { out.internal.push(r.concat([name])); });
		}
		else rects(a).forEach(function (r) { out.links.push(r.concat([href])); });
	});
	all('[id], a[name]').forEach(function (e) {
		if (!shown(e)) return;
		var r = box(e.getBoundingClientRect());
		if (e.id) out.anchors.push(r.concat([e.id]));
		if (e.tagName == 'A' && e.name && e.name != e.id) out.anchors.push(r.concat([e.name]));
	});

	function matches(e, selectors) {
		for (var i = 0; i < selectors.length; i++) { try { if (e.matches(selectors[i])) return true; } catch (x) { } }
		return false;
	}
	var forced = /^(page|always|left|right|recto|verso)$/;
	all('body *').forEach(function (e) {
		if (!shown(e)) return;
		var cs = getComputedStyle(e), r = null;
		function add(kind) { r = r || box(e.getBoundingClientRect()); out.breaks.push(r.concat([kind])); }
		if (forced.test(cs.breakBefore) || matches(e, p.before)) add(0);
		if (forced.test(cs.breakAfter) || matches(e, p.after)) add(1);
		if (/^avoid/.test(cs.breakInside) || matches(e, p.avoid)) add(2);
		if (p.images && /^(IMG|svg|CANVAS|VIDEO)$/.test(e.tagName)) add(3);
	});
	if (p.textLines) {
		var walker = document.createTreeWalker(body || de, NodeFilter.SHOW_TEXT), range = document.createRange(), node;
		while ((node = walker.nextNode())) {
			if (!/\S/.test(node.nodeValue) || /^(SCRIPT|STYLE|NOSCRIPT|TEXTAREA|OPTION)$/.test(node.parentNode.nodeName)) continue;
			range.selectNodeContents(node);
			var lines = range.getClientRects();
			for (var i = 0; i < lines.length; i++)
				if (lines[i].width > 0 && lines[i].height > 0) out.breaks.push(box(lines[i]).concat([4]));
		}
	}

	if (p.bookmarks) {
		var selectors = p.bookmarkSelectors.length ? p.bookmarkSelectors : ['h1', 'h2', 'h3', 'h4', 'h5', 'h6'], seen = new Set();
		if (p.defaultTitle) {
			var title = cut(document.title || p.defaultTitle, p.bookmarkLength);
			if (title) out.bookmarks.push([1, 0, 0, 1, 1, title]);
		}
		selectors.forEach(function (s, index) {
			all(s).forEach(function (e) {
				var t = cut(text(e), p.bookmarkLength);
				if (seen.has(e) || !t || !shown(e)) return;
				seen.add(e);
				out.bookmarks.push([level(e, index)].concat(box(e.getBoundingClientRect()), [t]));
			});
		});
	}
	if (p.toc) {
		all('h1, h2, h3, h4, h5, h6').forEach(function (e) {
			var t = cut(text(e), p.tocLength);
			if (t && shown(e)) out.toc.push([level(e, 0)].concat(box(e.getBoundingClientRect()), [t]));
		});
	}

	//repeated table rows: [thead box, table box, tfoot box or zeros, 1 if a tfoot] and [tfoot box, table box]; the
	//table box leaves out the caption, which is not repeated
	all('table').forEach(function (t) {
		if (!shown(t)) return;
		var r = t.getBoundingClientRect(), c = t.caption && shown(t.caption) ? t.caption.getBoundingClientRect() : null;
		if (c) r = c.top <= r.top + 1 ? { left: r.left, right: r.right, top: c.bottom, bottom: r.bottom } : { left: r.left, right: r.right, top: r.top, bottom: c.top };
		r = box(r);
		var foot = t.tFoot && shown(t.tFoot) ? box(t.tFoot.getBoundingClientRect()) : null;
		if (t.tHead && shown(t.tHead)) out.heads.push(box(t.tHead.getBoundingClientRect()).concat(r, foot || [0, 0, 0, 0], [foot ? 1 : 0]));
		if (foot) out.feet.push(foot.concat(r));
	});

	function record(e, attributes) {
		var names = Object.keys(attributes);
		return box(e.getBoundingClientRect()).concat([[e.id || '', e.getAttribute('data-mapping-id') || '', e.tagName, text(e),
			e.outerHTML, e.innerHTML, e.getAttribute('class') || ''], names.map(function (n) { return [n, attributes[n]]; })]);
	}
	function attributesOf(e) {
		var a = {};
		for (var i = 0; i < e.attributes.length; i++) a[e.attributes[i].name] = e.attributes[i].value;
		return a;
	}
	var mapped = new Set();
	p.mapping.concat(['[data-mapping-id]']).forEach(function (s) {
		all(s).forEach(function (e) {
			if (mapped.has(e) || !shown(e)) return;
			mapped.add(e);
			out.mapped.push(record(e, attributesOf(e)));
		});
	});

	if (p.forms) {
		all('input, select, textarea, button').forEach(function (e) {
			if (!shown(e) || (e.tagName == 'INPUT' && e.type == 'hidden')) return;
			var a = attributesOf(e);
			delete a.checked;
			a['font-size'] = Math.round(parseFloat(getComputedStyle(e).fontSize) * zoom) + 'px';
			if (e.name) a.name = e.name;
			if (e.tagName == 'INPUT') {
				a.type = e.type;
				a.value = e.value;
				if (e.checked) a.checked = 'checked';
			}
			if (e.tagName == 'BUTTON') {
				a.type = e.type;
				a.text = text(e);
			}
			if (e.tagName == 'SELECT') {
				a.size = String(e.multiple && e.size < 2 ? 4 : e.size || 1);
				for (var i = 0; i < e.options.length; i++) a['option' + i] = e.options[i].text;
				if (e.selectedIndex >= 0) a.selected = e.options[e.selectedIndex].text;
			}
			if (e.form) {
				a.action = e.form.action;
				a.method = e.form.method;
			}
			var r = record(e, a);
			if (e.tagName == 'TEXTAREA') r[4][5] = e.value.replace(/&/g, '&amp;').replace(/</g, '&lt;');
			out.fields.push(r);
			if (e.tagName != 'INPUT' || /^(text|email|number|search|tel|url|password|checkbox|radio|submit)$/.test(e.type)) e.style.setProperty('visibility', 'hidden', 'important');
		});
	}
	if (out.element) {
		//only what lies on the rendered element
		var w = out.element[2], h = out.element[3];
		function inside(r, i) { return r[i] < w && r[i + 1] < h && r[i] + r[i + 2] > 0 && r[i + 1] + r[i + 3] > 0; }
		['links', 'anchors', 'internal', 'breaks', 'mapped', 'fields', 'hidden'].forEach(function (n) { out[n] = out[n].filter(function (r) { return inside(r, 0); }); });
		['bookmarks', 'toc'].forEach(function (n) { out[n] = out[n].filter(function (r) { return inside(r, 1); }); });
		['heads', 'feet'].forEach(function (n) { out[n] = out[n].filter(function (r) { return inside(r, 4); }); });
	}
	return out;
})
