/*
 * Builds pools of particle and sprite-animation effect objects under this transform when the
 * singleton wakes, then lends them out to play at board positions and takes them back when they
 * finish. Particle effects are pooled per EffectType in m_particleObjPool and tracked while
 * playing in m_usedParticleObjList. Each sprite-animation kind has its own free list plus a
 * Grid-keyed dictionary holding the object currently shown on that cell. Looping effects
 * (selection and hint) stay out until the matching Stop call, while one-shot effects return
 * themselves through a "complete" event handler or a MoveEffect end callback. Gold key and
 * character effects are not pooled: each call instantiates a fresh object that destroys itself
 * when its move ends. The awake step also picks the UIPanel sorting layer from the PVP mode and
 * the current map.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace Game
{
    public class EffectManager : SingletonMonoDispatchObject<EffectManager>
    {

        /// <summary>
        /// Pool sizes fixed at awake. The pools never grow, so a burst beyond these counts either
        /// recycles a particle that is still playing or, for sprite animations, is skipped.
        /// </summary>
        private const int COUNT_PARTICLE_COMBO1 = 10;
        private const int COUNT_PARTICLE_COMBO2TO9 = 30;
        private const int COUNT_PARTICLE_COMBO10 = 10;
        private const int COUNT_PARTICLE_2P = 10;
        private const int COUNT_SELECTED_ANIMATION = 6;
        private const int COUNT_HINT_ANIMATION = 6;
        private const int COUNT_ITEM_ANIMATION = 10;
        /// <summary>
        /// Inspector-assigned prefabs. The Combo10 particle and the two selection animations are
        /// cloned from these, while the other pooled effects are loaded from asset bundle paths in
        /// _onAwake.
        /// </summary>
        public ParticleObject Prefab_Particle_Combo10;
        /// <summary>
        /// A single particle system, not pooled, started alongside Combo10 particles.
        /// </summary>
        public ParticleSystem Prefab_Particle_ComboFinsh;
        public SpriteAnimationObject Prefab_Animation_Selected;
        public SpriteAnimationObject Prefab_Animation_Selected_Combo;
        public SpriteAnimationObject Prefab_Animation_Hint;
        /// <summary>
        /// Toggled only through SetEnableBonusEffect, which keeps it in step with
        /// m_enableBonusEffect.
        /// </summary>
        public GameObject Bonus_Animation;

        /// <summary>
        /// Mirrors Bonus_Animation's active state; SetEnableBonusEffect acts only when the
        /// requested value differs from it.
        /// </summary>
        private bool m_enableBonusEffect;

        /// <summary>
        /// Free particle objects per effect type. Only the types filled in _onAwake (Combo1,
        /// Combo7, Combo2to9, Combo10, Coop2P) ever get a key, so PlayParticleByType skips pooled
        /// playback for any other type.
        /// </summary>
        Dictionary<EffectType, List<ParticleObject>> m_particleObjPool;
        /// <summary>
        /// Free sprite-animation objects, one list per kind. While an object is playing it sits in
        /// the matching Grid-keyed dictionary below instead, so it is held by only one of the two
        /// at a time.
        /// </summary>
        List<SpriteAnimationObject> m_selectedObjPool;
        List<SpriteAnimationObject> m_selectedObjPool_Combo;
        List<SpriteAnimationObject> m_hintObjPool;
        List<SpriteAnimationObject> m_hammerItemObjPool;
        List<SpriteAnimationObject> m_bombItemObjPool;
        List<SpriteAnimationObject> m_bossBlinkObjPool;
        List<SpriteAnimationObject> m_bossQuestionObjPool;

        /// <summary>
        /// Particles currently lent out, per type, in the order they were taken. Index 0 is the
        /// oldest and is the one recycled when the free list runs dry.
        /// </summary>
        Dictionary<EffectType, List<ParticleObject>> m_usedParticleObjList;
        Dictionary<EffectType, List<SpriteAnimationObject>> m_usedAniObjList;
        /// <summary>
        /// Maps a board cell to the animation shown on it, so each cell has at most one animation
        /// of each kind and the Stop methods can find it by Grid.
        /// </summary>
        Dictionary<Grid, SpriteAnimationObject> m_usedSelectedAniObjList;
        Dictionary<Grid, SpriteAnimationObject> m_usedSelectedAniObjList_Combo;
        Dictionary<Grid, SpriteAnimationObject> m_usedHintAniObjList;
        Dictionary<Grid, SpriteAnimationObject> m_usedHammerItemAniObjList;
        Dictionary<Grid, SpriteAnimationObject> m_usedBombItemAniObjList;
        Dictionary<Grid, SpriteAnimationObject> m_usedBossBlinkAniObjList;
        Dictionary<Grid, SpriteAnimationObject> m_usedBossQuestionAniObjList;

        /// <summary>
        /// Each field holds only the most recently created non-pooled instance. Earlier instances
        /// are released by their own move-end callbacks, not through these fields.
        /// </summary>
        GameObject Prefab_Particle_GoldKey;
        GameObject Prefab_Particle_CharEffect;

        protected override void _onAwake()
        {
            // Base singleton setup runs before the pools are built.
            base._onAwake();
            // Set to true here so the SetEnableBonusEffect(false) call at the end of _onAwake sees
            // a change and actually deactivates Bonus_Animation. With false here, that call would
            // do nothing.
            this.m_enableBonusEffect = true;

            this.m_particleObjPool = new Dictionary<EffectType, List<ParticleObject>>();
            this.m_selectedObjPool = new List<SpriteAnimationObject>();
            this.m_selectedObjPool_Combo = new List<SpriteAnimationObject>();
            this.m_hintObjPool = new List<SpriteAnimationObject>();
            this.m_hammerItemObjPool = new List<SpriteAnimationObject>();
            this.m_bombItemObjPool = new List<SpriteAnimationObject>();
            this.m_bossBlinkObjPool = new List<SpriteAnimationObject>();
            this.m_bossQuestionObjPool = new List<SpriteAnimationObject>();

            this.m_usedParticleObjList = new Dictionary<EffectType, List<ParticleObject>>();
            this.m_usedAniObjList = new Dictionary<EffectType, List<SpriteAnimationObject>>();
            this.m_usedSelectedAniObjList = new Dictionary<Grid, SpriteAnimationObject>();
            this.m_usedSelectedAniObjList_Combo = new Dictionary<Grid, SpriteAnimationObject>();
            this.m_usedHintAniObjList = new Dictionary<Grid, SpriteAnimationObject>();
            this.m_usedHammerItemAniObjList = new Dictionary<Grid, SpriteAnimationObject>();
            this.m_usedBombItemAniObjList = new Dictionary<Grid, SpriteAnimationObject>();
            this.m_usedBossBlinkAniObjList = new Dictionary<Grid, SpriteAnimationObject>();
            this.m_usedBossQuestionAniObjList = new Dictionary<Grid, SpriteAnimationObject>();

            // Combo1 풀
            {
                // The loaded asset serves as the clone template. A ParticleObject is added to it
                // when missing, so Instantiate<ParticleObject> has a component to clone.
                GameObject instance = AssetBundleManager.instance.loadFromFile<GameObject>("ingame/matchEffect_BigHeart");

                ParticleObject particle = instance.GetComponent<ParticleObject>();
                if (particle == null)
                {
                    particle = instance.AddComponent<ParticleObject>();
                }

                for (int i = 0; i < COUNT_PARTICLE_COMBO1; i++)
                {
                    // Each pass takes the type's list out, appends one clone and adds the list
                    // back, because Dictionary.Add throws on a key that is already present. After
                    // the loop the Combo1 key holds one list of 10 objects.
                    List<ParticleObject> objectList = null;
                    if (this.m_particleObjPool.ContainsKey(EffectType.Combo1))
                    {
                        objectList = this.m_particleObjPool[EffectType.Combo1];
                        this.m_particleObjPool.Remove(EffectType.Combo1);
                    }
                    else
                    {
                        objectList = new List<ParticleObject>();
                    }

                    ParticleObject obj = Instantiate<ParticleObject>(particle);
                    obj.Type = EffectType.Combo1;
                    obj.attachTo(this.transform);
                    objectList.Add(obj);

                    this.m_particleObjPool.Add(EffectType.Combo1, objectList);
                }
            }
            // Combo7 풀
            {
                GameObject instance = AssetBundleManager.instance.loadFromFile<GameObject>("ingame/matchEffect_heart");

                ParticleObject particle = instance.GetComponent<ParticleObject>();
                if (particle == null)
                {
                    particle = instance.AddComponent<ParticleObject>();
                }

                // Sized by COUNT_PARTICLE_COMBO1, so this pool also holds 10 objects.
                for (int i = 0; i < COUNT_PARTICLE_COMBO1; i++)
                {
                    List<ParticleObject> objectList = null;
                    if (this.m_particleObjPool.ContainsKey(EffectType.Combo7))
                    {
                        objectList = this.m_particleObjPool[EffectType.Combo7];
                        this.m_particleObjPool.Remove(EffectType.Combo7);
                    }
                    else
                    {
                        objectList = new List<ParticleObject>();
                    }

                    ParticleObject obj = Instantiate<ParticleObject>(particle);
                    obj.Type = EffectType.Combo7;
                    obj.attachTo(this.transform);
                    objectList.Add(obj);

                    this.m_particleObjPool.Add(EffectType.Combo7, objectList);
                }
            }

            // Combo2to9 풀
            {
                GameObject instance = AssetBundleManager.instance.loadFromFile<GameObject>("ingame/matchEffect_2_heart");

                ParticleObject particle = instance.GetComponent<ParticleObject>();
                if (particle == null)
                {
                    particle = instance.AddComponent<ParticleObject>();
                }

                // The largest particle pool: COUNT_PARTICLE_COMBO2TO9 gives it 30 objects.
                for (int i = 0; i < COUNT_PARTICLE_COMBO2TO9; i++)
                {
                    List<ParticleObject> objectList = null;
                    if (this.m_particleObjPool.ContainsKey(EffectType.Combo2to9))
                    {
                        objectList = this.m_particleObjPool[EffectType.Combo2to9];
                        this.m_particleObjPool.Remove(EffectType.Combo2to9);
                    }
                    else
                    {
                        objectList = new List<ParticleObject>();
                    }

                    ParticleObject obj = Instantiate<ParticleObject>(particle);
                    obj.Type = EffectType.Combo2to9;
                    obj.attachTo(this.transform);
                    objectList.Add(obj);

                    this.m_particleObjPool.Add(EffectType.Combo2to9, objectList);
                }
            }

            // Combo10 풀
            for (int i = 0; i < COUNT_PARTICLE_COMBO10; i++)
            {
                List<ParticleObject> objectList = null;
                if (this.m_particleObjPool.ContainsKey(EffectType.Combo10))
                {
                    objectList = this.m_particleObjPool[EffectType.Combo10];
                    this.m_particleObjPool.Remove(EffectType.Combo10);
                }
                else
                {
                    objectList = new List<ParticleObject>();
                }

                // Cloned from the inspector prefab rather than from an asset bundle path.
                ParticleObject obj = Instantiate<ParticleObject>(Prefab_Particle_Combo10);
                obj.Type = EffectType.Combo10;
                obj.attachTo(this.transform);
                objectList.Add(obj);

                this.m_particleObjPool.Add(EffectType.Combo10, objectList);
            }

            // 2p 풀
            {
                // The asset is cloned as a GameObject and its ParticleObject is fetched afterward,
                // so the asset must already carry a ParticleObject; unlike the combo pools, none
                // is added here. The loop runs COUNT_PARTICLE_COMBO10 times (10).
                GameObject instance = AssetBundleManager.instance.loadFromFile<GameObject>("ingame/Coop2PEffect");

                for (int i = 0; i < COUNT_PARTICLE_COMBO10; i++)
                {
                    List<ParticleObject> objectList = null;
                    if (this.m_particleObjPool.ContainsKey(EffectType.Coop2P))
                    {
                        objectList = this.m_particleObjPool[EffectType.Coop2P];
                        this.m_particleObjPool.Remove(EffectType.Coop2P);
                    }
                    else
                    {
                        objectList = new List<ParticleObject>();
                    }

                    GameObject obj = Instantiate<GameObject>(instance);
                    obj.GetComponent<ParticleObject>().Type = EffectType.Coop2P;
                    obj.GetComponent<ParticleObject>().attachTo(this.transform);
                    objectList.Add(obj.GetComponent<ParticleObject>());

                    this.m_particleObjPool.Add(EffectType.Coop2P, objectList);
                }
            }

            // Six selection animations of each style. A seventh cell selected while six are in use
            // is silently skipped by the Play methods.
            for (int i = 0; i < COUNT_SELECTED_ANIMATION; i++)
            {
                SpriteAnimationObject obj = Instantiate<SpriteAnimationObject>(Prefab_Animation_Selected);
                obj.Type = EffectType.Selected;
                obj.attachTo(this.transform);
                this.m_selectedObjPool.Add(obj);
            }

            for (int i = 0; i < COUNT_SELECTED_ANIMATION; i++)
            {
                SpriteAnimationObject obj = Instantiate<SpriteAnimationObject>(Prefab_Animation_Selected_Combo);
                // Combo-style objects get the same Selected type as the plain ones. They are told
                // apart only by the list that holds them.
                obj.Type = EffectType.Selected;
                obj.attachTo(this.transform);
                this.m_selectedObjPool_Combo.Add(obj);
            }

            {
                GameObject instance = AssetBundleManager.instance.loadFromFile<GameObject>("ingame/Prefab_item_hint");
                for (int i = 0; i < COUNT_HINT_ANIMATION; i++)
                {
                    GameObject item = GameObject.Instantiate(instance) as GameObject;
                    item.GetComponent<SpriteAnimationObject>().Type = EffectType.Hint;
                    item.GetComponent<SpriteAnimationObject>().attachTo(this.transform);
                    // Initial depths run from 600 to 605. PlayHintAnimationByGrid overwrites this
                    // value with a cell-based depth each time a hint is shown.
                    item.GetComponent<SpriteAnimationObject>().Depth = 600 + i;
                    this.m_hintObjPool.Add(item.GetComponent<SpriteAnimationObject>());
                }
            }

            {
                GameObject instance_itembomb = AssetBundleManager.instance.loadFromFile<GameObject>("ingame/Prefab_item_bomb");
                GameObject instance_itemhammer = AssetBundleManager.instance.loadFromFile<GameObject>("ingame/Prefab_item_Hammer");
                GameObject instance_bossBlink = AssetBundleManager.instance.loadFromFile<GameObject>("ingame/Prefab_boss_darkness");
                GameObject instance_bossQuestion = AssetBundleManager.instance.loadFromFile<GameObject>("ingame/Prefab_boss_question");
                // One loop fills all four item and boss pools, with ten objects each.
                for (int i = 0; i < COUNT_ITEM_ANIMATION; i++)
                {
                    GameObject item = GameObject.Instantiate(instance_itembomb) as GameObject;
                    item.GetComponent<SpriteAnimationObject>().Type = EffectType.Bomb;
                    item.GetComponent<SpriteAnimationObject>().attachTo(this.transform);
                    this.m_bombItemObjPool.Add(item.GetComponent<SpriteAnimationObject>());

                    GameObject item_hammer = GameObject.Instantiate(instance_itemhammer) as GameObject;
                    item_hammer.GetComponent<SpriteAnimationObject>().Type = EffectType.Hammer;
                    item_hammer.GetComponent<SpriteAnimationObject>().attachTo(this.transform);
                    this.m_hammerItemObjPool.Add(item_hammer.GetComponent<SpriteAnimationObject>());

                    GameObject bossBlinkItem = GameObject.Instantiate(instance_bossBlink) as GameObject;
                    bossBlinkItem.GetComponent<SpriteAnimationObject>().Type = EffectType.Boss_Blink;
                    bossBlinkItem.GetComponent<SpriteAnimationObject>().attachTo(this.transform);
                    this.m_bossBlinkObjPool.Add(bossBlinkItem.GetComponent<SpriteAnimationObject>());


                    GameObject bossQuestionItem = GameObject.Instantiate(instance_bossQuestion) as GameObject;
                    bossQuestionItem.GetComponent<SpriteAnimationObject>().Type = EffectType.Boss_Question;
                    bossQuestionItem.GetComponent<SpriteAnimationObject>().attachTo(this.transform);
                    this.m_bossQuestionObjPool.Add(bossQuestionItem.GetComponent<SpriteAnimationObject>());
                }
            }

            // Forces Bonus_Animation off at start; see the true assignment at the top of this
            // method.
            SetEnableBonusEffect(false);

            // Effects use the Spine layer at order 99 only outside PVP on a prison map. Every
            // other case, including having no map, uses the Particle layer at order 0.
            if (SharedPVPJoinData.instance.pvpMode == SharedPVPJoinData.PVPMode.NONE)
            {
                if (SharedIngameData.instance.playmap != null)
                {
                    if (SharedIngameData.instance.playmap.prison == true)
                    {
                        this.GetComponent<UIPanel>().sortingLayerName = "Spine";
                        this.GetComponent<UIPanel>().sortingOrder = 99;
                    }
                    else
                    {
                        this.GetComponent<UIPanel>().sortingLayerName = "Particle";
                        this.GetComponent<UIPanel>().sortingOrder = 0;
                    }
                }
                else
                {
                    this.GetComponent<UIPanel>().sortingLayerName = "Particle";
                    this.GetComponent<UIPanel>().sortingOrder = 0;
                }
            }
            else
            {
                this.GetComponent<UIPanel>().sortingLayerName = "Particle";
                this.GetComponent<UIPanel>().sortingOrder = 0;
            }
        }

        /// <summary>
        /// Plays the arrival sound, then destroys the GoldKey instance that finished moving.
        /// </summary>
        void GoldEffectMoveEnd(GameObject _obj)
        {
            SoundManager.instance.play("se_47", 0f, 1, 1f, -1f);
            _obj.SetActive(false);
            Destroy(_obj);
        }

        /// <summary>
        /// MoveEffect end callback for a Char_Effect instance. PlayParticleByType creates a new
        /// instance on every call, so this callback destroys it instead of pooling it.
        /// </summary>
        void CharEffectMoveEnd(GameObject _obj)
        {
            _obj.SetActive(false);
            Destroy(_obj);
        }

        /// <summary>
        /// MoveEffect end callback for pooled Coop2P particles, which return when their upward move
        /// ends rather than through a complete listener. It takes the object out of the used list,
        /// hides it and appends it to the free list. An object missing from the used list throws,
        /// and a target without a ParticleObject is ignored.
        /// </summary>
        void Coop2PMoveEnd(GameObject _obj)
        {
            if (_obj.GetComponent<ParticleObject>() != null)
            {
                ParticleObject obj = _obj.GetComponent<ParticleObject>();
                if (this.m_usedParticleObjList.ContainsKey(obj.Type) == true &&
                    this.m_usedParticleObjList[obj.Type].Contains(obj) == true)
                {
                    List<ParticleObject> objectList = this.m_usedParticleObjList[obj.Type];
                    // Remove followed by Add puts the same list reference back under the key. The
                    // pair only keeps Add from throwing on an existing key.
                    this.m_usedParticleObjList.Remove(obj.Type);
                    objectList.Remove(obj);
                    this.m_usedParticleObjList.Add(obj.Type, objectList);

                    if (this.m_particleObjPool.ContainsKey(obj.Type))
                    {
                        objectList = this.m_particleObjPool[obj.Type];
                        this.m_particleObjPool.Remove(obj.Type);
                    }
                    else
                    {
                        objectList = new List<ParticleObject>();
                    }
                    obj.visible = false;
                    objectList.Add(obj);
                    this.m_particleObjPool.Add(obj.Type, objectList);
                }
                else
                {
                    throw new UnityException("particle restore error");
                }
            }
        }

        /// <summary>
        /// Plays effect _type at each position in _posList. Combo10 also starts the shared finish
        /// system, GoldKey and Char_Effect each spawn one moving instance from _posList[0], and
        /// pooled types take one object per position. For GoldKey and Char_Effect an empty list
        /// throws on _posList[0]; for pooled types it plays nothing.
        /// </summary>
        public void PlayParticleByType(EffectType _type, List<Vector3> _posList)
        {
            // Not restarted while it is already playing, so overlapping Combo10 calls share one
            // run of the finish effect.
            if (_type == EffectType.Combo10 && this.Prefab_Particle_ComboFinsh.isPlaying == false)
            {
                this.Prefab_Particle_ComboFinsh.Play();
            }

            if (_type == EffectType.GoldKey)
            {
                // The field keeps only the latest instance. The move-end handler destroys the
                // instance that finished moving.
                this.Prefab_Particle_GoldKey = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/goldKeyEffect")) as GameObject;
                this.Prefab_Particle_GoldKey.transform.parent = this.transform;
                this.Prefab_Particle_GoldKey.transform.localScale = Vector3.one;
                this.Prefab_Particle_GoldKey.SetActive(true);

                // Bezier move over 0.7 seconds from the first position to the fixed point (37,
                // -961, -50). GoldEffectMoveEnd runs on arrival.
                MoveEffect moveEffect = this.Prefab_Particle_GoldKey.GetComponent<MoveEffect>();
                moveEffect.moveEndObj = GoldEffectMoveEnd;
                moveEffect.moveType = MoveEffect.MoveType.Bezier;
                moveEffect.moveTime = 0.7f;
                moveEffect.effectMove(_posList[0], new Vector3(37f, -961f, -50f));
                moveEffect.play();
            }

            if (_type == EffectType.Char_Effect)
            {
                this.Prefab_Particle_CharEffect = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/charBlockEffect")) as GameObject;
                this.Prefab_Particle_CharEffect.transform.parent = this.transform;
                this.Prefab_Particle_CharEffect.transform.localScale = Vector3.one;
                this.Prefab_Particle_CharEffect.SetActive(true);

                MoveEffect moveEffect = this.Prefab_Particle_CharEffect.GetComponent<MoveEffect>();
                moveEffect.moveEndObj = CharEffectMoveEnd;
                moveEffect.moveType = MoveEffect.MoveType.Bezier;
                moveEffect.moveTime = 0.7f;
                // Rises 50 units in y from the first position over 0.7 seconds, after which
                // CharEffectMoveEnd destroys it.
                moveEffect.effectMove(_posList[0], _posList[0] + new Vector3(0f, 50f, 0f));
                moveEffect.play();

                // The child float text shows the character block exp with a plus sign; for
                // example, an exp of 5 is shown as "+5".
                FloatText floatTextLight = Finder.findChild<FloatText>(Prefab_Particle_CharEffect.transform, "pref_floatingText");
                floatTextLight.SetFloatTextLight("+" + SharedIngameData.instance.characterBlockExp.ToString());
            }

            // Pooled path. GoldKey and Char_Effect have no key in the pool dictionary, so they end
            // at the blocks above.
            if (this.m_particleObjPool.ContainsKey(_type))
            {
                foreach (Vector3 pos in _posList)
                {
                    ParticleObject obj = null;
                    // The type's free list is taken out for each position and added back after the
                    // object is chosen.
                    List<ParticleObject> objectList = this.m_particleObjPool[_type];
                    this.m_particleObjPool.Remove(_type);
                    // Normal case: the first free object is taken and appended to the used list,
                    // which keeps the used list ordered oldest first.
                    if (0 < objectList.Count)
                    {
                        obj = objectList[0];
                        objectList.Remove(obj);

                        List<ParticleObject> usedObjectList;
                        if (this.m_usedParticleObjList.ContainsKey(_type))
                        {
                            usedObjectList = this.m_usedParticleObjList[_type];
                            this.m_usedParticleObjList.Remove(_type);
                        }
                        else
                        {
                            usedObjectList = new List<ParticleObject>();
                        }
                        usedObjectList.Add(obj);
                        this.m_usedParticleObjList.Add(_type, usedObjectList);
                    }
                    else
                    {
                        // Pool exhausted: the oldest playing object (index 0) is stopped, moved to
                        // the end of the used list and replayed at the new position. For example,
                        // Combo1 has 10 objects; with none playing and 12 positions, positions 1
                        // to 10 take free objects, and positions 11 and 12 reuse the particles
                        // started for positions 1 and 2. A type with neither free nor used objects
                        // throws.
                        List<ParticleObject> usedObjectList = null;
                        if (this.m_usedParticleObjList.ContainsKey(_type))
                        {
                            usedObjectList = this.m_usedParticleObjList[_type];
                            this.m_usedParticleObjList.Remove(_type);
                        }

                        if (usedObjectList == null || usedObjectList.Count <= 0)
                        {
                            throw new UnityException("particle used error");
                        }
                        else
                        {
                            obj = usedObjectList[0];
                            usedObjectList.Remove(obj);
                            obj.Stop();
                            usedObjectList.Add(obj);
                        }
                        this.m_usedParticleObjList.Add(_type, usedObjectList);
                    }

                    // Re-adds the free list that was removed at the top of this iteration.
                    this.m_particleObjPool.Add(_type, objectList);
                    // Both branches replace local x and y with pos, set z to -10 and play once.
                    // They differ only in how the object comes back to the pool.
                    if (_type == EffectType.Coop2P)
                    {
                        Vector3 position = obj.transform.localPosition;
                        position.x = pos.x;
                        position.y = pos.y;
                        position.z = -10;
                        obj.transform.localPosition = position;
                        obj.Play(1);

                        // Coop2P returns through Coop2PMoveEnd when its 0.7 second Bezier rise of
                        // 50 units ends, not through a complete event.
                        MoveEffect moveEffect = obj.GetComponent<MoveEffect>();
                        moveEffect.moveEndObj = Coop2PMoveEnd;
                        moveEffect.moveType = MoveEffect.MoveType.Bezier;
                        moveEffect.moveTime = 0.7f;
                        moveEffect.effectMove(position, position + new Vector3(0f, 50f, 0f));
                        moveEffect.play();
                    }
                    else
                    {
                        Vector3 position = obj.transform.localPosition;
                        position.x = pos.x;
                        position.y = pos.y;
                        position.z = -10;
                        obj.transform.localPosition = position;
                        // Other types return through onCompleteParticle when the particle raises
                        // "complete".
                        obj.AddEventListener("complete", onCompleteParticle);
                        obj.Play(1);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the selection animation on a cell. Nothing happens if the cell already has one or
        /// the pool is empty. It is played with a count of 100000 and no completion listener, so it
        /// stays until StopSelectedAnimationByGrid returns it.
        /// </summary>
        public void PlaySelectedAnimationByGrid(Grid _grid, Vector3 _pos)
        {
            if (this.m_usedSelectedAniObjList.ContainsKey(_grid) == false
                && 0 < this.m_selectedObjPool.Count)
            {
                SpriteAnimationObject obj = this.m_selectedObjPool[0];
                this.m_selectedObjPool.Remove(obj);
                this.m_usedSelectedAniObjList.Add(_grid, obj);
                Vector3 position = obj.transform.localPosition;
                position.x = _pos.x;
                position.y = _pos.y;
                obj.transform.localPosition = position;
                obj.Play(100000);
                // Starts at scale 1.8 and tweens down to 1 over 0.2 seconds with DOTween, giving a
                // pop-in.
                obj.transform.localScale = new Vector3(1.8f, 1.8f, 1.8f);
                obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
            }
        }

        /// <summary>
        /// Hides the cell's selection animation and appends it back to the free list. A cell
        /// without one is ignored.
        /// </summary>
        public void StopSelectedAnimationByGrid(Grid _grid)
        {
            if (this.m_usedSelectedAniObjList.ContainsKey(_grid) == true)
            {
                SpriteAnimationObject obj = this.m_usedSelectedAniObjList[_grid];
                this.m_usedSelectedAniObjList.Remove(_grid);
                obj.visible = false;
                this.m_selectedObjPool.Add(obj);
            }
        }

        /// <summary>
        /// Same flow as PlaySelectedAnimationByGrid, but drawn from the combo-style pool and
        /// tracked in its own dictionary, so one cell can hold both styles at once.
        /// </summary>
        public void PlaySelectedAnimationByGrid_Combo(Grid _grid, Vector3 _pos)
        {
            if (this.m_usedSelectedAniObjList_Combo.ContainsKey(_grid) == false
                && 0 < this.m_selectedObjPool_Combo.Count)
            {
                SpriteAnimationObject obj = this.m_selectedObjPool_Combo[0];
                this.m_selectedObjPool_Combo.Remove(obj);
                this.m_usedSelectedAniObjList_Combo.Add(_grid, obj);
                Vector3 position = obj.transform.localPosition;

                position.x = _pos.x;
                position.y = _pos.y;
                obj.transform.localPosition = position;
                obj.Play(100000);
                obj.transform.localScale = new Vector3(1.8f, 1.8f, 1.8f);
                obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
            }
        }

        public void StopSelectedAnimationByGrid_Combo(Grid _grid)
        {
            if (this.m_usedSelectedAniObjList_Combo.ContainsKey(_grid) == true)
            {
                SpriteAnimationObject obj = this.m_usedSelectedAniObjList_Combo[_grid];
                this.m_usedSelectedAniObjList_Combo.Remove(_grid);
                obj.visible = false;
                this.m_selectedObjPool_Combo.Add(obj);
            }
        }

        /// <summary>
        /// Stops the combo-style animation on the cell, then shows the plain style there without
        /// the scale pop. If the cell already shows the plain style it is left as is. If the plain
        /// pool is empty, the cell ends with no selection animation at all.
        /// </summary>
        public void SwitchComboSelectedAnimationToSelectedAnimation(Grid _grid, Vector3 _pos)
        {
            this.StopSelectedAnimationByGrid_Combo(_grid);

            if (this.m_usedSelectedAniObjList.ContainsKey(_grid) == false
                && 0 < this.m_selectedObjPool.Count)
            {
                SpriteAnimationObject obj = this.m_selectedObjPool[0];
                this.m_selectedObjPool.Remove(obj);
                this.m_usedSelectedAniObjList.Add(_grid, obj);
                Vector3 position = obj.transform.localPosition;
                position.x = _pos.x;
                position.y = _pos.y;
                obj.transform.localPosition = position;
                obj.Play(100000);
            }
        }


        /// <summary>
        /// Shows the hint animation on a cell, offset by -1 in x and +27 in y from _pos. Like
        /// selection, it is played with a count of 100000 and is returned only by
        /// StopHintAnimationByGrid.
        /// </summary>
        public void PlayHintAnimationByGrid(Grid _grid, Vector3 _pos)
        {
            if (this.m_usedHintAniObjList.ContainsKey(_grid) == false
                && 0 < this.m_hintObjPool.Count)
            {
                SpriteAnimationObject obj = this.m_hintObjPool[0];
                this.m_hintObjPool.Remove(obj);
                this.m_usedHintAniObjList.Add(_grid, obj);
                Vector3 position = obj.transform.localPosition;
                position.x = _pos.x - 1;
                position.y = _pos.y + 27;
                // Depth is (Column-1)*39 + (Row-1)*3 + 500. For example, Column 2, Row 3 gives 39
                // + 6 + 500 = 545, and Column 1, Row 1 gives 500. For rows 1 to 13, each cell in a
                // column gets a distinct value below the first value of the next column.
                obj.Depth = ((_grid.Column - 1) * 13 * 3) + ((_grid.Row - 1) * 3) + 500;
                obj.transform.localPosition = position;
                obj.Play(100000);
            }
        }

        /// <summary>
        /// Hides the cell's hint and returns it to the free list. Cells without a hint are ignored.
        /// </summary>
        public void StopHintAnimationByGrid(Grid _grid)
        {
            if (this.m_usedHintAniObjList.ContainsKey(_grid) == true)
            {
                SpriteAnimationObject obj = this.m_usedHintAniObjList[_grid];
                this.m_usedHintAniObjList.Remove(_grid);
                obj.visible = false;
                this.m_hintObjPool.Add(obj);
            }
        }

        /// <summary>
        /// One-shot darkness animation on a cell. It plays once and returns itself through the
        /// complete event, so callers need no Stop call. A cell that already has one, or an empty
        /// pool, is skipped.
        /// </summary>
        public void PlayBossDarknessAnimationByGrid(Grid _grid, Vector3 _pos)
        {
            if (this.m_usedBossBlinkAniObjList.ContainsKey(_grid) == false
                && 0 < this.m_bossBlinkObjPool.Count)
            {
                SpriteAnimationObject obj = this.m_bossBlinkObjPool[0];
                this.m_bossBlinkObjPool.Remove(obj);
                this.m_usedBossBlinkAniObjList.Add(_grid, obj);
                Vector3 position = obj.transform.localPosition;
                position.x = _pos.x;
                position.y = _pos.y;
                obj.transform.localPosition = position;
                obj.AddEventListener("complete", this.StopBossDarknessAnimationByGrid);
                obj.Play(1);
            }
        }

        /// <summary>
        /// Complete handler: finds the cell whose animation raised the event, detaches this
        /// handler, hides the object and returns it to the free list. Events from objects not in
        /// the dictionary are ignored.
        /// </summary>
        public void StopBossDarknessAnimationByGrid(IEvent _event)
        {
            foreach (var pair in this.m_usedBossBlinkAniObjList)
            {
                if (pair.Value == _event.GetTarget() as SpriteAnimationObject)
                {
                    (_event.GetTarget() as SpriteAnimationObject).RemoveEventListener(_event.GetEventType(), this.StopBossDarknessAnimationByGrid);
                    SpriteAnimationObject obj = this.m_usedBossBlinkAniObjList[pair.Key];
                    // Removing an entry while the dictionary is being enumerated would make the
                    // next enumeration step throw, so the loop breaks right after the removal.
                    this.m_usedBossBlinkAniObjList.Remove(pair.Key);
                    obj.visible = false;
                    this.m_bossBlinkObjPool.Add(obj);
                    break;
                }
            }
        }

        /// <summary>
        /// Same one-shot flow as the darkness animation, using its own pool and dictionary.
        /// </summary>
        public void PlayBossQuestionAnimationByGrid(Grid _grid, Vector3 _pos)
        {
            if (this.m_usedBossQuestionAniObjList.ContainsKey(_grid) == false
                && 0 < this.m_bossQuestionObjPool.Count)
            {
                SpriteAnimationObject obj = this.m_bossQuestionObjPool[0];
                this.m_bossQuestionObjPool.Remove(obj);
                this.m_usedBossQuestionAniObjList.Add(_grid, obj);
                Vector3 position = obj.transform.localPosition;
                position.x = _pos.x;
                position.y = _pos.y;
                obj.transform.localPosition = position;
                obj.AddEventListener("complete", this.StopBossQuestionAnimationByGrid);
                obj.Play(1);
            }
        }

        /// <summary>
        /// Complete handler for question animations; it works the same way as
        /// StopBossDarknessAnimationByGrid and also breaks after removing the entry.
        /// </summary>
        public void StopBossQuestionAnimationByGrid(IEvent _event)
        {
            foreach (var pair in this.m_usedBossQuestionAniObjList)
            {
                if (pair.Value == _event.GetTarget() as SpriteAnimationObject)
                {
                    (_event.GetTarget() as SpriteAnimationObject).RemoveEventListener(_event.GetEventType(), this.StopBossQuestionAnimationByGrid);
                    SpriteAnimationObject obj = this.m_usedBossQuestionAniObjList[pair.Key];
                    this.m_usedBossQuestionAniObjList.Remove(pair.Key);
                    obj.visible = false;
                    this.m_bossQuestionObjPool.Add(obj);
                    break;
                }
            }
        }

        /// <summary>
        /// One-shot hammer animation offset by -30 in both x and y from _pos.
        /// StopHammerItemAnimationByGrid returns it on complete.
        /// </summary>
        public void PlayHammerItemAnimationByGrid(Grid _grid, Vector3 _pos)
        {
            if (this.m_usedHammerItemAniObjList.ContainsKey(_grid) == false
                && 0 < this.m_hammerItemObjPool.Count)
            {
                SpriteAnimationObject obj = this.m_hammerItemObjPool[0];
                this.m_hammerItemObjPool.Remove(obj);
                this.m_usedHammerItemAniObjList.Add(_grid, obj);
                Vector3 position = obj.transform.localPosition;
                position.x = _pos.x - 30;
                position.y = _pos.y - 30;
                obj.transform.localPosition = position;
                obj.AddEventListener("complete", this.StopHammerItemAnimationByGrid);
                obj.Play(1);
            }
        }

        /// <summary>
        /// Complete handler for hammer animations; it matches the event target against the
        /// dictionary values and then returns the object to the free list.
        /// </summary>
        public void StopHammerItemAnimationByGrid(IEvent _event)
        {
            foreach (var pair in this.m_usedHammerItemAniObjList)
            {
                if (pair.Value == _event.GetTarget() as SpriteAnimationObject)
                {
                    (_event.GetTarget() as SpriteAnimationObject).RemoveEventListener(_event.GetEventType(), this.StopHammerItemAnimationByGrid);
                    SpriteAnimationObject obj = this.m_usedHammerItemAniObjList[pair.Key];
                    this.m_usedHammerItemAniObjList.Remove(pair.Key);
                    obj.visible = false;
                    this.m_hammerItemObjPool.Add(obj);
                    break;
                }
            }
        }

        /// <summary>
        /// One-shot bomb animation offset by +30 in y. StopBombItemAnimationByGrid returns it on
        /// complete.
        /// </summary>
        public void PlayBombItemAnimationByGrid(Grid _grid, Vector3 _pos)
        {
            if (this.m_usedBombItemAniObjList.ContainsKey(_grid) == false
                && 0 < this.m_bombItemObjPool.Count)
            {
                SpriteAnimationObject obj = this.m_bombItemObjPool[0];
                this.m_bombItemObjPool.Remove(obj);
                this.m_usedBombItemAniObjList.Add(_grid, obj);
                Vector3 position = obj.transform.localPosition;
                position.x = _pos.x;
                position.y = _pos.y + 30;
                obj.transform.localPosition = position;
                obj.AddEventListener("complete", this.StopBombItemAnimationByGrid);
                obj.Play(1);
            }
        }

        /// <summary>
        /// Complete handler for bomb animations; it breaks right after removing the entry, for the
        /// same enumeration reason as the other handlers.
        /// </summary>
        public void StopBombItemAnimationByGrid(IEvent _event)
        {
            foreach (var pair in this.m_usedBombItemAniObjList)
            {
                if (pair.Value == _event.GetTarget() as SpriteAnimationObject)
                {
                    (_event.GetTarget() as SpriteAnimationObject).RemoveEventListener(_event.GetEventType(), this.StopBombItemAnimationByGrid);
                    SpriteAnimationObject obj = this.m_usedBombItemAniObjList[pair.Key];
                    this.m_usedBombItemAniObjList.Remove(pair.Key);
                    obj.visible = false;
                    this.m_bombItemObjPool.Add(obj);
                    break;
                }
            }
        }

        /// <summary>
        /// Activates or deactivates Bonus_Animation only when the value changes, so repeated calls
        /// with the same value do nothing.
        /// </summary>
        public void SetEnableBonusEffect(bool _enable)
        {
            if (this.m_enableBonusEffect.Equals(_enable) == false)
            {
                this.Bonus_Animation.SetActive(_enable);
                this.m_enableBonusEffect = _enable;
            }
        }

        public bool IsEnableBonusEffect()
        {
            return m_enableBonusEffect;
        }

        /// <summary>
        /// Complete handler for pooled particles other than Coop2P. It takes the finished object
        /// out of its used list, hides it and appends it to its free list. A particle missing from
        /// the used list throws, and SpriteAnimationObject targets are ignored.
        /// </summary>
        private void onCompleteParticle(IEvent _event)
        {
            if (_event.GetTarget() is ParticleObject)
            {
                ParticleObject obj = _event.GetTarget() as ParticleObject;
                // An object recycled by PlayParticleByType stays in the used list, just moved to
                // its end, so a later complete from it still passes this check.
                if (this.m_usedParticleObjList.ContainsKey(obj.Type) == true &&
                    this.m_usedParticleObjList[obj.Type].Contains(obj) == true)
                {
                    List<ParticleObject> objectList = this.m_usedParticleObjList[obj.Type];
                    this.m_usedParticleObjList.Remove(obj.Type);
                    objectList.Remove(obj);
                    this.m_usedParticleObjList.Add(obj.Type, objectList);

                    if (this.m_particleObjPool.ContainsKey(obj.Type))
                    {
                        objectList = this.m_particleObjPool[obj.Type];
                        this.m_particleObjPool.Remove(obj.Type);
                    }
                    else
                    {
                        objectList = new List<ParticleObject>();
                    }
                    obj.visible = false;
                    objectList.Add(obj);
                    this.m_particleObjPool.Add(obj.Type, objectList);
                }
                else
                {
                    throw new UnityException("particle restore error");
                }
            }
            else if (_event.GetTarget() is SpriteAnimationObject)
            {
                // do nothing
            }
        }
    }
}
