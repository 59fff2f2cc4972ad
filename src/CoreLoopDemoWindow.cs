/*
 * Runs a turn-based battle demo between the cat and a stream of enemies. Initialize creates the
 * cat entity, wires the stat buttons and, once the cat's controller is found, wires the dungeon
 * button. Clicking that button starts StartBattleCoroutine, which alternates cat and enemy
 * attacks, applies damage to the entities, spawns floating damage labels and, after each kill,
 * grants xp and spawns an enemy one point stronger in every stat. m_State, m_Exiting and
 * m_BattleCoroutine link the button handler to the coroutines: a click during battle only raises
 * m_Exiting, and EndBattleCoroutine resets wave, hp and enemy data but keeps Max Wave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Rewired;
using CatQuest.UI;
using Persistent;
using Rewired.Integration.UnityUI;

    public class CoreLoopDemoWindow : Window
    {
        [SerializeField]
        private Button m_DungeonButton;
        [SerializeField]
        private Text m_DungeonButtonText;
        [SerializeField]
        private Text m_StatusText;
        [SerializeField]
        private Text m_PointsText;
        [SerializeField]
        private Text m_LevelText;
        [SerializeField]
        private Text m_HpText;
        [SerializeField]
        private Text m_DmgText;
        /// <summary>
        /// Slot 0 shows the cat's hp and slot 1 the enemy's, matching the slots of
        /// m_CharControllers.
        /// </summary>
        [SerializeField]
        private Text[] m_CharHpTexts = new Text[2];
        [SerializeField]
        private Button m_AddHpButton;
        [SerializeField]
        private Button m_AddDmgButton;
        [SerializeField]
        private Text m_WaveText;
        [SerializeField]
        private Image m_XpProgressBar;
        [SerializeField]
        private Text m_XpProgressText;
        [SerializeField]
        private Text m_MaxWaveText;

        /// <summary>
        /// Current wave, counted from 1; m_MaxWave keeps the highest wave reached and is not
        /// lowered when a battle ends.
        /// </summary>
        private int m_Wave = 1;
        private Persistent.EnemyData m_CurrEnemyData;
        /// <summary>
        /// Stats of the last spawned enemy; GetNextEnemyData builds each new enemy from it.
        /// </summary>
        private Persistent.EnemyData m_PrevEnemyData;
        private CatEntity m_CatEntity;
        private EnemyEntity m_EnemyEntity;
        /// <summary>
        /// Slot 0 is the cat, found in Initialize; slot 1 is the current enemy, created and
        /// destroyed per wave.
        /// </summary>
        private CharController[] m_CharControllers = new CharController[2];
        /// <summary>
        /// Set by a click during battle; the battle loop checks it at the top of each round and
        /// again after the cat's turn, so the attack in progress still finishes.
        /// </summary>
        private bool m_Exiting;
        private Game m_Game;

        private Text m_DamageTextPrefab;

        private State m_State;
        /// <summary>
        /// Non-null from the start of a battle until EndBattleCoroutine clears it, which blocks a
        /// second concurrent battle.
        /// </summary>
        private Coroutine m_BattleCoroutine;
        private int m_MaxWave;

        /// <summary>
        /// OnClickDungeonButton switches on NotStarted and Battle to choose between starting a
        /// battle and requesting an exit.
        /// </summary>
        public enum State
        {
            NotStarted,
            Battle,
            Max
        }

        #region Public Methods

        public override void Initialize(Game game)
        {
            m_Game = game;

            m_DamageTextPrefab = Resources.Load<Text>("Prefabs/UI/DamageFeedbackText");

            // Placeholder hp text; RefreshCharHpTexts overwrites slot 0 once the cat's controller
            // is found.
            m_CharHpTexts[0].text = string.Format("Hp: {0}/{1}", 10, 10);
            m_CharHpTexts[1].text = string.Format("Hp: {0}/{1}", 10, 10);

            m_MaxWave = m_Wave = 1;

            m_CatEntity = new CatEntity();
            RefreshStats();

            m_StatusText.text = string.Empty;
            // Enemy hp text stays hidden until CreateNextEnemyCoroutine spawns an enemy.
            m_CharHpTexts[1].gameObject.SetActive(false);

            m_AddHpButton.onClick.AddListener(() =>
            {
                HandleClickAddStat(0);
            });

            m_AddDmgButton.onClick.AddListener(() =>
            {
                HandleClickAddStat(1);
            });

            // The cat's controller is looked up on a child named "Cat" of the Game transform.
            var catTransform = m_Game.transform.Find("Cat");
            if(catTransform)
            {
                m_CharControllers[0] = catTransform.GetComponent<CharController>();
            }

            // Without the cat's controller, the method returns before the dungeon button gets its
            // listener, so no battle can start; the stat buttons are already wired.
            if(null == m_CharControllers[0])
            {
                Debug.LogWarning("Can't start battle, char controller is missing.");
                return;
            }

            RefreshCharHpTexts();

            m_DungeonButtonText.text = "Start\nDungeon";
            m_DungeonButton.onClick.AddListener(() =>
            {
                OnClickDungeonButton();
            });
        }

        /// <summary>
        /// Index 0 raises max hp, index 1 raises damage. RefreshStats afterwards hides both buttons
        /// once extraStatPoints is zero or below.
        /// </summary>
        private void HandleClickAddStat(int index)
        {
            // m_CatEntity is created in Initialize; a click before that is ignored.
            if (null == m_CatEntity)
                return;

            switch(index)
            {
                // Hp
                case 0:
                    m_CatEntity.AddHp(1);
                    
                    // Outside battle, hp is refilled so the cat enters the next battle at full
                    // health; during battle the current hp is left as is.
                    if (State.NotStarted == m_State)
                    {
                        m_CatEntity.RestoreHp();
                    }

                    RefreshCharHpTexts();
                    break;

                // Dmg
                case 1:
                    m_CatEntity.AddPDmg(1);
                    break;
            }

            RefreshStats();
        }

        /// <summary>
        /// Wave texts are written before the null check, so they update even before the cat exists.
        /// </summary>
        private void RefreshStats()
        {
            m_WaveText.text = "Wave: " + m_Wave;
            m_MaxWaveText.text = "Max Wave: " + m_MaxWave;

            if(null == m_CatEntity)
                return;

            m_LevelText.text = "Lv: " + m_CatEntity.data.stats.level;
            m_HpText.text = "Hp: " + m_CatEntity.data.stats.maxhp;
            m_DmgText.text = "Dmg: " + m_CatEntity.data.stats.pdmg;

            m_PointsText.text = "Points: " + m_CatEntity.extraStatPoints;

            int curr = m_CatEntity.data.stats.xp;
            int next = m_CatEntity.currentLevelData.nextXp;

            // Fill is xp over the xp needed for the next level, e.g. 3 of 10 gives 0.3 and the
            // text "3/10".
            m_XpProgressBar.fillAmount = (float)curr / (float)next;
            m_XpProgressText.text = curr + "/" + next;

            // Only hides the buttons; they are shown again only on a level-up in the battle loop.
            if(0 >= m_CatEntity.extraStatPoints)
            {
                SetAddStatPointsEnabled(false);
            }
        }

        /// <summary>
        /// Each side is refreshed only while its entity exists, so the enemy text is left alone
        /// before the first spawn.
        /// </summary>
        private void RefreshCharHpTexts()
        {
            if(null != m_CatEntity)
                m_CharHpTexts[0].text = "Hp: " + m_CatEntity.data.stats.hp + "/" + m_CatEntity.data.stats.maxhp;
            if(null != m_EnemyEntity)
                m_CharHpTexts[1].text = "Hp: " + m_EnemyEntity.data.stats.hp + "/" + m_EnemyEntity.data.stats.maxhp;
        }

        public void OnClickDungeonButton()
        {
            switch(m_State)
            {
                // Starts a battle only if none is recorded as running.
                case State.NotStarted:
                    if(null != m_BattleCoroutine)
                        return;

                    m_BattleCoroutine = StartCoroutine(StartBattleCoroutine());
                    break;

                case State.Battle:
                    // Does not stop the coroutine; the battle loop ends at its next check and then
                    // runs EndBattleCoroutine.
                    m_Exiting = true;
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Writes into the ref target, which is m_CurrEnemyData, and saves the result as the base
        /// for the next call. Example: an enemy with hp 3 and pdmg 2 is followed by one with hp 4,
        /// maxhp 4 and pdmg 3.
        /// </summary>
        private void GetNextEnemyData(ref Persistent.EnemyData data)
        {
            data = m_PrevEnemyData;
            data.stats.level++;
            data.stats.xp++;
            data.stats.hp++;
            data.stats.pdmg++;
            data.stats.maxhp = data.stats.hp; //hp up would reset max hp so update max hp as well
            
            m_PrevEnemyData = data;
        }

        /// <summary>
        /// Has no effect on controllers when no enemy exists, but always hides the enemy hp text.
        /// </summary>
        private void DestroyEnemyController()
        {
            if(null != m_CharControllers[1])
            {
                Destroy(m_CharControllers[1].gameObject);
                m_CharControllers[1] = null;
            }

            m_CharHpTexts[1].gameObject.SetActive(false);
        }

        private void CreateDamageText(Vector3 worldPosition, int amount)
        {
            // The world point goes to screen space through the game's world camera, and
            // InstantiateElement then maps it onto the UI canvas.
            var vScreenPosition = m_Game.worldCamera.WorldToScreenPoint(worldPosition);
            var label = m_Game.guiSystem.InstantiateElement<Text>(m_DamageTextPrefab, vScreenPosition);
            
            label.text = "-" + amount;

            // The label rises 20 units over 1.5 s while fading out over 1 s after a 0.5 s delay,
            // so both tweens end together and the label is then destroyed.
            label.rectTransform
                .DOAnchorPosY(label.rectTransform.anchoredPosition.y + 20f, 1.5f);

            label.DOFade(0f, 1f)
                .SetDelay(0.5f)
                .OnComplete(()=>
                {
                    Destroy(label.gameObject);
                });
        }

        /// <summary>
        /// Shows or hides both stat buttons together.
        /// </summary>
        private void SetAddStatPointsEnabled(bool value)
        {
            m_AddHpButton.gameObject.SetActive(value);
            m_AddDmgButton.gameObject.SetActive(value);
        }

        #region coroutines

        IEnumerator CreateNextEnemyCoroutine()
        {
            // Removes the previous enemy's object and hides its hp text before the new one is
            // built.
            DestroyEnemyController();

            Debug.Log("Creating next enemy..");
            
            GetNextEnemyData(ref m_CurrEnemyData);
            // The entity exists before the prefab has finished loading, so the hp text can be
            // filled as soon as the controller appears.
            m_EnemyEntity = new EnemyEntity();
            m_EnemyEntity.Initialize(m_CurrEnemyData);

            var request = Resources.LoadAsync<CharController>("Prefabs/Entity/Monster");
            yield return request;

            var prefab = request.asset as CharController;
            m_CharControllers[1] = Instantiate<CharController>(prefab);
            m_CharControllers[1].transform.SetParent(m_Game.transform);
            // Spawned fully transparent so FadeInCoroutine can bring it in; the caller resumes
            // only after the fade.
            m_CharControllers[1].SetColorAlpha(0f);
            m_CharHpTexts[1].gameObject.SetActive(true);
            RefreshCharHpTexts();

            yield return StartCoroutine(m_CharControllers[1].FadeInCoroutine());

            Debug.Log("Creating next enemy.. DONE.");
        }

        IEnumerator EndBattleCoroutine()
        {
            m_StatusText.text = "Exiting Dungeon..";
            // The status text stays visible for 1.5 s before the reset.
            yield return new WaitForSeconds(1.5f);

            DestroyEnemyController();
            m_CatEntity.RestoreHp();
            RefreshCharHpTexts();

            m_Wave = 1;
            RefreshStats();

            m_StatusText.text = string.Empty;
            // State, button text, exit flag and coroutine handle are all reset here, so the next
            // click can start a fresh battle.
            m_State = State.NotStarted;
            m_DungeonButtonText.text = "Start\nDungeon";
            m_Exiting = false;
            m_BattleCoroutine = null;
            // Clearing the enemy data makes the next battle start again from first-wave enemy
            // stats.
            m_CurrEnemyData = m_PrevEnemyData = new Persistent.EnemyData();
        }

        IEnumerator StartBattleCoroutine()
        {
            // Battle is set before any yield, so a click during the entry delay already counts as
            // an exit request.
            m_State = State.Battle;
            m_StatusText.text = "Entering Dungeon..";
            m_DungeonButtonText.text = "Exit\nDungeon";

            yield return StartCoroutine( CreateNextEnemyCoroutine() );

            yield return new WaitForSeconds(1.5f);

            m_StatusText.text = "Battle..";

            while(!m_Exiting)
            {
                yield return StartCoroutine(m_CharControllers[0].AttackCoroutine());

                // Damage equals the attacker's pdmg, e.g. cat pdmg 2 against enemy hp 3 leaves 1.
                int dmg = m_CatEntity.data.stats.pdmg;
                m_EnemyEntity.TakeDamage(dmg);
                RefreshCharHpTexts();
                CreateDamageText(
                    m_CharControllers[1].transform.position + new Vector3(-0.1f, 0.1f, 0f), //make it appear near head
                    dmg
                );

                if(!m_EnemyEntity.IsAlive())
                {
                    m_CatEntity.AddXp(m_EnemyEntity.data.stats.xp);

                    // Read right after AddXp; a level-up shows the stat buttons again so new
                    // points can be spent mid-battle.
                    if(m_CatEntity.wasLeveledUp)
                    {
                        SetAddStatPointsEnabled(true);
                        m_StatusText.text = "Level Up!!!";
                        yield return new WaitForSeconds(1f);
                    }

                    yield return StartCoroutine( m_CharControllers[1].FadeOutCoroutine() );
                    m_Wave++;

                    // Max Wave only grows, e.g. wave 4 after a previous best of 6 leaves 6.
                    if(m_MaxWave < m_Wave)
                    {
                       m_MaxWave = m_Wave;
                    }

                    RefreshStats();

                    m_StatusText.text = "Next Wave..";
                    yield return new WaitForSeconds(1.5f);

                    yield return StartCoroutine( CreateNextEnemyCoroutine() );

                    RefreshCharHpTexts();

                    m_StatusText.text = "Battle..";
                    yield return new WaitForSeconds(1.5f);
                }
                else
                    yield return new WaitForSeconds(1.5f);

                // An exit requested during the cat's turn skips the enemy's reply.
                if(m_Exiting)
                    break;

                yield return StartCoroutine(m_CharControllers[1].AttackCoroutine());

                dmg = m_EnemyEntity.data.stats.pdmg;
                m_CatEntity.TakeDamage(dmg);
                RefreshCharHpTexts();
                CreateDamageText(
                    m_CharControllers[0].transform.position + new Vector3(0.1f, 0.1f, 0f), //make it appear near head
                    dmg
                );
                
                // The cat's death leaves the loop the same way as an exit, through
                // EndBattleCoroutine.
                if(!m_CatEntity.IsAlive())
                {
                    break;
                }

                yield return new WaitForSeconds(1.5f);
            }

            yield return StartCoroutine( EndBattleCoroutine() );
        }
        #endregion
    }
