/*
 * Plays pooled particle effects at world positions and also spawns a touch burst whenever a touch
 * starts during the in-game UI state. Start lazily clones prefabs from particleObjects into
 * fixed-size pools, adds AutoStop to each clone and subscribes to EasyTouch. Every Start… play
 * method first runs Start if needed, then takes the pool entry at its own cursor and advances that
 * cursor round-robin. A new call can therefore reuse an effect that is still playing.
 * Single-instance effects, such as the plus and countdown objects, are toggled directly on the
 * prefab objects.
 */
using UnityEngine;
using System.Collections.Generic;

// 파티클 플레이를 담당하는 객체
public enum PARTICLE_STYLE
{
    TOUCH_NUMBER_EXPLODE = 0,
    DISC_DOWN,
    DISC_TAP,
    CYPHERS_LASER,
    IMPACT_BLUE,
    IMPACT_HEXAGON,
    MAX,
}

// 파티클 관련 처리 종합
public class ParticleMgr : SingletonGameObject<ParticleMgr> {

    private bool bInit = false;
    /// <summary>
    /// Each cursor indexes one pool and wraps to 0 at that pool's size; for example, a cursor at 4
    /// is incremented to 5 and reset to 0, so the sixth call reuses the first clone.
    /// </summary>
    int cur_use_index = 0;
    int cur_use_downPlayIndex = 0;
    int cur_use_touchIndex = 0;
    int cur_use_changeColorIndex = 0;
    int cur_use_upgradeIndex = 0;
    int cur_use_comboIndex = 0;
    private List<ParticleSystem> particleSystems = new List<ParticleSystem>();
    private List<ParticleSystem> particleSystemPool = new List<ParticleSystem>();
    private List<ParticleSystem> particleSystemPoolTouch = new List<ParticleSystem>();
    private List<ParticleSystem> particleSystemPoolDown = new List<ParticleSystem>();
    private List<ParticleSystem> particleSystemPoolChangeColor = new List<ParticleSystem>();
    private List<ParticleSystem> particleSystemPoolUpgrade = new List<ParticleSystem>();
    private List<ParticleSystem> particleSystemCombo = new List<ParticleSystem>();


    public GameObject[] particleObjects;       // 파티클 객체 생성
    public Camera particleCam;
    /// <summary>
    /// Play durations indexed by effect: index 1 is used for down, 2 for touch, 4 for colour
    /// change, 5 for upgrade, 6 for combo and 7 for countdown, and the break effect uses the entry
    /// at its style's index.
    /// </summary>
    private float[] PARTICLE_PLAY_TIME = new float[] { 1.0f, 0.35f, 0.5f, 1.0f, 0.3f, 1.0f, 3.0f, 4.0f };
    Vector3 deltaPosition = new Vector3();

    private const int BREAK_PARTICLE_CNT = 5;
    private const int BREAK_BIG_PARTICLE_CNT = 3;

    void Start()
    {
        // Guards against building the pools twice when a play method has already run Start before
        // Unity calls it.
        if (bInit)
            return;
        // particleSystems keeps the same indices as particleObjects, so a PARTICLE_STYLE value
        // cast to int selects both the object and its system.
        foreach (GameObject obj in particleObjects)
        {
            particleSystems.Add(obj.GetComponent<ParticleSystem>());
            obj.SetActive(false);
        }

        for(int i =0; i < BREAK_PARTICLE_CNT; i++)
        {
            // Pool sources are prefab indices 0 for break, 2 for touch, 1 for down, 4 for colour
            // change, 5 for upgrade and 6 for combo, so particleObjects must hold at least 8
            // entries.
            GameObject _sub = GameObject.Instantiate(particleObjects[0]);
            // Only clones receive AutoStop here; the directly used countdown object at index 7
            // must already carry one.
            _sub.AddComponent<AutoStop>();
            _sub.transform.parent = this.transform;
            particleSystemPool.Add(_sub.GetComponent<ParticleSystem>());
            _sub.SetActive(false);
        }

        for (int i = 0; i < BREAK_PARTICLE_CNT; i++)
        {
            GameObject _sub = GameObject.Instantiate(particleObjects[2]);
            _sub.AddComponent<AutoStop>();
            _sub.transform.parent = this.transform;
            particleSystemPoolTouch.Add(_sub.GetComponent<ParticleSystem>());
            _sub.SetActive(false);
        }

        for (int i = 0; i < BREAK_PARTICLE_CNT; i++)
        {
            GameObject _sub = GameObject.Instantiate(particleObjects[1]);
            _sub.AddComponent<AutoStop>();
            _sub.transform.parent = this.transform;
            particleSystemPoolDown.Add(_sub.GetComponent<ParticleSystem>());
            _sub.SetActive(false);
        }

        particleObjects[3].SetActive(false);

        for(int i =0; i < BREAK_PARTICLE_CNT; i++)
        {
            GameObject _sub = GameObject.Instantiate(particleObjects[4]);
            _sub.AddComponent<AutoStop>();
            _sub.transform.parent = this.transform;
            particleSystemPoolChangeColor.Add(_sub.GetComponent<ParticleSystem>());
            _sub.SetActive(false);
        }

        for(int i =0; i < BREAK_PARTICLE_CNT; i++)
        {
            GameObject _sub = GameObject.Instantiate(particleObjects[5]);
            _sub.AddComponent<AutoStop>();
            _sub.transform.parent = this.transform;
            particleSystemPoolUpgrade.Add(_sub.GetComponent<ParticleSystem>());
            _sub.SetActive(false);
        }

        // The combo pool holds only BREAK_BIG_PARTICLE_CNT clones, and its cursor wraps at that
        // smaller count.
        for(int i =0; i < BREAK_BIG_PARTICLE_CNT; i++)
        {
            GameObject _sub = GameObject.Instantiate(particleObjects[6]);
            _sub.AddComponent<AutoStop>();
            _sub.transform.parent = this.transform;
            particleSystemCombo.Add(_sub.GetComponent<ParticleSystem>());
            _sub.SetActive(false);
        }

        // Subscribed only once bInit is set, which lets OnDestroy and Reset unsubscribe only when
        // a subscription exists.
        EasyTouch.On_TouchStart += On_TouchDown;
        bInit = true;
    }

