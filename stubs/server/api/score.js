// Stage results: the player's best score and mission flags a song (read back by GAME_REQ_GETSCORE
// in account.js), the world and friend score boards, the time attack's boards (lower is better) and
// best lap splits, and the start of a stage, which takes a heart.
const { view } = require('./account');

const fail = code => ({ error: { code } });
const NO_HEART = 3;
const TOP = 10;

function user(state, uuid) { return state.users.get(String(uuid)); }

/** A board: song id -> Map uuid -> value. */
function board(state, name, songId) {
  state[name] = state[name] || new Map();
  if (!state[name].has(String(songId))) state[name].set(String(songId), new Map());
  return state[name].get(String(songId));
}

/** Entries of a board best first: higher scores, or lower times. */
function ranked(b, lowerIsBetter) {
  return [...b.entries()].sort((x, y) => lowerIsBetter ? x[1] - y[1] : y[1] - x[1]);
}

function keep(b, uuid, value, lowerIsBetter) {
  const old = b.get(String(uuid));
  if (old === undefined || (lowerIsBetter ? value < old : value > old)) b.set(String(uuid), value);
}

/** The player's record of a song in the shape QuestManager.ParseServerData reads. */
function record(u, songId) {
  u.scores = u.scores || [];
  let r = u.scores.find(s => s.score_id === Number(songId));
  if (!r) u.scores.push(r = { score_id: Number(songId), score: 0, time_record: 0, mission_clear: 0 });
  return r;
}

function myRank(b, uuid, lowerIsBetter) {
  const list = ranked(b, lowerIsBetter);
  const at = list.findIndex(([id]) => id === String(uuid));
  return at < 0 ? [] : [{ id: Number(uuid), score: list[at][1], rank: at }];
}

module.exports = {
  GAME_REQ_START_GAME({ uuid }, state) {
    const u = user(state, uuid);
    if (!u) return fail(404);
    if (u.heart <= 0) return fail(NO_HEART);
    u.heart -= 1;
    return view(u);
  },

  GAME_REQ_ADDSCORE({ uuid, song_id, score, mission_clear }, state) {
    const u = user(state, uuid);
    if (!u) return fail(404);
    const r = record(u, song_id);
    r.score = Math.max(r.score, Number(score));
    r.mission_clear |= Number(mission_clear);
    return r;
  },

  GAME_REQ_ADDSCOREREDIS({ uuid, song_id, score }, state) {
    keep(board(state, 'scoreBoards', song_id), uuid, Number(score), false);
    return null;
  },

  /** The world's best: id and score in turn, best first. */
  GAME_REQ_GETRANK({ song_id }, state) {
    return ranked(board(state, 'scoreBoards', song_id), false).slice(0, TOP).flatMap(([id, score]) => [Number(id), score]);
  },

  GAME_REQ_GetFriendRanking({ song_id, uuids }, state) {
    const friends = new Set(String(uuids || '').split(',').filter(Boolean));
    const list = ranked(board(state, 'scoreBoards', song_id), false).filter(([id]) => friends.has(id));
    return list.map(([id, score], rank) => ({ id: Number(id), score, rank }));
  },

  GAME_REQ_GET_MY_RANK({ song_id, uuid }, state) {
    return myRank(board(state, 'scoreBoards', song_id), uuid, false);
  },

  GAME_REQ_ADD_TIME({ uuid, song_id, time }, state) {
    const u = user(state, uuid);
    if (!u) return fail(404);
    const r = record(u, song_id);
    if (!r.time_record || Number(time) < r.time_record) r.time_record = Number(time);
    return r;
  },

  GAME_REQ_ADD_TIME_REDIS({ uuid, song_id, time }, state) {
    keep(board(state, 'timeBoards', song_id), uuid, Number(time), true);
    return null;
  },

  GAME_REQ_GET_MY_LAPTIME_RANK({ song_id, uuid }, state) {
    return myRank(board(state, 'timeBoards', song_id), uuid, true);
  },

  /** Keeps a player's lap splits of their best time. */
  GAME_REQ_ADD_LAPTIME({ song_id, uuid, time, lap_time }, state) {
    const laps = board(state, 'laps', song_id);
    const old = laps.get(String(uuid));
    if (!old || Number(time) < old.time) laps.set(String(uuid), { uuid: Number(uuid), time: Number(time), time_lap_info: lap_time });
    return null;
  },

  /** The laps of the song's best time first. */
  GAME_REQ_GET_LAPTIME({ song_id }, state) {
    return [...board(state, 'laps', song_id).values()].sort((a, b) => a.time - b.time);
  },
};
