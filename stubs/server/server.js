// Stand-in for the game's servers, on one address of this machine (127.0.0.1, PORT or 3000):
// the patch CDN (GET /patch/...), the HTTP game API (POST /GAME_REQ_<NAME> with a JSON body of the
// call's arguments; it answers {"result": ...} or {"error": {"code": n}}) and the socket.io match rooms.
// Each file in api/ exports its requests by name, and optionally attach(io, state) for sockets and
// routes(req, res, state) for other HTTP paths. State is kept in memory.
// Settings: PORT, ASSETS_DIR (default ../../Assets), PATCH_DIR (default ./patch).
const fs = require('fs');
const http = require('http');
const path = require('path');
const { Server } = require('socket.io');
const { buildPatch, servePatch } = require('./patch');

const PORT = Number(process.env.PORT || 3000);
const ASSETS_DIR = process.env.ASSETS_DIR || path.join(__dirname, '..', '..', 'Assets');
const PATCH_DIR = process.env.PATCH_DIR || path.join(__dirname, 'patch');

const bundles = buildPatch(ASSETS_DIR, PATCH_DIR);
const state = { users: new Map(), nextUuid: 1000 };
const modules = fs.readdirSync(path.join(__dirname, 'api')).filter(f => f.endsWith('.js')).sort()
  .map(f => require(path.join(__dirname, 'api', f)));
const requests = {};
for (const m of modules) for (const [name, fn] of Object.entries(m)) if (name.startsWith('GAME_REQ_')) requests[name] = fn;

function answer(res, code, body) {
  res.writeHead(code, { 'Content-Type': 'application/json' });
  res.end(JSON.stringify(body));
}

const server = http.createServer((req, res) => {
  if (req.method === 'GET' && servePatch(PATCH_DIR, req.url, res)) return;
  for (const m of modules) if (m.routes && m.routes(req, res, state)) return;
  const name = req.url.split('?')[0].slice(1);
  if (req.method !== 'POST' || !requests[name]) return answer(res, 404, { error: { code: 404 } });
  let body = '';
  req.on('data', c => { body += c; });
  req.on('end', () => {
    let args;
    try { args = body ? JSON.parse(body) : {}; } catch (e) { return answer(res, 400, { error: { code: 400 } }); }
    try {
      const out = requests[name](args, state);
      answer(res, 200, out && out.error ? out : { result: out === undefined ? null : out });
    } catch (e) {
      console.error(name, e);
      answer(res, 500, { error: { code: 500 } });
    }
  });
});

const io = new Server(server, { cors: { origin: '*' } });
for (const m of modules) if (m.attach) m.attach(io, state);

server.listen(PORT, '127.0.0.1', () => {
  console.log(`server stand-in on http://127.0.0.1:${PORT} (patch: ${bundles.join(', ')})`);
});
