// Online matches: GAME_REQ_ENTERLOBBY / GAME_REQ_ENTER_FRIEND_LOBBY put a connected socket in a
// lobby; two players of the quick lobby, or two players of the friend lobby who named each other,
// are paired into a room ("roomIn" with both players, their blocks, the song and the time). Each
// break, emoji and stage clear is relayed to both as "update" (a list of player states); when the
// time runs out both get "time_over"; a player who leaves gives the other "disconnect_player" and
// "roomOut". The songs are those of the AI match's rooms (Assets/AssetBundles/room_dummy).
// Setting: MATCH_TIME, the seconds a match lasts (default 90).
const fs = require('fs');
const path = require('path');

const MATCH_TIME = Number(process.env.MATCH_TIME || 90);
const COUNTDOWN = 3; // the stage's countdown before the time runs
const MISS = 0, NONE = 5; // MULTI_SCORE
const ROOM_DIR = path.join(process.env.ASSETS_DIR || path.join(__dirname, '..', '..', '..', 'Assets'), 'AssetBundles', 'room_dummy');
const SONGS = [...new Set(fs.readdirSync(ROOM_DIR).map(f => JSON.parse(fs.readFileSync(path.join(ROOM_DIR, f), 'utf8')).musicId))];

let io = null;
let nextRoom = 1;
const lobby = [];          // quick match: { sid, uuid, blockId, name }
const friendLobby = [];    // friend match: the same with opponent
const rooms = new Map();   // socket id -> room

const fail = code => ({ error: { code } });

function entry(args, state) {
  const sid = String(args.socket_id || '');
  if (!io || !io.sockets.sockets.has(sid) || rooms.has(sid)) return null;
  const u = state.users.get(String(args.uuid)) || {};
  return { sid, uuid: String(args.uuid), blockId: args.block_id !== undefined ? args.block_id : (u.block_id || 0), name: u.social_name || '' };
}

function drop(list, sid) {
  const i = list.findIndex(e => e.sid === sid);
  if (i >= 0) list.splice(i, 1);
}

function waitIn(list, e) {
  drop(lobby, e.sid);
  drop(friendLobby, e.sid);
  list.push(e);
  io.to(e.sid).emit('lobbyIn', {});
  return {};
}

function makeRoom(a, b) {
  drop(lobby, a.sid); drop(friendLobby, a.sid); drop(lobby, b.sid); drop(friendLobby, b.sid);
  const room = { id: 'room' + nextRoom++, musicId: SONGS[Math.floor(Math.random() * SONGS.length)], players: [a, b] };
  const info = { roomId: room.id, musicId: room.musicId, gameTime: MATCH_TIME, reconnect: false, blockId1: a.blockId, blockId2: b.blockId };
  room.players.forEach((p, i) => {
    p.index = i + 1;
    info['player' + p.index] = { sid: p.sid, uid: p.uuid, index: p.index, name: p.name };
    rooms.set(p.sid, room);
    io.sockets.sockets.get(p.sid).join(room.id);
  });
  room.timer = setTimeout(() => { io.to(room.id).emit('time_over', {}); endRoom(room); }, (MATCH_TIME + COUNTDOWN) * 1000);
  io.to(room.id).emit('roomIn', info);
  return {};
}

function endRoom(room) {
  clearTimeout(room.timer);
  for (const p of room.players) {
    rooms.delete(p.sid);
    const s = io.sockets.sockets.get(p.sid);
    if (s) s.leave(room.id);
  }
}

function relay(socket, change) {
  const room = rooms.get(socket.id);
  if (!room) return null;
  const p = room.players.find(x => x.sid === socket.id);
  io.to(room.id).emit('update', [{ sid: p.sid, uid: p.uuid, index: p.index, blockbreak: false, allTouchScore: NONE, emoji: '', ...change }]);
  return room;
}

function leave(socket) {
  drop(lobby, socket.id);
  drop(friendLobby, socket.id);
  const room = rooms.get(socket.id);
  if (!room) return;
  endRoom(room);
  for (const p of room.players) {
    if (p.sid === socket.id) continue;
    io.to(p.sid).emit('disconnect_player', {});
    io.to(p.sid).emit('roomOut', {});
  }
}

module.exports = {
  GAME_REQ_ENTERLOBBY(args, state) {
    const me = entry(args, state);
    if (!me) return fail(404);
    const other = lobby.find(e => e.sid !== me.sid && e.uuid !== me.uuid);
    return other ? makeRoom(other, me) : waitIn(lobby, me);
  },

  GAME_REQ_ENTER_FRIEND_LOBBY(args, state) {
    const me = entry(args, state);
    if (!me) return fail(404);
    me.opponent = String(args.opponent_uuid);
    const other = friendLobby.find(e => e.uuid === me.opponent && e.opponent === me.uuid);
    return other ? makeRoom(other, me) : waitIn(friendLobby, me);
  },

  attach(server) {
    io = server;
    io.on('connection', socket => {
      socket.emit('connected', socket.id);
      socket.on('break', score => relay(socket, { blockbreak: Number(score) !== MISS, allTouchScore: Number(score) }));
      socket.on('emoji', emoji => relay(socket, { emoji: String(emoji) }));
      socket.on('stage_clear', () => { const room = relay(socket, { clear: true }); if (room) endRoom(room); });
      socket.on('disconnect', () => leave(socket));
    });
  },
};
