// The player's account: users created with a uuid, login by uuid or by social id, the social
// connection, the push token, the user's own data, and the image store (PUT/GET /user_pic/<file>, also read as /uploads/<file>)
// that S3 uploads go to and profile pictures are downloaded from. Minimal saved-data answers for the
// login flow (scores, blocks, tiles) read the same user records.
const crypto = require('crypto');

const HEART_MAX = 15;
const HEART_MINUTES = 10; // one heart back every ten minutes of server time, up to HEART_MAX
const UPDATABLE = ['user_level', 'user_exp', 'gold', 'cash', 'heart', 'gender', 'tutoAllComplete', 'achieveComplete'];

const fail = code => ({ error: { code } });
const user = (state, uuid) => state.users.get(String(uuid));

/** What the client gets of a user record: all but the saved blobs. */
function view(u) {
  const { heart_at, scores, block_info, tile_info, ...rest } = u;
  return { ...rest };
}

/** A login: the server's time is the user's updated_at, and hearts come back with it. */
function touch(u) {
  const now = Date.now();
  const back = Math.floor((now - u.heart_at) / (HEART_MINUTES * 60000));
  if (u.heart >= HEART_MAX || back > 0) {
    u.heart = Math.max(u.heart, Math.min(HEART_MAX, u.heart + back));
    u.heart_at = now;
  }
  u.updated_at = new Date(now).toISOString();
  return view(u);
}

function findSocial(state, socialId) {
  for (const u of state.users.values()) if (socialId && u.social_id === String(socialId)) return u;
  return null;
}

module.exports = {
  GAME_REQ_CHECK_SERVER() {
    return { server_time: new Date().toISOString() };
  },

  GAME_REQ_CREATEUSER({ guid }, state) {
    const uuid = state.nextUuid++;
    const now = Date.now();
    const u = {
      uuid, guest_id: guid, is_guest: true, social_type: 'NONE', social_id: '', social_name: '',
      profile_image: '', user_level: 1, user_exp: 0, gold: 0, cash: 0, heart: HEART_MAX, heart_at: now,
      win: 0, multi_game: 0, block_id: 701, gender: 0, tutoAllComplete: 0, achieveComplete: 0,
      session_id: crypto.randomBytes(8).toString('hex'), updated_at: new Date(now).toISOString(),
    };
    state.users.set(String(uuid), u);
    return view(u);
  },

  GAME_REQ_LOGINUSER({ uuid }, state) {
    const u = user(state, uuid);
    return u ? touch(u) : fail(404);
  },

  GAME_REQ_GUESTCHECK({ uuid }, state) {
    const u = user(state, uuid);
    return u ? { uuid: u.uuid, is_guest: u.is_guest } : fail(404);
  },

  GAME_REQ_GETUSER({ uuid }, state) {
    const u = user(state, uuid);
    return u ? view(u) : fail(404);
  },

  /** 411 (in the result) when another player holds the social id, unless connect_force moves it. */
  GAME_REQ_CONNECTSOCIAL({ uuid, social_type, social_id, social_name, connect_force }, state) {
    const u = user(state, uuid);
    if (!u) return fail(404);
    const other = findSocial(state, social_id);
    if (other && other !== u) {
      if (!connect_force) return { err_code: 411 };
      Object.assign(other, { social_type: 'NONE', social_id: '', is_guest: true });
    }
    Object.assign(u, { social_type, social_id: String(social_id), is_guest: false });
    if (social_name) u.social_name = social_name;
    return touch(u);
  },

  /** 412 when no player is connected to the social id. */
  GAME_REQ_LOGINSOCIAL({ social_id }, state) {
    const u = findSocial(state, social_id);
    return u ? touch(u) : fail(412);
  },

  GAME_REQ_REGISTER_FIREBASE_TOKEN({ uuid, token }, state) {
    const u = user(state, uuid);
    if (!u) return fail(404);
    u.firebase_token = token;
    return { uuid: u.uuid };
  },

  GAME_REQ_UPDATEUSER({ user: data }, state) {
    const u = data && user(state, data.uuid);
    if (!u) return fail(404);
    for (const k of UPDATABLE) if (data[k] !== undefined) u[k] = data[k];
    return view(u);
  },

  GAME_REQ_ADDPHOTO({ uuid, profile_image }, state) {
    const u = user(state, uuid);
    if (!u) return fail(404);
    u.profile_image = profile_image;
    return view(u);
  },

  GAME_REQ_ADDSOCIALNAME({ uuid, social_name }, state) {
    const u = user(state, uuid);
    if (!u) return fail(404);
    u.social_name = social_name;
    return view(u);
  },

  GAME_REQ_GETSCORE({ uuid }, state) {
    const u = user(state, uuid);
    return u ? (u.scores || []) : fail(404);
  },

  GAME_REQ_GET_BLOCKS({ uuid }, state) {
    const u = user(state, uuid);
    if (!u) return fail(404);
    return u.block_info ? [{ uuid: u.uuid, block_info: u.block_info }] : [];
  },

  GAME_REQ_GETTILE({ uuid }, state) {
    const u = user(state, uuid);
    if (!u) return fail(404);
    return u.tile_info ? [{ uuid: u.uuid, tile_info: u.tile_info }] : [];
  },

  routes(req, res, state) {
    const m = /^\/(?:user_pic|uploads)\/([^/?]+)$/.exec(req.url);
    if (!m) return false;
    state.images = state.images || new Map();
    const name = decodeURIComponent(m[1]);
    if (req.method === 'PUT') {
      const chunks = [];
      req.on('data', c => chunks.push(c));
      req.on('end', () => { state.images.set(name, Buffer.concat(chunks)); res.writeHead(200); res.end(); });
    } else if (state.images.has(name)) {
      res.writeHead(200, { 'Content-Type': 'image/jpeg' });
      res.end(state.images.get(name));
    } else {
      res.writeHead(404);
      res.end();
    }
    return true;
  },
};
module.exports.view = view;
