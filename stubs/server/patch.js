// Stand-in for the patch CDN: builds the patch folder from Assets/AssetBundles/ and serves it.
// Each bundle folder becomes one file (a JSON object from asset file name to its text); the
// platform bundle holds the manifest (every bundle with a hash of its content); ResourcePatchInfo.xml
// lists the bundles with their sizes.
const fs = require('fs');
const path = require('path');
const crypto = require('crypto');

const PLATFORM = 'Android';

function readTree(dir, base = dir, out = {}) {
  for (const name of fs.readdirSync(dir).sort()) {
    const full = path.join(dir, name);
    if (fs.statSync(full).isDirectory()) readTree(full, base, out);
    else out[path.relative(base, full).split(path.sep).join('/')] = fs.readFileSync(full, 'utf8');
  }
  return out;
}

/** Writes patchDir from assetsDir/AssetBundles and returns the bundle names. */
function buildPatch(assetsDir, patchDir) {
  const bundlesDir = path.join(assetsDir, 'AssetBundles');
  fs.rmSync(patchDir, { recursive: true, force: true });
  fs.mkdirSync(patchDir, { recursive: true });
  const manifest = {};
  const items = [];
  for (const bundle of fs.readdirSync(bundlesDir).sort()) {
    if (!fs.statSync(path.join(bundlesDir, bundle)).isDirectory()) continue;
    const text = JSON.stringify(readTree(path.join(bundlesDir, bundle)));
    fs.writeFileSync(path.join(patchDir, bundle), text);
    manifest[bundle] = crypto.createHash('sha1').update(text).digest('hex').slice(0, 32);
    items.push(`    <Item FileName="${bundle}" FileSize="${Buffer.byteLength(text)}" />`);
  }
  fs.writeFileSync(path.join(patchDir, PLATFORM), JSON.stringify({ AssetBundleManifest: JSON.stringify(manifest) }));
  fs.writeFileSync(path.join(patchDir, 'ResourcePatchInfo.xml'),
    `<?xml version="1.0" encoding="utf-8"?>\n<db>\n  <PatchInfo>\n    <URLs ResourceVer="5" />\n  </PatchInfo>\n  <Asset>\n${items.join('\n')}\n  </Asset>\n</db>\n`);
  return Object.keys(manifest);
}

/** Answers GET /patch/<version>/<file> from patchDir; false when the path is not a patch path. */
function servePatch(patchDir, url, res) {
  const m = /^\/patch\/[^/]+\/([^/?]+)/.exec(url);
  if (!m) return false;
  const file = path.join(patchDir, path.basename(decodeURIComponent(m[1])));
  if (!fs.existsSync(file)) { res.writeHead(404, { 'Content-Type': 'text/plain' }); res.end('not found'); return true; }
  const body = fs.readFileSync(file);
  res.writeHead(200, { 'Content-Type': 'application/octet-stream', 'Content-Length': body.length });
  res.end(body);
  return true;
}

module.exports = { buildPatch, servePatch };
