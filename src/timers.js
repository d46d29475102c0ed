/*
 * Machine Speed: the timer box in the game's web UI. Defines window.__slmachinetimers with
 * set(state), where state is the object PageState.Json writes: the shredder's speed, the brew's
 * total and time left, and the dye's per bucket, total, this bucket's and all that is left, in
 * whole seconds, each null when not shown. The numbers go into a small fixed box, which is hidden
 * when all three are null. Running the script again removes the earlier box first; its own errors
 * are posted as "slmod|machinespeed|diag|TEXT" instead of thrown.
 */
(function () {
  var BOX_ID = 'slmachinetimers-box';

  function post(text) {
    try { if (window.vuplex) window.vuplex.postMessage('slmod|machinespeed|' + text); } catch (e) { }
  }

  function guard(fn) {
    return function () {
      try { return fn.apply(this, arguments); }
      catch (e) { post('diag|' + (e && e.message ? e.message : String(e))); }
    };
  }

  function clock(s) {
    s = Math.max(0, Math.ceil(s));
    var h = Math.floor(s / 3600), m = Math.floor(s / 60) % 60, r = s % 60;
    return h + ':' + (m < 10 ? '0' : '') + m + ':' + (r < 10 ? '0' : '') + r;
  }

  function line(box, text, seconds) {
    if (seconds === null || seconds === undefined) return;
    var div = document.createElement('div');
    div.textContent = typeof seconds === 'number' ? '  ' + text + ' ' + clock(seconds) : text;
    box.appendChild(div);
  }

  guard(function () {
    var old = document.getElementById(BOX_ID);
    if (old && old.parentNode) old.parentNode.removeChild(old);
    var box = document.createElement('div');
    box.id = BOX_ID;
    box.style.cssText = 'position:fixed;right:12px;bottom:80px;z-index:2147482999;display:none;' +
      'pointer-events:none;background:rgba(20,24,30,0.85);color:#eee;font:13px monospace;' +
      'padding:6px 10px;border-radius:5px;white-space:pre;';
    (document.body || document.documentElement).appendChild(box);

    window.__slmachinetimers = {
      set: guard(function (state) {
        if (typeof state === 'string') state = JSON.parse(state);
        state = state || {};
        while (box.firstChild) box.removeChild(box.firstChild);
        if (typeof state.shredder === 'number') {
          line(box, 'Shredder 粉碎机 x' + Math.round(state.shredder * 100) / 100, true);
        }
        var b = state.brew;
        if (b) {
          line(box, 'Brew 酿酒', true);
          line(box, 'Total 总计', b.preview);
          line(box, 'Left 剩余', b.remain);
        }
        var d = state.dye;
        if (d) {
          line(box, 'Dye 染色', true);
          line(box, 'Per bucket 每桶', d.perBucket);
          line(box, 'Total 总计', d.preview);
          line(box, 'This bucket 本桶', d.bucketRemain);
          line(box, 'All left 全部剩余', d.totalRemain);
        }
        box.style.display = box.firstChild ? 'block' : 'none';
      })
    };
  })();
})();
