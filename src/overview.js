/*
 * Machine Speed: the Machines window in the game's web UI. Defines window.__slmachineoverview with
 * open(view), setData(view), close(), status(text), live(isLive, title, tip) and badge(working,
 * needs). While live a HUD button shows the counts and posts "toggle" when clicked. The window
 * draws the view JSON that OverviewView.Write makes; its buttons post "close", "rush|KIND|ID" and
 * "collect|KIND|ID". Every message starts with "slmod|machinespeed|". All words come from the view
 * or the arguments, and data reaches the DOM only through textContent. Running the script again
 * removes the earlier copy's nodes first; it posts "ready" once installed, and its own errors are
 * posted as "diag|TEXT" instead of thrown.
 */
(function () {
  var PREFIX = 'slmod|machinespeed|';
  var HUD_ID = 'slmachineoverview-hud';
  var WIN_ID = 'slmachineoverview-win';

  function post(text) {
    try { if (window.vuplex) window.vuplex.postMessage(PREFIX + text); } catch (e) { }
  }

  function guard(fn) {
    return function () {
      try { return fn.apply(this, arguments); }
      catch (e) { post('diag|' + (e && e.message ? e.message : String(e))); }
    };
  }

  function drop(id) {
    var node = document.getElementById(id);
    if (node && node.parentNode) node.parentNode.removeChild(node);
  }

  function el(tag, style, text) {
    var node = document.createElement(tag);
    if (style) node.style.cssText = style;
    if (text !== undefined && text !== null && text !== '') node.textContent = String(text);
    return node;
  }

  function host() { return document.body || document.documentElement; }

  var BUTTON = 'pointer-events:auto;cursor:pointer;font:inherit;color:#fff;background:#3a5a7a;' +
    'border:1px solid #6a8aaa;border-radius:4px;padding:2px 8px;margin-left:6px;';
  var OFF = 'pointer-events:auto;cursor:default;font:inherit;color:#aaa;background:#444;' +
    'border:1px solid #555;border-radius:4px;padding:2px 8px;margin-left:6px;';

  guard(install)();

  function install() {
    drop(HUD_ID);
    drop(WIN_ID);

    var hud = el('button', BUTTON + 'position:fixed;top:64px;right:12px;z-index:2147483000;' +
      'display:none;font:14px sans-serif;padding:4px 10px;');
    hud.id = HUD_ID;
    var hudTitle = el('span');
    var hudWorking = el('span', 'margin-left:6px;padding:0 5px;border-radius:8px;background:#2e7d32;');
    var hudNeeds = el('span', 'margin-left:4px;padding:0 5px;border-radius:8px;background:#c62828;');
    hud.appendChild(hudTitle);
    hud.appendChild(hudWorking);
    hud.appendChild(hudNeeds);
    hud.onclick = guard(function () { post('toggle'); });
    host().appendChild(hud);

    var win = el('div', 'position:fixed;top:10%;left:50%;transform:translateX(-50%);width:560px;' +
      'max-width:90%;max-height:80%;overflow:auto;z-index:2147483001;display:none;pointer-events:auto;' +
      'background:rgba(20,24,30,0.96);color:#eee;font:14px sans-serif;border:1px solid #556;' +
      'border-radius:6px;padding:10px 14px;box-sizing:border-box;');
    win.id = WIN_ID;
    host().appendChild(win);

    var statusText = '';
    var statusLine = null;

    function timeText(time) {
      var box = el('span', 'margin-right:10px;');
      if (!time) return box;
      box.appendChild(el('b', '', time.value));
      box.appendChild(el('span', 'color:#aaa;margin-left:4px;', time.word));
      return box;
    }

    function row(r) {
      var box = el('div', 'display:flex;align-items:flex-start;padding:6px 0;border-top:1px solid #333;');
      if (r.icon) {
        var img = el('img', 'width:36px;height:36px;margin-right:8px;flex:none;');
        img.src = r.icon;
        img.alt = '';
        box.appendChild(img);
      }
      var body = el('div', 'flex:1;min-width:0;');
      var head = el('div');
      head.appendChild(el('b', '', r.name));
      if (r.product) head.appendChild(el('span', 'color:#bbb;margin-left:6px;', r.product));
      body.appendChild(head);
      if (r.stateText) body.appendChild(el('div', 'color:#9cf;', r.stateText));
      if (r.hint) body.appendChild(el('div', 'color:#fc6;', r.hint));
      if (typeof r.progress === 'number') {
        var bar = el('div', 'height:5px;background:#333;border-radius:3px;margin:3px 0;');
        var pct = Math.max(0, Math.min(1, r.progress)) * 100;
        bar.appendChild(el('div', 'height:100%;background:#4caf50;border-radius:3px;width:' + pct + '%;'));
        body.appendChild(bar);
      }
      if (r.time && r.time.main) {
        var times = el('div');
        times.appendChild(timeText(r.time.main));
        if (r.time.other) times.appendChild(timeText(r.time.other));
        body.appendChild(times);
      }
      box.appendChild(body);

      var actions = el('div', 'flex:none;text-align:right;');
      if (r.rush) {
        var rush = el('button', r.rush.ok ? BUTTON : OFF, r.rush.label + ' ' + r.rush.cost);
        rush.disabled = !r.rush.ok;
        if (r.rush.tip) rush.title = r.rush.tip;
        rush.onclick = guard(function () { if (r.rush.ok) post('rush|' + r.kind + '|' + r.id); });
        actions.appendChild(rush);
        if (r.rush.why) actions.appendChild(el('div', 'color:#f88;font-size:12px;', r.rush.why));
      }
      if (r.collect) {
        var collect = el('button', BUTTON, r.collect);
        collect.onclick = guard(function () { post('collect|' + r.kind + '|' + r.id); });
        actions.appendChild(collect);
      }
      box.appendChild(actions);
      return box;
    }

    function draw(view) {
      view = view || {};
      while (win.firstChild) win.removeChild(win.firstChild);

      var top = el('div', 'display:flex;align-items:center;margin-bottom:6px;');
      top.appendChild(el('b', 'flex:1;font-size:17px;', view.title));
      var x = el('button', BUTTON, '\u00d7');
      if (view.toClose) x.appendChild(el('span', 'color:#ccc;margin-left:4px;font-size:12px;', view.toClose));
      x.onclick = guard(function () { post('close'); });
      top.appendChild(x);
      win.appendChild(top);

      var plate = el('div', 'display:flex;justify-content:space-between;margin-bottom:4px;');
      var points = el('span');
      if (view.points !== '' && view.points !== undefined && view.points !== null) {
        points.appendChild(el('span', 'color:#aaa;margin-right:6px;', view.pointsLabel));
        points.appendChild(el('b', '', view.points));
      }
      plate.appendChild(points);
      plate.appendChild(el('span', view.needYou ? 'color:#fc6;' : 'color:#aaa;', view.needYou || view.atHome));
      win.appendChild(plate);

      if (view.note) win.appendChild(el('div', 'color:#ccc;margin:8px 0;', view.note));
      statusLine = el('div', 'color:#9f9;margin:4px 0;', statusText);
      win.appendChild(statusLine);

      var groups = [['needs', view.needsTitle], ['working', view.workingTitle], ['idle', view.idleTitle]];
      var rows = view.rows || [];
      for (var g = 0; g < groups.length; g++) {
        var section = null;
        for (var i = 0; i < rows.length; i++) {
          if (rows[i].group !== groups[g][0]) continue;
          if (!section) {
            section = el('div', 'margin-top:8px;');
            section.appendChild(el('div', 'font-weight:bold;color:#ddd;margin-bottom:2px;', groups[g][1]));
            win.appendChild(section);
          }
          section.appendChild(row(rows[i]));
        }
      }
    }

    window.__slmachineoverview = {
      open: guard(function (view) { statusText = ''; draw(view); win.style.display = 'block'; }),
      setData: guard(function (view) { draw(view); }),
      close: guard(function () { win.style.display = 'none'; }),
      status: guard(function (text) {
        statusText = text || '';
        if (statusLine) statusLine.textContent = statusText;
      }),
      live: guard(function (isLive, title, tip) {
        hudTitle.textContent = title || '';
        hud.title = tip || '';
        hud.style.display = isLive ? 'block' : 'none';
      }),
      badge: guard(function (working, needs) {
        hudWorking.textContent = String(working);
        hudWorking.style.display = working > 0 ? 'inline' : 'none';
        hudNeeds.textContent = String(needs);
        hudNeeds.style.display = needs > 0 ? 'inline' : 'none';
      })
    };
    window.__slmachineoverview.badge(0, 0);
    post('ready');
  }
})();
