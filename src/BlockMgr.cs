using System;
using System.Collections.Generic;
using MusicXml.Domain;
using UnityEngine;

/// <summary>
/// The tower of blocks built from a score. MakeBarBlocks turns the notes into data blocks (the
/// notes of every part that start together make one block), MakeRepeatBlocks plays the repeated
/// measures again, and ConnectBlockObj gives each block its model and places it on the tower.
/// The lowest block is the one to break; the tower drops onto the base as blocks go.
/// Lengths are in units of the song's shortest note; Level is the start in ticks, 240 a quarter.
/// </summary>
public class BlockMgr : MonoBehaviour
{
    public static BlockMgr Instance { get; private set; }
    public static int makeCompleteBlock = 0;

    public const float FIRST_SCALE_FACTOR = 0.5f;
    public const float SCALE_BY_DIFFICULT = 1f;
    private const float BASE_Y = 0.5f;
    private const float DROP_SPEED = 20f;
    private const float SHAKE_TIME = 0.3f;
    private const int TICKS_WHOLE_NOTE = 960;
    private const int DUMP_SHOP_BLOCK_CNT = 5;

    public List<Block> BlockList = new List<Block>();

    private Transform blockRoot;
    private GameObject blockPrefab;
    private GameObject blockPrefabOther;
    private int minDuration = 1;
    private int range = 0;
    private int nextIndex = 0;
    private float lastBrokenLength = 0f;
    private float holdStartLength = -1f;
    private bool moving = false;
    private float shakeTimer = 0f;
    private float shakeAmount = 0f;

    void Awake()
    {
        Instance = this;
        blockRoot = new GameObject("BlockRoot").transform;
        blockRoot.SetParent(transform, false);
    }

    #region build

    /// <summary>
    /// Loads the block models (the player's equipped block, and the other player's in a match;
    /// -1 for the default) and then runs the callback.
    /// </summary>
    public void LoadBlockObj(Action callback, int blockId1, int blockId2 = -1)
    {
        blockPrefab = LoadBlockPrefab(blockId1);
        blockPrefabOther = blockId2 < 0 ? blockPrefab : LoadBlockPrefab(blockId2);
        if (callback != null)
        {
            callback();
        }
    }