    void OnDestroy()
    {
        if (bInit)
        {
            EasyTouch.On_TouchStart -= On_TouchDown;
        }
    }

    /// <summary>
    /// Clears the flag and unsubscribes the touch handler; the next play call runs Start again,
    /// which adds fresh clones to the pools and subscribes the handler once more.
    /// </summary>
    public void Reset()
    {
        if (bInit)
            EasyTouch.On_TouchStart -= On_TouchDown;
        bInit = false;
    }
    
    public void StartParticleDownAni(Vector3 position)
    {
        if (!bInit)
            Start();

        particleSystemPoolDown[cur_use_downPlayIndex].gameObject.SetActive(true);
        // Flattens the effect onto the y = 0 plane whatever height the caller passes.
        position.y = 0.0f;
        particleSystemPoolDown[cur_use_downPlayIndex].transform.position = position;
        particleSystemPoolDown[cur_use_downPlayIndex].gameObject.GetComponent<AutoStop>().StartAni(PARTICLE_PLAY_TIME[1]);

        ++cur_use_downPlayIndex;
        if(cur_use_downPlayIndex >= BREAK_PARTICLE_CNT)
        {
            cur_use_downPlayIndex = 0;
        }        
    }

    public void StartParticleComboAni(Vector3 position)
    {
        if (!bInit)
            Start();

        // Sets the colour before activation, and it expects a ParticleColor somewhere under the
        // clone.
        particleSystemCombo[cur_use_comboIndex].gameObject.GetComponentInChildren<ParticleColor>().SetComboColor();
        particleSystemCombo[cur_use_comboIndex].transform.position = position;
        particleSystemCombo[cur_use_comboIndex].gameObject.SetActive(true);
        particleSystemCombo[cur_use_comboIndex].gameObject.GetComponent<AutoStop>().StartAni(PARTICLE_PLAY_TIME[6]);

        ++cur_use_comboIndex;
        if(cur_use_comboIndex >= BREAK_BIG_PARTICLE_CNT)
        {
            cur_use_comboIndex = 0;
        }
    }

    public void StartParticleChangeColorAni(Vector3 position)
    {
        if (!bInit)
            Start();

        particleSystemPoolChangeColor[cur_use_changeColorIndex].transform.position = position;
        particleSystemPoolChangeColor[cur_use_changeColorIndex].gameObject.SetActive(true);
        // Simulating zero time with restart clears leftover particles from the clone's previous
        // use before emission is re-enabled and Play starts it fresh.
        particleSystemPoolChangeColor[cur_use_changeColorIndex].Simulate(0.0f, true, true);
        var emission = particleSystemPoolChangeColor[cur_use_changeColorIndex].emission;
        emission.enabled = true;
        particleSystemPoolChangeColor[cur_use_changeColorIndex].Play();
        particleSystemPoolChangeColor[cur_use_changeColorIndex].gameObject.GetComponent<AutoStop>()
            .StartAni(PARTICLE_PLAY_TIME[4]);

        ++cur_use_changeColorIndex;
        if(cur_use_changeColorIndex >= BREAK_PARTICLE_CNT)
        {
            cur_use_changeColorIndex = 0;
        }
    }

