// The shop: in-app items bought with cash or gold (the table Data/InappShop of the game's assets),
// the hearts an ad gives, and the player's saved block list.
const fs = require('fs');
const path = require('path');
const { view } = require('./account');

const ASSETS_DIR = process.env.ASSETS_DIR || path.join(__dirname, '..', '..', '..', 'Assets');
const TABLE = JSON.parse(fs.readFileSync(path.join(ASSETS_DIR, 'Resources', 'Data', 'InappShop.asset.json'), 'utf8')).dataArray;
const REWARD_FIELD = { CASH: 'cash', GOLD: 'gold', ENERGY: 'heart' };
const NOT_ENOUGH_MONEY = 501;

const fail = code => ({ error: { code } });
const user = (state, uuid) => state.users.get(String(uuid));

function reward(u, row) {
  u[REWARD_FIELD[row.REWARDTYPE]] += row.Rewardcount;
  return view(u);
}

module.exports = {
  /** Cash or gold pays for the row's reward; a real-money row (no cash or gold price) is the store's. */
  GAME_REQ_BUY_SHOP({ uuid, shop_id }, state) {
    const u = user(state, uuid);
    const row = TABLE.find(r => r.Id === shop_id);
    if (!u || !row) return fail(404);
    const price = row.Cash > 0 ? ['cash', row.Cash] : row.Gold > 0 ? ['gold', row.Gold] : null;
    if (!price) return fail(403);
    if (u[price[0]] < price[1]) return fail(NOT_ENOUGH_MONEY);
    u[price[0]] -= price[1];
    return reward(u, row);
  },

  /** The hearts of the ad row (an ENERGY row with no price). */
  GAME_REQ_ADS_COMPLETE({ uuid }, state) {
    const u = user(state, uuid);
    if (!u) return fail(404);
    return reward(u, TABLE.find(r => r.REWARDTYPE === 'ENERGY' && !r.Cash && !r.Gold));
  },

  GAME_REQ_BLOCK_UPDATE({ uuid, block_info }, state) {
    const u = user(state, uuid);
    if (!u) return fail(404);
    u.block_info = block_info;
    return { uuid: u.uuid };
  },
};