    GameObject LoadBlockPrefab(int blockId)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Block/Block_" + blockId);
        return prefab != null ? prefab : Resources.Load<GameObject>("Prefabs/Block/Block");
    }

    /// <summary>
    /// One block for each start position with sounding notes; rests make none. A block is white
    /// when its top pitch is higher than the one before, black when lower, and the other colour of
    /// the one before when equal. A block of a whole measure or longer is a long block.
    /// </summary>
    public void MakeBarBlocks(List<Note> noteList)
    {
        ClearAll();
        List<Note> notes = noteList.FindAll(n => !n.IsRest && n.Duration > 0);
        notes.Sort((a, b) => a.Measure != b.Measure ? a.Measure.CompareTo(b.Measure) : a.PosMeasure.CompareTo(b.PosMeasure));
        minDuration = 1;
        if (notes.Count > 0)
        {
            minDuration = notes[0].Duration;
            foreach (Note n in notes)
            {
                minDuration = Mathf.Min(minDuration, n.Duration);
            }
        }
        int measureTime = Mathf.Max(1, SingletonGameObject<InGameManager>.Instance.iMeasureTime);

        Block cur = null;
        List<int> durations = new List<int>();
        foreach (Note n in notes)
        {
            if (cur == null || cur.Measure != n.Measure || cur.PosMeasure != n.PosMeasure)
            {
                cur = NewBlock();
                cur.Measure = n.Measure;
                cur.PosMeasure = n.PosMeasure;
                cur.MeasureSeq = n.Measure - notes[0].Measure;
                cur.TopPitch = int.MinValue;
                BlockList.Add(cur);
                durations.Add(0);
            }
            cur.AddPitch(n.Part, n.Pitch.BMSPitch);
            cur.TopPitch = Mathf.Max(cur.TopPitch, n.Pitch.Octave * 12 + PianoUtil.NoteNameToIndex(n.Pitch.Step.ToString()) + n.Pitch.Alter);
            durations[durations.Count - 1] = Mathf.Max(durations[durations.Count - 1], n.Duration);
        }

        // A block lasts until the next one starts, or as long as its longest note when that ends
        // sooner (a rest follows).
        for (int i = 0; i < BlockList.Count; i++)
        {
            int length = durations[i];
            if (i + 1 < BlockList.Count)
            {
                int gap = (BlockList[i + 1].Measure - BlockList[i].Measure) * measureTime + BlockList[i + 1].PosMeasure - BlockList[i].PosMeasure;
                length = Mathf.Min(length, gap);
            }
            BlockList[i].Length = BlockList[i].CurLength = (float)length / minDuration;
            BlockList[i].Type = length >= measureTime ? BLOCK_TYPE.LONG_BLOCK : BLOCK_TYPE.BLOCK;
        }

        for (int i = 0; i < BlockList.Count; i++)
        {
            if (i == 0)
                BlockList[i].Color = BLOCK_COLOR.BLOCK_WHITE;
            else if (BlockList[i].TopPitch > BlockList[i - 1].TopPitch)
                BlockList[i].Color = BLOCK_COLOR.BLOCK_WHITE;
            else if (BlockList[i].TopPitch < BlockList[i - 1].TopPitch)
                BlockList[i].Color = BLOCK_COLOR.BLOCK_BLACK;
            else
                BlockList[i].Color = BlockList[i - 1].Color == BLOCK_COLOR.BLOCK_WHITE ? BLOCK_COLOR.BLOCK_BLACK : BLOCK_COLOR.BLOCK_WHITE;
        }
        UpdateLevels();
    }

    /// <summary>
    /// Plays each repeated section twice: after its last measure its measures come again, less
    /// those of its first ending.
    /// </summary>
    public void MakeRepeatBlocks(List<Repeat> repeats)
    {
        if (repeats == null || repeats.Count == 0 || BlockList.Count == 0)
            return;

        List<int> measures = new List<int>();
        foreach (Block b in BlockList)
        {
            if (!measures.Contains(b.Measure))
                measures.Add(b.Measure);
        }

        List<Block> source = new List<Block>(BlockList);
        List<Block> played = new List<Block>();
        int seq = -1;
        bool jumped = false;
        for (int i = 0; i < measures.Count; i++)
        {
            int m = measures[i];
            seq += i == 0 || jumped ? 1 : m - measures[i - 1];
            jumped = false;
            played.AddRange(source.FindAll(b => b.Measure == m));
            source.FindAll(b => b.Measure == m).ForEach(b => b.MeasureSeq = seq);
            foreach (Repeat r in repeats)
            {
                if (r.EndMeasure != m)
                    continue;
                foreach (int again in measures)
                {
                    if (again < r.StartMeasure || again > r.EndMeasure ||
                        r.repeatEndingList.Exists(e => e.Idx == 1 && again >= e.StartMeasure && again <= e.EndMeasure))
                        continue;
                    seq++;
                    foreach (Block b in source.FindAll(x => x.Measure == again))
                    {
                        Block copy = NewBlock();
                        copy.CopyFrom(b);
                        copy.MeasureSeq = seq;
                        played.Add(copy);
                    }
                }
                jumped = true;
            }
        }
        BlockList = played;
        UpdateLevels();
    }

    /// <summary>
    /// Keeps only the first blocks, as many as the range gives (0 keeps all).
    /// </summary>
    public void ResizeRange(int count)
    {
        range = count;
        while (count > 0 && BlockList.Count > count)
        {
            RemoveBlock(BlockList.Count - 1);
        }
    }

    /// <summary>
    /// A match plays the whole range: the song's blocks follow again until the range is full.
    /// </summary>
    public void MakeRepeatBlocksMulti()
    {
        int songCount = BlockList.Count;
        for (int i = 0; songCount > 0 && BlockList.Count < range; i++)
        {
            Block copy = NewBlock();
            copy.CopyFrom(BlockList[i % songCount]);
            copy.MeasureSeq += (i / songCount + 1) * (BlockList[songCount - 1].MeasureSeq + 1);
            BlockList.Add(copy);
        }
        UpdateLevels();
    }

    /// <summary>
    /// The concert hall match: the range filled, in an even count so each player gets half.
    /// </summary>
    public void ResizeRangeMulti()
    {
        MakeRepeatBlocksMulti();
        if (BlockList.Count % 2 == 1)
        {
            RemoveBlock(BlockList.Count - 1);
        }
    }

    /// <summary>
    /// The concert hall match gives the blocks to the players in runs of four.
    /// </summary>
    public void ChangeSettingMultiBlockColor()
    {
        for (int i = 0; i < BlockList.Count; i++)
        {
            SetOwner(BlockList[i], (i / 4) % 2);
        }
    }

    /// <summary>
    /// A match gives the blocks to the two players in turn: player 2's blocks take colours 2 and 3.
    /// </summary>
    public void ChangeSettingMultiBlockColor2()
    {
        for (int i = 0; i < BlockList.Count; i++)
        {
            SetOwner(BlockList[i], i % 2);
        }
    }

    void SetOwner(Block block, int player)
    {
        int baseColor = (int)block.Color % 2;
        block.Color = (BLOCK_COLOR)(baseColor + player * 2);
    }

    /// <summary>
    /// Gives every block its model (the other player's model for colours 2 and 3), its height and
    /// material, and places the tower.
    /// </summary>
    public void ConnectBlockObj()
    {
        foreach (Block block in BlockList)
        {
            if (block.IsConnected)
                continue;
            GameObject prefab = (int)block.Color >= 2 ? blockPrefabOther : blockPrefab;
            if (prefab != null)
            {
                GameObject model = Instantiate(prefab);
                model.transform.SetParent(block.transform, false);
            }
            block.IsConnected = true;
            block.gameObject.SetActive(true);
            ChangeBlockColor(BlockList.IndexOf(block), block.Color);
            makeCompleteBlock++;
        }
        PlaceBlocks(true);
    }

    public void ClearAll()
    {
        foreach (Block block in BlockList)
        {
            Destroy(block.gameObject);
        }
        BlockList.Clear();
        holdStartLength = -1f;
    }

    /// <summary>
    /// The shop's show tower: a few short blocks of both colours.
    /// </summary>
    public void MakeDumpShopBlock()
    {
        ClearAll();
        for (int i = 0; i < DUMP_SHOP_BLOCK_CNT; i++)
        {
            Block block = NewBlock();
            block.Length = block.CurLength = 1f;
            block.Color = (BLOCK_COLOR)(i % 2);
            BlockList.Add(block);
        }
    }

    public void SetFaceDumpShopBlock()
    {
        foreach (Block block in BlockList)
        {
            BlockEye eye = block.GetComponentInChildren<BlockEye>();
            if (eye != null)
                eye.ShowEmotion(EMOTION_EYE_STYLE.HAPPY);
        }
    }

    Block NewBlock()
    {
        GameObject go = new GameObject("Block");
        go.SetActive(false);
        go.transform.SetParent(blockRoot, false);
        Block block = go.AddComponent<Block>();
        block.Index = nextIndex++;
        return block;
    }

    void RemoveBlock(int idx)
    {
        Destroy(BlockList[idx].gameObject);
        BlockList.RemoveAt(idx);
    }

    /// <summary>
    /// Level of each block from the place of its measure in the order played and its position in
    /// the measure.
    /// </summary>
    void UpdateLevels()
    {
        InGameManager ingame = SingletonGameObject<InGameManager>.Instance;
        int shortest = ingame.iShortestLength > 0 ? ingame.iShortestLength : 4;
        float ticks = (float)TICKS_WHOLE_NOTE / shortest / minDuration;
        int measureTime = Mathf.Max(1, ingame.iMeasureTime);
        foreach (Block b in BlockList)
        {
            b.Level = (b.MeasureSeq * measureTime + b.PosMeasure) * ticks;
        }
    }

    #endregion

    #region query

    public Block GetLowestBlock()
    {
        return BlockList.Count > 0 ? BlockList[0] : null;
    }

    public BLOCK_TYPE GetLowestBlockType()
    {
        return BlockList.Count > 0 ? BlockList[0].Type : BLOCK_TYPE.BLOCK;
    }

    public BLOCK_COLOR GetFirstBlockColor()
    {
        return BlockList.Count > 0 ? BlockList[0].Color : BLOCK_COLOR.BLOCK_NONE;
    }

    public GameObject GetLowestConnectedBlockObject()
    {
        return BlockList.Count > 0 && BlockList[0].IsConnected ? BlockList[0].gameObject : null;
    }

    public float GetLowestConnectedBlockLength()
    {
        return BlockList.Count > 0 ? BlockList[0].CurLength : 0f;
    }

    public bool IsBlockMoving()
    {
        return moving;
    }

    #endregion

    #region play

    /// <summary>
    /// Holding a long block shrinks it by the notes' pace; once it has shrunk away it breaks. A
    /// release keeps what is left for the next press.
    /// </summary>
    public void FirstBlockReduce(float pressedTime, bool isPress)
    {
        Block block = GetLowestBlock();
        if (block == null || block.Type == BLOCK_TYPE.BLOCK)
            return;

        if (!isPress)
        {
            holdStartLength = -1f;
            return;
        }
        if (holdStartLength < 0f)
            holdStartLength = block.CurLength;

        block.CurLength = Mathf.Max(0f, holdStartLength - pressedTime / SecondsOf(1f));
        if (block.CurLength <= 0f)
        {
            holdStartLength = -1f;
            InGameManager ingame = SingletonGameObject<InGameManager>.Instance;
            if (ingame.CurGameMode == GAME_MODE.MULTI || ingame.CurGameMode == GAME_MODE.MULTI_EVENT)
                ingame.BreakBlock_Multi();
            else
                ingame.BreakBlock();
        }
    }

    /// <summary>
    /// Breaks the lowest block: its pitches sound on the instrument, and the next block's outline
    /// starts, running for the broken block's length.
    /// </summary>
    public void FirstBlockDestroy()
    {
        Block block = GetLowestBlock();
        if (block == null)
            return;

        foreach (var part in block.GetPitchDic())
        {
            foreach (string pitch in part.Value)
            {
                SingletonGameObject<InGameManager>.Instance.AudioPlay(pitch, part.Key);
            }
        }
        lastBrokenLength = block.Length;
        holdStartLength = -1f;
        RemoveBlock(0);
        if (BlockList.Count > 0)
        {
            ChangeBlockOutline(0);
        }
    }

    public void SetBlockColorGlow(int idx, BLOCK_GLOW_EFFECT_TYPE type)
    {
        if (idx < 0 || idx >= BlockList.Count)
            return;
        BlockList[idx].Glow = type;
    }

    /// <summary>
    /// Starts the outline on a block, for the time of the block broken last (of its own length
    /// when none was broken yet), and takes it from the others.
    /// </summary>
    public void ChangeBlockOutline(int idx)
    {
        if (idx < 0 || idx >= BlockList.Count)
            return;
        foreach (Block b in BlockList)
        {
            if (b.outLineObject != null)
            {
                Destroy(b.outLineObject);
                b.outLineObject = null;
            }
        }
        Block block = BlockList[idx];
        block.outLineObject = block.gameObject.AddComponent<BlockOutline>();
        block.outLineObject.Play(SecondsOf(lastBrokenLength > 0f ? lastBrokenLength : block.Length));
        lastBrokenLength = 0f;
    }

    public void ChangeBlockColor(int idx, BLOCK_COLOR color)
    {
        if (idx < 0 || idx >= BlockList.Count)
            return;
        InGameManager ingame = SingletonGameObject<InGameManager>.Instance;
        Material[] materials = { ingame.blackMaterial, ingame.whiteMaterial, ingame.blackMaterial_other, ingame.whiteMaterial_other };
        BlockList[idx].SetColor(color, color == BLOCK_COLOR.BLOCK_NONE ? null : materials[(int)color]);
    }

    public void ShakeObjectParent(float amount)
    {
        shakeAmount = amount;
        shakeTimer = SHAKE_TIME;
    }

    /// <summary>
    /// Seconds of a length, as the accuracy counts them: the beat length of the song is added and
    /// a shortest note lasts 960 / (shortest * 4 * BPM) seconds.
    /// </summary>
    float SecondsOf(float length)
    {
        InGameManager ingame = SingletonGameObject<InGameManager>.Instance;
        return (length + ingame.iLengthAdd) * TICKS_WHOLE_NOTE / Mathf.Max(1, ingame.iBpmDifficulty);
    }

    #endregion

    /// <summary>
    /// Each block's place: stacked on the base by their current lengths.
    /// </summary>
    void PlaceBlocks(bool immediate)
    {
        moving = false;
        float bottom = BASE_Y;
        foreach (Block block in BlockList)
        {
            float height = block.CurLength * FIRST_SCALE_FACTOR * SCALE_BY_DIFFICULT;
            Vector3 pos = block.transform.localPosition;
            float target = bottom + height * 0.5f;
            pos.y = immediate ? target : Mathf.MoveTowards(pos.y, target, DROP_SPEED * Time.deltaTime);
            moving |= pos.y != target;
            block.transform.localPosition = pos;
            block.transform.localScale = new Vector3(1f, height, 1f);
            bottom += height;
        }
    }

    void Update()
    {
        PlaceBlocks(false);

        Vector3 rootPos = blockRoot.localPosition;
        rootPos.x = 0f;
        if (shakeTimer > 0f)
        {
            shakeTimer -= Time.deltaTime;
            rootPos.x = shakeTimer > 0f ? UnityEngine.Random.Range(-shakeAmount, shakeAmount) : 0f;
        }
        blockRoot.localPosition = rootPos;
    }
}