    public void StartParticleCountDown(Vector3 position)
    {
        if (!bInit)
            Start();

        particleObjects[7].SetActive(true);
        particleObjects[7].transform.position = position;
        particleObjects[7].GetComponent<AutoStop>().StartAni(PARTICLE_PLAY_TIME[7]);
    }

    public void StopCountDownParticle()
    {
        particleObjects[7].SetActive(false);
    }

    public void StartParticleUpgradeAni(Vector3 position)
    {
        if (!bInit)
            Start();

        particleSystemPoolUpgrade[cur_use_upgradeIndex].transform.position = position;
        particleSystemPoolUpgrade[cur_use_upgradeIndex].gameObject.SetActive(true);
        particleSystemPoolUpgrade[cur_use_upgradeIndex].Simulate(0.0f, true, true);
        var emission = particleSystemPoolUpgrade[cur_use_upgradeIndex].emission;
        emission.enabled = true;
        particleSystemPoolUpgrade[cur_use_upgradeIndex].Play();
        particleSystemPoolUpgrade[cur_use_upgradeIndex].gameObject.GetComponent<AutoStop>().StartAni(PARTICLE_PLAY_TIME[5]);

        ++cur_use_upgradeIndex;
        if(cur_use_upgradeIndex >= BREAK_PARTICLE_CNT)
        {
            cur_use_upgradeIndex = 0;
        }
    }

    public void StartParticleTouchAni(Vector3 touchPosition)
    {
        if (!bInit)       
            Start();

        // Bounds check against the pool count; the cursor still advances and wraps even when no
        // particle is shown.
        if (particleSystemPoolTouch.Count > cur_use_touchIndex)
        {
            particleSystemPoolTouch[cur_use_touchIndex].gameObject.SetActive(true);
            particleSystemPoolTouch[cur_use_touchIndex].transform.position = touchPosition;
            particleSystemPoolTouch[cur_use_touchIndex].gameObject.GetComponent<AutoStop>().StartAni(PARTICLE_PLAY_TIME[2]);
        }

        ++cur_use_touchIndex;
        if(cur_use_touchIndex >= BREAK_PARTICLE_CNT)
        {
            cur_use_touchIndex = 0;
        }
    }

    public void StartParticleBreakAni(PARTICLE_STYLE style , Vector3 position , bool multiple , int count = BREAK_PARTICLE_CNT)
    {
        if (!bInit)
            Start();

        // Returns before indexing when there are no prefab objects at all.
        if (particleObjects.Length == 0)
            return;
        
        if (!multiple)
        {
            // Non-multiple mode plays the shared prefab instance for the given style and gets no
            // AutoStop timing from this method.
            particleObjects[(int)style].SetActive(true);
            particleObjects[(int)style].transform.position = position;
            particleSystems[(int)style].Play();
        }
        else
        {
            // Multiple mode always draws from the break pool cloned from index 0, whatever style
            // is passed; the style only selects the play time.
            particleSystemPool[cur_use_index].transform.position = position;
            particleSystemPool[cur_use_index].gameObject.SetActive(true);
            particleSystemPool[cur_use_index].Simulate(0.0f , true , true);
            var emission = particleSystemPool[cur_use_index].emission;
            emission.enabled = true;
            particleSystemPool[cur_use_index].Play();
            particleSystemPool[cur_use_index].gameObject.GetComponent<AutoStop>().StartAni(PARTICLE_PLAY_TIME[(int)style]);

            ++cur_use_index;
            if(cur_use_index >= BREAK_PARTICLE_CNT)
            {
                cur_use_index = 0;
            }
        }
    }

    public void SetPlusParticlePosition(Vector3 worldPos)
    {
        particleObjects[3].SetActive(true);
        particleObjects[3].transform.position = worldPos;
    }

    public void StopPlusParticlePosition()
    {
        particleObjects[3].SetActive(false);
    }

    void Update()
    {
        // Runs every frame so particleCam is passed the main camera's current state.
        RTTBlurObject.SynchronousCamera(Camera.main, particleCam);
    }

    public void On_TouchDown(Gesture gesture)
    {
        // 5.0f is the depth handed to the gesture's screen-to-world conversion.
        Vector3 touchPosition = gesture.GetTouchToWordlPoint(5.0f);

        // Touch bursts appear only while the current UI scene state is INGAME.
        if(GameSceneChanger.CurUISceneState == CheckUISceneState.INGAME)
            StartParticleTouchAni(touchPosition);
    }
}
