// The tile world's layout: the placing a player confirmed (SaveTileScene's JSON), kept on the user
// record that GAME_REQ_GETTILE (account.js) reads back at login.
const fail = code => ({ error: { code } });

module.exports = {
  GAME_REQ_TILE_UPDATE({ uuid, tile_info }, state) {
    const u = state.users.get(String(uuid));
    if (!u) return fail(404);
    if (typeof tile_info !== 'string') return fail(400);
    u.tile_info = tile_info;
    return { uuid: u.uuid, tile_info };
  },
};
