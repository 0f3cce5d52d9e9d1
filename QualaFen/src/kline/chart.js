// Draws candles (bars: {t,o,h,l,c,v} arrays, as the chart handlers answer) on a canvas; shared by the chart pages.
function drawBars(canvas, bars, opts) {
  opts = opts || {};
  const w = canvas.width = canvas.clientWidth, h = canvas.height = canvas.clientHeight, g = canvas.getContext('2d');
  g.clearRect(0, 0, w, h);
  const n = bars && bars.t ? bars.t.length : 0;
  if (!n) { g.fillStyle = '#888'; g.fillText(opts.empty || 'no data', 8, h / 2); return; }
  const lo = Math.min(...bars.l), hi = Math.max(...bars.h), y = v => h - 4 - (v - lo) / ((hi - lo) || 1) * (h - 8), step = w / n;
  const vmax = Math.max(...bars.v) || 1;
  for (let i = 0; i < n; i++) {
    const x = i * step + step / 2, up = bars.c[i] >= bars.o[i];
    g.strokeStyle = g.fillStyle = up ? '#26a69a' : '#ef5350';
    if (opts.volume) { g.globalAlpha = 0.3; g.fillRect(x - step * 0.35, h - bars.v[i] / vmax * h / 4, step * 0.7, bars.v[i] / vmax * h / 4); g.globalAlpha = 1; }
    if (opts.area) continue;
    g.beginPath(); g.moveTo(x, y(bars.h[i])); g.lineTo(x, y(bars.l[i])); g.stroke();
    g.fillRect(x - step * 0.35, Math.min(y(bars.o[i]), y(bars.c[i])), step * 0.7, Math.max(1, Math.abs(y(bars.o[i]) - y(bars.c[i]))));
  }
  const line = (vals, color) => { g.strokeStyle = color; g.beginPath(); vals.forEach((v, i) => v != null && (i ? g.lineTo(i * step + step / 2, y(v)) : g.moveTo(step / 2, y(v)))); g.stroke(); };
  if (opts.area) line(bars.c, '#2962ff');
  if (opts.lines) opts.lines.forEach(p => line(bars.c.map(() => p), '#9e9e9e'));
  if (opts.sma) line(bars.c.map((_, i) => i + 1 < opts.sma ? null : bars.c.slice(i + 1 - opts.sma, i + 1).reduce((a, b) => a + b) / opts.sma), '#ff9800');
  g.fillStyle = '#888'; g.fillText(bars.c[n - 1], w - 60, 12);
}
// Seconds of one bar of a chart resolution ("1", "60" minutes, "1D", "1W", "1M").
function barSeconds(r) { const n = parseInt(r) || 1; return /D$/.test(r) ? n * 86400 : /W$/.test(r) ? n * 604800 : /M$/.test(r) ? n * 2592000 : n * 60; }
// Merges one pushed bar (time in seconds) into bars: replaces the last one of the same time or appends it.
function mergeBar(bars, t, o, h, l, c, v) {
  const i = bars.t.length - 1;
  if (i >= 0 && bars.t[i] === t) { bars.o[i] = o; bars.h[i] = h; bars.l[i] = l; bars.c[i] = c; bars.v[i] = v; }
  else if (i < 0 || bars.t[i] < t) { bars.t.push(t); bars.o.push(o); bars.h.push(h); bars.l.push(l); bars.c.push(c); bars.v.push(v); }
}
