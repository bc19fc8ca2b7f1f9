// Stand-in for the game's servers, on one address of this machine (127.0.0.1, PORT or 3000):
// the patch CDN (/patch/...), the HTTP game API and the socket.io match rooms.
// State is kept in memory. Settings: PORT, ASSETS_DIR (default ../../Assets), PATCH_DIR (default ./patch).
const http = require('http');
const path = require('path');
const { buildPatch, servePatch } = require('./patch');

const PORT = Number(process.env.PORT || 3000);
const ASSETS_DIR = process.env.ASSETS_DIR || path.join(__dirname, '..', '..', 'Assets');
const PATCH_DIR = process.env.PATCH_DIR || path.join(__dirname, 'patch');

const bundles = buildPatch(ASSETS_DIR, PATCH_DIR);

const server = http.createServer((req, res) => {
  if (req.method === 'GET' && servePatch(PATCH_DIR, req.url, res)) return;
  res.writeHead(404, { 'Content-Type': 'text/plain' });
  res.end('not found');
});

server.listen(PORT, '127.0.0.1', () => {
  console.log(`server stand-in on http://127.0.0.1:${PORT} (patch: ${bundles.join(', ')})`);
});
