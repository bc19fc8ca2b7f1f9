// Friends, hearts and mail: friend requests (a request, then its acceptance makes both friends),
// a heart mail once per friend until HEART_SEND_HOURS have passed, text mails, and the mailbox.
const crypto = require('crypto');
const { view } = require('./account');

const HEART_SEND_HOURS = 24;
const ALREADY_REQUESTED = 414;
const HEART_NOT_YET = 415;

const fail = code => ({ error: { code } });
const key = uuid => String(uuid);

function lists(state) {
  state.friends = state.friends || new Map(); // uuid -> Set of friend uuids
  state.requests = state.requests || [];
  state.mails = state.mails || [];
  state.heartSent = state.heartSent || new Map(); // "from:to" -> time of the last heart
  return state;
}

function friendsOf(state, uuid) {
  const friends = lists(state).friends;
  if (!friends.has(key(uuid))) friends.set(key(uuid), new Set());
  return friends.get(key(uuid));
}

function canSendHeart(state, from, to) {
  const at = lists(state).heartSent.get(from + ':' + to);
  return !at || Date.now() - at >= HEART_SEND_HOURS * 3600000;
}

const friendView = (state, me, u) => ({ ...view(u), can_send_heart: canSendHeart(state, key(me), key(u.uuid)) });

function mail(state, from, to, type, contents, name = from.social_name, image = from.profile_image) {
  const m = {
    _id: crypto.randomBytes(12).toString('hex'), from_uuid: from.uuid, to_uuid: to.uuid, from_name: name,
    profile_image: image, mail_type: type, mail_contents: contents, createdAt: new Date().toISOString(), received: false,
  };
  lists(state).mails.push(m);
  return m;
}

module.exports = {
  GAME_REQ_GET_FRIEND_BY_UID({ uuid }, state) {
    return [...friendsOf(state, uuid)].map(f => friendView(state, uuid, state.users.get(f)));
  },

  /** The players among the given social ids (the Facebook friends who play). */
  GAME_REQ_GETFRIENDS({ uuid, social_ids }, state) {
    const ids = String(social_ids || '').split(',');
    return [...state.users.values()].filter(u => u.social_id && ids.includes(u.social_id)).map(u => friendView(state, uuid, u));
  },

  /** The client drops the spaces of the name it sends, so a name ("first last") is matched without its spaces. */
  GAME_REQ_GET_FRIEND_BY_NAME({ social_name }, state) {
    const u = [...state.users.values()].find(x => x.social_name && x.social_name.replace(/ /g, '') === social_name);
    return u ? { ...view(u), can_send_heart: false } : {};
  },

  GAME_REQ_GET_REQUEST_LIST({ uuid }, state) {
    return lists(state).requests.filter(r => key(r.to_uuid) === key(uuid))
      .map(r => ({ ...r, profile_image: state.users.get(key(r.from_uuid)).profile_image }));
  },

  /** A request to a player who asked first (or a friend) makes both friends. */
  GAME_REQ_SEND_FRIEND_REQUEST({ from_uuid, to_uuid, from_name }, state) {
    if (!state.users.has(key(from_uuid)) || !state.users.has(key(to_uuid)) || key(from_uuid) === key(to_uuid)) return fail(404);
    const between = (a, b) => r => key(r.from_uuid) === key(a) && key(r.to_uuid) === key(b);
    const { requests } = lists(state);
    if (requests.some(between(to_uuid, from_uuid)) || friendsOf(state, from_uuid).has(key(to_uuid))) {
      state.requests = requests.filter(r => !between(to_uuid, from_uuid)(r) && !between(from_uuid, to_uuid)(r));
      friendsOf(state, from_uuid).add(key(to_uuid));
      friendsOf(state, to_uuid).add(key(from_uuid));
      return { uuid: from_uuid, friends: [...friendsOf(state, from_uuid)].map(Number) };
    }
    if (requests.some(between(from_uuid, to_uuid))) return { code: ALREADY_REQUESTED };
    requests.push({ from_uuid, to_uuid, from_name, createdAt: new Date().toISOString() });
    return { from_uuid, to_uuid };
  },

  GAME_REQ_SENDHEART({ from_uuid, to_uuid, profile_image, profile_name }, state) {
    const from = state.users.get(key(from_uuid)), to = state.users.get(key(to_uuid));
    if (!from || !to || !friendsOf(state, from_uuid).has(key(to_uuid))) return fail(404);
    if (!canSendHeart(state, key(from_uuid), key(to_uuid))) return fail(HEART_NOT_YET);
    state.heartSent.set(key(from_uuid) + ':' + key(to_uuid), Date.now());
    return mail(state, from, to, 'heart', '', profile_name, profile_image);
  },

  GAME_REQ_SENDMAIL({ from_uuid, to_uuid, mail_contents }, state) {
    const from = state.users.get(key(from_uuid)), to = state.users.get(key(to_uuid));
    return from && to ? mail(state, from, to, 'mail', String(mail_contents)) : fail(404);
  },

  GAME_REQ_GETMAIL({ uuid }, state) {
    return lists(state).mails.filter(m => key(m.to_uuid) === key(uuid) && !m.received);
  },

  /** Receiving a heart mail adds the heart; the answer is the player. */
  GAME_REQ_RECEIVE_MAIL({ post_uid, uuid }, state) {
    const u = state.users.get(key(uuid));
    const m = lists(state).mails.find(x => x._id === post_uid && key(x.to_uuid) === key(uuid) && !x.received);
    if (!u || !m) return fail(404);
    m.received = true;
    if (m.mail_type === 'heart') u.heart += 1;
    return view(u);
  },

  /** The text mails the player sent the friend that the friend has not received yet. */
  GAME_REQ_CHECK_SEND_MAIL({ uuid, friend_uuid }, state) {
    return lists(state).mails.filter(m => key(m.from_uuid) === key(uuid) && key(m.to_uuid) === key(friend_uuid) && m.mail_type === 'mail' && !m.received);
  },
};
