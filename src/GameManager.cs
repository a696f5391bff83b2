/*
 * Runs one play session: the title and pre-run menus, the timed run itself, and the result screen,
 * then reloads the scene for the next run. Once the start trigger fires, parallel coroutines drive
 * the run: one moves distance, one raises the health drain, one applies that drain, and one
 * charges puffs, all until gameOver is set. Boosts from puffs, start items and summons switch the
 * shared static playerMoveSpeed and invincibleState, and hold back level-up cards until the boost
 * ends. Death either revives through a consumable or leads through a zoom, box offers and ads to
 * the results, which also update saved distance and gate progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Scene controller that other scripts reach for shared flags such as gameStart, playerMoveSpeed,
/// invincibleState and gameOver.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Camera local position captured at shake start and restored when the shake ends.
    /// </summary>
    Vector3 originalPos;
    /// <summary>
    /// The shake lasts shakeDuration / decreaseFactor seconds of unscaled time, so 0.2 s with the
    /// defaults.
    /// </summary>
    public float shakeDuration = 0.2f;
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1f;

    public int gateMaxLevel = 5;
    /// <summary>
    /// Distances at which each gate level is reached, indexed by gate level; both the in-run flags
    /// and the saved gateLevel read it.
    /// </summary>
    public float[] nextGateDistance;

    /// <summary>
    /// Static so movers elsewhere can read the current speed without a reference; Awake resets it
    /// to moveSpeed for each scene load.
    /// </summary>
    public static float playerMoveSpeed;
    public static bool gameStart;

    public float moveSpeed = 8f;
    /// <summary>
    /// Run distance, grown by IncreaseDistance at playerMoveSpeed units per second of scaled time.
    /// </summary>
    public float distance;

    /// <summary>
    /// While true, HealthDown skips the drain and TakeDamage ignores hits.
    /// </summary>
    public bool invincibleState;
    public bool puffState;
    public bool boostState;
    /// <summary>
    /// The three boost flags puffState, boostState and motherMaggotSummonState also make SetExp
    /// defer card choices into tempChoiceCardNumber.
    /// </summary>
    public bool motherMaggotSummonState;

    public float puffTime = 5f;

    /// <summary>
    /// Player level within this run; it starts at 0 and only SetExp raises it.
    /// </summary>
    int level;
    public float initExp = 10f;
    [HideInInspector]
    public float currentExp;
    [HideInInspector]
    public int currentPuffNumber;
    [HideInInspector]
    public float currentPuffChargeTime;

    public float maxSpeed = 15f;
    public float basicHealthDecreaseAmount = 1f;
    /// <summary>
    /// Health lost per HealthDown tick before multipliers, recalculated from distance every 0.1 s.
    /// </summary>
    float currentHealthDecreaseAmount;

    /// <summary>
    /// Boxes collected this run; ShowResult uses it to choose between the box offer and the result
    /// panel.
    /// </summary>
    public int getBoxNumber;

    public bool gameOver;

    public GameObject rankButton;

    public Image healthBar;
    public Text healthText;
    public Image expBar;
    public Text goldText;
    public Text distanceText;

    public Animator gameStartAnim;
    public EasyTween shopTween;

    Spawner spawner;
    CardManager cardManager;

    public GameObject player;

    public GameObject resultPanel;

    public GameObject puff;
    public GameObject boosterEffect;

    public Image puffGuageImage;
    public Text puffNumberText;

    public int maxPuffNumber = 1;
    public float puffChargeTime = 20f;

    public ShopManager shopManager;

    public GameObject[] consumableItemImage;
    public bool[] consumableItemActivate;

    public GameObject settingPanel;
    public GameObject giveUpButtonGB;
    public Image bgmImage;
    public Image sfxImage;
    public Sprite[] musicOnOFFSprite;

    public GameObject quitPanel;

    public GameObject[] explosionEffect;

    public BoxcardManager boxcardManager;
    public GameObject foundBoxPanel;
    public Text result_currentDistance;
    public Text result_bestRecordText;
    public Text result_nextLevelDistance;
    public Text result_equippedmentUnlockText;
    public Text result_GoldText;

    public ParticleSystem reviveEffect;
    public Animator hatAnimator;
    public GameObject shadowSprite;
    public GameObject bodySprite;
    SpriteRenderer bodySpriteR;
    public GameObject deadSprite;

    public GameObject levelFlag;
    /// <summary>
    /// Run-local copy of the saved gate level, so flags can advance during the run while the saved
    /// value only changes in SetResultText.
    /// </summary>
    int tempGateLevel;

    public float basicMaxHealth = 300f;
    [HideInInspector]
    public float currentHealth;

    [Header("UpgradableAbility")]
    public float maxHealth;
    public float decreaseHpDownSpeed;
    public float defensePoint;
    public float basicDefensePoint = 10f;
    public float increaseAdditionalHp;
    public float increaseAdditionalExp;
    public float startFurtherDistance;
    public float increaseGetGoldAmount;
    public float increasePuffScale;
    public float increasePuffTime;
    public float consumableStartFurtherDistance;
    public float consumableIncreaseGetGoldAmount;
    public float consumableEternityIncreaseHp;
    public int consumableMaxPuffIncrease;
    public float consumableBonusLifeRecoverAmout;

    public float boosterSpeed = 50f;

    public ParticleSystem bleedEffect;

    public GameObject playerSkills;

    /// <summary>
    /// Distance the start boost runs to, summed from the upgrade and the start consumable.
    /// </summary>
    float sumOfStartBoostDistance;
    [HideInInspector]
    public float sumOfGetGoldAmount;

    [HideInInspector]
    public bool activateVoodoo;
    /// <summary>
    /// Revives left this run; ApplyConsumableItem adds one from the revive item and Revive spends
    /// one.
    /// </summary>
    public int reviveNumber;

    /// <summary>
    /// Card choices owed from level-ups that happened during a boost; each boost end pays out one
    /// through CheckRemainTempChoiceCardNumber.
    /// </summary>
    public int tempChoiceCardNumber;

    [Header("CardAbility")]
    public float multipleDefencePoint;
    public float multipleDecreaseHpDownSpeed;
    public float multipleIncreaseAdditionalHp;
    public float multipleIncreaseAdditionalExp;
    public float multipleIncreaseGoldDropRate;
    public float syringeDefencePoint;

    /// <summary>
    /// Growth of the health drain with distance, used in HealthDownAmountIncrease.
    /// </summary>
    public float healthDecreaseAmountIncreaseSpeed = 0.005f;

    [Header("EnemyAbilityChangeByDistance")]
    public float enemyDamageRate = 0.005f;
    public float enemyShootDelayRate = 0.001f;

    /// <summary>
    /// Guards that stop overlapping shakes and red flashes when hits land close together.
    /// </summary>
    bool isShaking;
    bool isColorChanged;

    public float maxY = 1f;
    /// <summary>
    /// Lower bound used to place level flags just above the ground line.
    /// </summary>
    public float minY = -2.8f;

    /// <summary>
    /// Static so it survives SceneManager.LoadScene; the title panel therefore only shows on the
    /// first load of the session.
    /// </summary>
    static bool notFirstGameConnect;

    public GameObject gameTitlePanel;
    public Text gameTitleText;
    /// <summary>
    /// Set from the start click until ActivateStartTrigger, blocking settings, escape and a second
    /// start click during the intro.
    /// </summary>
    bool cantOpenSetting;

    public GameObject reviewPanel;
    public Text reviewExplanationText;
    public Text yesReviewText;
    public Text noReviewText;
    public GameObject unlockPanel;
    public Text unlockText;
    /// <summary>
    /// Static so an unlock found on the result screen survives the scene reload and is shown by
    /// OpenUnlockPanel on the next Start.
    /// </summary>
    public static bool unlockPanelOpen;

    public GameObject adsErrorPanel;
    public Text adsErrorText;

    public GameObject confettiParticle;
    public GameObject playerSkillSet;
    public GameObject consumableItemTextSet;
    public Text[] consumableItemText;

    public GameObject x2goldButton;
    public GameObject x2goldLine;
    /// <summary>
    /// When true on an even play count, RestartGame skips the full-screen ad and rolls the count
    /// back.
    /// </summary>
    public bool alreadyShowAds;

    void Awake()
    {
        // The Find calls depend on scene objects named exactly "Spawner" and "CardManager".
        bodySpriteR = bodySprite.GetComponent<SpriteRenderer>();
        gameStart = false;
        playerMoveSpeed = moveSpeed;
        spawner = GameObject.Find("Spawner").GetComponent<Spawner>();
        cardManager = GameObject.Find("CardManager").GetComponent<CardManager>();
        
        // These shop calls run in Awake, so they finish before Start copies maxHealth into
        // currentHealth.
        shopManager.SetHatPossess();
        shopManager.IncreaseUpgradeAbilityByHatSetBonus();
        shopManager.UpgradeAbilityApply();
    }

    void Start()
    {
        if (!notFirstGameConnect)
        {
            gameTitlePanel.SetActive(true);
            notFirstGameConnect = true;
        }

        // Starting from the saved gate level means flags only appear for gates the player has not
        // yet passed in earlier runs.
        tempGateLevel = DataManager.Instance.gateLevel;

        getBoxNumber = 0;
        currentHealth = maxHealth;

        // The review and unlock panels are checked on every scene load, so they can appear before
        // the run starts.
        OpenReviewPanel();
        OpenUnlockPanel();

        SetHealthText();
        SetGoldText();
        SetDistanceText();
        SetExp();
        SetConsumableItemText();
    }

    IEnumerator CloseTitileCor()
    {
        // The title fades from white to clear over 0.5 s (lerpTime grows by 2 per second), then
        // the panel is disabled.
        Image titleImage = gameTitlePanel.GetComponent<Image>();
        float lerpTime = 0f;

        while (lerpTime < 1f)
        {
            titleImage.color = Color.Lerp(Color.white, Color.clear, lerpTime);
            lerpTime += Time.deltaTime * 2f;

            yield return null;
        }

        gameTitlePanel.SetActive(false);
    }

    void Update()
    {
        // Escape does nothing while a card choice is open, before the first tutorial is done, or
        // during the start intro.
        if (cardManager.cardPanel.activeSelf || !DataManager.Instance.tutorial[0] || cantOpenSetting)
            return;

        // Before the run, escape opens the quit prompt; during the run, it pauses and opens
        // settings with the give-up button, unless a panel is already open.
        if (Input.GetKeyDown("escape") && !gameStart)
        {
            SoundManager.Instance.ClickSound();
            quitPanel.SetActive(true);
        }

        else if (Input.GetKeyDown("escape") && gameStart && !settingPanel.activeSelf && !resultPanel.activeSelf)
        {
            SaveAndLoad.Instance.TimeScaleStopController();
            SoundManager.Instance.ClickSound();

            settingPanel.SetActive(true);
            giveUpButtonGB.SetActive(true);
        }

    }

    public void CloseTitlePanel()
    {
        SoundManager.Instance.ClickSound();
        gameTitleText.enabled = false;
        StartCoroutine(CloseTitileCor());
    }

    public void YesQuitGame()
    {
        SaveAndLoad.Instance.ExitGame();
    }

    public void CloseQuitPanel()
    {
        // Time is only restored during a run, since the menu never stopped it.
        if (gameStart)
            SaveAndLoad.Instance.TimeScaleRestoreController();
        SoundManager.Instance.ClickSound();

        quitPanel.SetActive(false);
    }

    public void ActiveExplosionEffect(Vector3 spawnPos, int explosionNum)
    {
        SoundManager.Instance.ExplosionSound();

        // explosionNum indexes explosionEffect; each effect object is destroyed after 2 s.
        GameObject explodeEff = Instantiate(explosionEffect[explosionNum], spawnPos, Quaternion.identity);

        Destroy(explodeEff, 2f);

    }

    public void ActiveBleedEffect(Vector3 spawnPos)
    {
        MyAdsManager.Instance.LogError("测试   流血特效 ");
    }

    public void ClickGameStartButton()
    {
        // Ignores repeat clicks while the intro started by an earlier click is still playing.
        if (cantOpenSetting)
            return;

        rankButton.SetActive(false);
        consumableItemTextSet.SetActive(false);

        SoundManager.Instance.StartSound();
        SoundManager.Instance.FadeOutAndPlayMusic(false);

        cantOpenSetting = true;
        // ApplyConsumableItem runs here, before ActivateStartTrigger, so the item bonuses are in
        // place when the boost check and gold totals read them.
        shopTween.OpenCloseObjectAnimation();

        ApplyConsumableItem();
    }

    //게임스타트 트리거
    public void GameStartAnimationActivate()
    {
        gameStartAnim.SetTrigger("GameStart");
    }

    // 게임 시작시 실행
    public void ActivateStartTrigger()
    {
        // Clears the intro lock and launches every run loop; each of them ends or idles once
        // gameOver is set.
        cantOpenSetting = false;

        gameStart = true;
        StartCoroutine(HealthDownAmountIncrease());
        StartCoroutine(HealthDown());
        StartCoroutine(IncreaseDistance());
        StartCoroutine(ChargingPuff());
        // Hat card abilities are applied before CheckStartBoostOn, so any changes they make are
        // already in effect when the start boost begins.
        ApplyHatCardAbility();

        spawner.StartSpawnObject();
        CheckStartBoostOn();

        StartCoroutine(TriggerAnimationConsumableItemInStart());
    }

    IEnumerator TriggerAnimationConsumableItemInStart()
    {
        // Only the start-distance item pauses time, so its use animation plays while the run is
        // frozen; the wait is in real time for that reason.
        if (consumableItemActivate[0])
            SaveAndLoad.Instance.TimeScaleStopController();

        // 애니매이션 실행
        if (consumableItemActivate[0])
        {
            SoundManager.Instance.ItemUseSound();
            consumableItemImage[0].GetComponent<Animator>().SetTrigger("use");
        }

        yield return new WaitForSecondsRealtime(1f);
        // The slot 0 icon is hidden after one real second whether or not the item was used.
        consumableItemImage[0].SetActive(false);

        if (consumableItemActivate[0])
            SaveAndLoad.Instance.TimeScaleRestoreController();
    }

    void CheckStartBoostOn()
    {
        if (DataManager.Instance.upgradeLevel[5] > 0)
        {
            // Slot 5 of the saved upgrade levels enables the start-distance upgrade; the 0.1
            // threshold below skips the boost when the total is effectively zero.
            sumOfStartBoostDistance += startFurtherDistance;
        }

        if (sumOfStartBoostDistance > 0.1f)
        {
            StartCoroutine(StartBoostState(sumOfStartBoostDistance));
        }
    }

    IEnumerator StartBoostState(float destDistance)
    {
        // Puff size grows by increasePuffScale on every axis, for example 0.2 gives a scale of
        // 1.2.
        puff.transform.localScale = new Vector3(1f + increasePuffScale, 1f + increasePuffScale, 1f + increasePuffScale);
        puff.SetActive(true);
        playerSkillSet.SetActive(false);
        boosterEffect.SetActive(true);

        boostState = true;

        // Speed scales with the target distance but is held between boosterSpeed and 100: with a
        // booster speed of 50, a target of 100 gives 50, 200 gives 60, and 500 gives 100.
        playerMoveSpeed = Mathf.Clamp(destDistance * 0.3f, boosterSpeed, 100f);
        invincibleState = true;

        yield return new WaitForSeconds(0.05f);
        SoundManager.Instance.BoosterSound(1);

        // Polls every 0.05 s until IncreaseDistance carries the run past the target distance.
        while (distance < destDistance)
        {
            yield return new WaitForSeconds(0.05f);
        }

        puff.SetActive(false);
        playerSkillSet.SetActive(true);
        boosterEffect.SetActive(false);

        boostState = false;

        playerMoveSpeed = moveSpeed;
        invincibleState = false;

        // Level-ups deferred during the boost are offered once the boost is over.
        StartCoroutine(CheckRemainTempChoiceCardNumber());
    }

    public void ClickPuffButton()
    {
        // A puff needs a charge, an active run, and no other boost, puff tutorial or game over in
        // progress.
        if (currentPuffNumber <= 0 || puffState || motherMaggotSummonState ||
            boostState || !gameStart || gameOver || TutorialManager.puffTutorial)
            return;

        SoundManager.Instance.BoosterSound(0);
        StartCoroutine(ActivePuffState());
    }

    IEnumerator ActivePuffState()
    {
        currentPuffNumber--;
        puffNumberText.text = "" + currentPuffNumber.ToString("0");

        puff.transform.localScale = new Vector3(1f + increasePuffScale, 1f + increasePuffScale, 1f + increasePuffScale);
        puff.SetActive(true);
        playerSkillSet.SetActive(false);
        boosterEffect.SetActive(true);

        playerMoveSpeed = boosterSpeed;
        invincibleState = true;

        puffState = true;

        // Full speed lasts the scaled puff time minus 0.5 s, and the ramp below takes exactly 0.5
        // s, so the whole puff lasts puffTime * (1 + increasePuffTime). For example, 5 * 1.2 = 6
        // s.
        yield return new WaitForSeconds(puffTime * (1f + increasePuffTime) - 0.5f);

        float lerpTime = 0f;
        while (lerpTime < 1f)
        {
            // Eases speed from boosterSpeed back to moveSpeed as lerpTime rises by 2 per second.
            playerMoveSpeed = Mathf.Lerp(boosterSpeed, moveSpeed, lerpTime);
            lerpTime += Time.deltaTime * 2f;

            yield return null;
        }

        puff.SetActive(false);
        playerSkillSet.SetActive(true);
        boosterEffect.SetActive(false);

        playerMoveSpeed = moveSpeed;
        invincibleState = false;

        puffState = false;

        StartCoroutine(CheckRemainTempChoiceCardNumber());
    }

    public void MotherMaggotBoostStart()
    {
        // The sound is played by name through Invoke, 0.02 s after the boost starts.
        Invoke("PlayMotherMaggotSound", 0.02f);

        motherMaggotSummonState = true;
        boosterEffect.SetActive(true);
        // Summon boosts use a fixed speed of 30 instead of boosterSpeed, and they stay on until
        // MotherMaggotBoostEnd is called.
        playerMoveSpeed = 30f;
        invincibleState = true;
    }

    void PlayMotherMaggotSound()
    {
        SoundManager.Instance.MotherMaggotSound();
    }

    public void MotherMaggotBoostEnd()
    {
        motherMaggotSummonState = false;
        boosterEffect.SetActive(false);
        playerMoveSpeed = moveSpeed;
        invincibleState = false;

        StartCoroutine(CheckRemainTempChoiceCardNumber());
    }

    IEnumerator ChargingPuff()
    {
        // Runs for the whole scene; it only accumulates charge while below maxPuffNumber and
        // before game over. With 20 s per charge, the gauge fills at 5 percent per second.
        while (true)
        {
            if (currentPuffNumber < maxPuffNumber && !gameOver)
            {
                currentPuffChargeTime += Time.deltaTime;
                puffGuageImage.fillAmount = currentPuffChargeTime / puffChargeTime;

                if (currentPuffChargeTime >= puffChargeTime)
                {
                    currentPuffNumber++;
                    // Any charge time left over past the threshold is dropped when a puff is
                    // granted.
                    currentPuffChargeTime = 0f;
                    SetPuffNumberText();
                }
            }

            yield return null;
        }
    }

    public void SetPuffNumberText()
    {
        puffNumberText.text = "" + currentPuffNumber.ToString("0");
        puffGuageImage.fillAmount = currentPuffChargeTime / puffChargeTime;
    }

    //시간이 지남에 따라 0.1초 마다 hp감소
    IEnumerator HealthDown()
    {
        // The first drain tick comes one second after the start.
        yield return new WaitForSeconds(1f);
        while (!gameOver)
        {
            if (!invincibleState)
            {
                // Loss per tick is the base drain scaled by the upgrade reduction and card
                // multiplier. For example, 1 * (1 - 0.2) * 1 = 0.8 every 0.1 s, or 8 health per
                // second.
                currentHealth -= currentHealthDecreaseAmount * (1f - decreaseHpDownSpeed) * multipleDecreaseHpDownSpeed;
                // 게임오버가 될 경우
                if (currentHealth <= 0f)
                {
                    SoundManager.Instance.PlayerDeathSound();

                    // With a revive left, this loop ends and Revive starts a fresh HealthDown
                    // after restoring health.
                    if (reviveNumber > 0)
                    {
                        StartCoroutine(Revive());
                        yield break;
                    }

                    else
                    {
                        currentHealth = 0f;
                        gameOver = true;

                        SetHealthText();
                        GameOver();
                        yield break;
                    }
                }

                else
                {
                    SetHealthText();
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    IEnumerator HealthDownAmountIncrease()
    {
        while (!gameOver)
        {
            // The drain grows linearly with distance and gently compounds. At distance 1000,
            // 1.00006^1000 is about 1.062, so 1 + 1000 * 0.005 * 1.062 gives about 6.31 per tick
            // with the default values.
            currentHealthDecreaseAmount = basicHealthDecreaseAmount + distance * healthDecreaseAmountIncreaseSpeed * Mathf.Pow(1.00006f, distance);

            yield return new WaitForSeconds(0.1f);
        }
    }

    IEnumerator IncreaseDistance()
    {
        while (!gameOver)
        {
            // Adds speed * 0.2 every 0.2 s, so distance advances by playerMoveSpeed per second; at
            // 8 that is 1.6 per tick.
            distance += playerMoveSpeed * 0.2f;
            SetDistanceText();

            // The flag spawns 15 units before the gate distance, so a gate at 500 places its flag
            // at 485; tempGateLevel then moves on to the next gate.
            if (distance >= nextGateDistance[tempGateLevel] - 15f)
            {
                Instantiate(levelFlag, new Vector3(11f, minY + 1.5f, 0f), Quaternion.identity);
                tempGateLevel++;
            }

            yield return new WaitForSeconds(0.2f);
        }
    }

    IEnumerator Revive()
    {
        // 체력, 관성 정지
        currentHealth = 0f;
        SetHealthText();
        // Time is stopped for the death pose and item animation, so the waits until the restore
        // below use real time.
        SaveAndLoad.Instance.TimeScaleStopController();

        DeadMotion();

        yield return new WaitForSecondsRealtime(0.5f);

        // 아이템 사용
        if (consumableItemActivate[4])
        {
            SoundManager.Instance.ItemUseSound();
            consumableItemImage[4].GetComponent<Animator>().SetTrigger("use");
        }

        yield return new WaitForSecondsRealtime(1f);

        consumableItemImage[4].SetActive(false);
        // The revive icon is hidden and one revive spent even if the revive item slot was not the
        // source.
        reviveNumber--;

        // 목숨 회복
        currentHealth = maxHealth * consumableBonusLifeRecoverAmout;
        SetHealthText();
        
        // 이펙트
        reviveEffect.Play();

        SoundManager.Instance.RebornClipSound();

        // 무적 & 시간회복
        invincibleState = true;
        SaveAndLoad.Instance.TimeScaleRestoreController();
        ReviveMotion();

        // A new drain loop is needed because the old one ended with yield break when it called
        // Revive.
        StartCoroutine(HealthDown());

        // This wait uses scaled time, so after time is restored the player stays invincible for
        // 1.8 s of game time.
        yield return new WaitForSeconds(1.8f);

        invincibleState = false;
    }

    void DeadMotion()
    {
        // The hat is moved under the player before the body is hidden, so it stays visible for the
        // dead animation; ReviveMotion moves it back under the body.
        hatAnimator.transform.SetParent(player.transform);
        bodySprite.SetActive(false);
        shadowSprite.SetActive(false);
        hatAnimator.SetBool("dead", true);
        deadSprite.SetActive(true);

        playerSkills.SetActive(false);
    }

    void ReviveMotion()
    {
        hatAnimator.transform.SetParent(bodySprite.transform);
        bodySprite.SetActive(true);
        shadowSprite.SetActive(true);
        hatAnimator.SetBool("dead", false);
        deadSprite.SetActive(false);

        playerSkills.SetActive(true);
    }

    void GameOver()
    {
        Debug.Log("GameOver");

        StartCoroutine(ZoomInPlayerWhenDead());

        playerMoveSpeed = 0f;

        DeadMotion();

        // ShowResult runs 1.8 s of scaled time later, after the zoom has played.
        Invoke("ShowResult", 1.8f);
    }

    IEnumerator ZoomInPlayerWhenDead()
    {
        Vector3 originPos = Camera.main.transform.position;
        // The target sits 10 units toward the camera and 1 unit right of the player.
        Vector3 destPos = player.transform.position - 10 * Vector3.forward + Vector3.right;
        float lerpTime = 0f;

        while (lerpTime <= 1f)
        {
            lerpTime += Time.deltaTime * 1.5f;
            Camera.main.orthographicSize -= Time.deltaTime * 1.5f;
            // Raising lerpTime to the power 0.2 front-loads the motion. At lerpTime 0.1 the camera
            // is already about 63 percent of the way there, and the whole zoom takes about 0.67 s.
            Camera.main.transform.position = Vector3.Lerp(originPos, destPos, Mathf.Pow(lerpTime, 0.2f));

            yield return null;
        }
    }

    void ShowResult()
    {
        SetResultText();

        SaveAndLoad.Instance.TimeScaleStopController();

        // Until the first tutorial is done, boxes are shown directly with no ad offer and no
        // result panel.
        if (!DataManager.Instance.tutorial[0])
        {
            boxcardManager.ShowBox(getBoxNumber, true);
            return;
        }

        if (getBoxNumber > 0)
            foundBoxPanel.SetActive(true);

        else
        {
            // Result sound 1 plays when SetResultText reported a newly unlocked gate, and sound 0
            // otherwise.
            if (result_equippedmentUnlockText.enabled == true)
                SoundManager.Instance.ResultSound(1);
            else
                SoundManager.Instance.ResultSound(0);

            resultPanel.SetActive(true);

            if (unlockPanelOpen)
                confettiParticle.SetActive(true);
        }
    }

    public void YesSeeAdsAndOpenBox()
    {
        SoundManager.Instance.ClickSound();

        MyAdsManager.Instance.LogError("@@@@@@@@@@@@   GameManager:    YesSeeAdsAndOpenBox     ");
        // With adbreakerON the reward ad is skipped and the boxes open at once.
        if (!DataManager.Instance.adbreakerON)
        {
            AdsManager.Instance.ShowRewardAds(0);
        }

        else
        {
            foundBoxPanel.SetActive(false);
            boxcardManager.ShowBox(getBoxNumber, true);
        }
    }

    public void NoOpenBoxAndShowResultPanel()
    {
        SoundManager.Instance.ClickSound();
        foundBoxPanel.SetActive(false);

        if (result_equippedmentUnlockText.enabled == true)
            SoundManager.Instance.ResultSound(1);
        else
            SoundManager.Instance.ResultSound(0);

        resultPanel.SetActive(true);
    }

    void SetResultText()
    {
        result_currentDistance.text = "" + distance.ToString("0") + "m";

        if (distance > DataManager.Instance.farthestDistance)
        {
            DataManager.Instance.farthestDistance = distance;
            result_bestRecordText.enabled = true;
        }

        // The loop can pass several gates in one run. For example, 1200 m against gates at 500,
        // 1000 and 2000 raises the level from 0 to 2.
        while (distance >= nextGateDistance[DataManager.Instance.gateLevel])
        {
            DataManager.Instance.gateLevel++;
            result_equippedmentUnlockText.enabled = true;
            unlockPanelOpen = true;
        }

        // Once every gate is open, a localized message replaces the next distance. languageNum 1,
        // 2 and 3 select their own strings, and any other value uses English.
        if (DataManager.Instance.gateLevel < gateMaxLevel)
        {
            result_nextLevelDistance.text = "" + nextGateDistance[DataManager.Instance.gateLevel].ToString("0") + "m";
        }

        else
        {
            if (SaveAndLoad.languageNum == 1)
            {
                result_nextLevelDistance.text = "모든 아이템을 열었습니다!";
            }

            else if (SaveAndLoad.languageNum == 2)
            {
                result_nextLevelDistance.text = "Deblocați toate lucrurile!";
            }
            
            else if (SaveAndLoad.languageNum == 3)
            {
                result_nextLevelDistance.text = "解锁所有的东西！";
            }

            else
            {
                result_nextLevelDistance.text = "Unlock All Stuff!";
            }
        }

        // With adbreakerON, the round's gold is added to the saved total here, and the shown round
        // figure is then doubled; otherwise the double-gold ad button is offered instead.
        if (DataManager.Instance.adbreakerON)
        {
            x2goldLine.SetActive(true);
            x2goldButton.SetActive(false);

            DataManager.Instance.currentGold += player.GetComponent<Player>().sumOfGoldThisRound;
            SetGoldText();

            player.GetComponent<Player>().sumOfGoldThisRound *= 2;
        }

        else
        {
            x2goldLine.SetActive(false);
            x2goldButton.SetActive(true);
        }

        result_GoldText.text = "" + player.GetComponent<Player>().sumOfGoldThisRound.ToString("0");
    }

    public void X2GoldButtonClick()
    {
        SoundManager.Instance.ClickSound();

        MyAdsManager.Instance.LogError("@@@@@@@@@@@@   GameManager:    X2GoldButtonClick     ");
        AdsManager.Instance.ShowRewardAds(2);
    }

    public void RestartGame()
    {
        SoundManager.Instance.ClickSound();

        // Finishing any run marks the first tutorial as done.
        if (!DataManager.Instance.tutorial[0])
            DataManager.Instance.tutorial[0] = true;

        DataManager.Instance.playNumber++;

        // 몇판마다 전면배너 광고 출력
        if (DataManager.Instance.playNumber % 2 == 0 && !DataManager.Instance.adbreakerON && !alreadyShowAds)
        {
            MyAdsManager.Instance.LogError("@@@@@@@@@@@@   GameManager:    RestartGame     ");
            AdsManager.Instance.ShowAdmobFullBanner();
        }

        // When an ad was already shown, the count is rolled back, so the next restart is even
        // again. For example, 3 becomes 4 and then drops back to 3.
        if(DataManager.Instance.playNumber % 2 == 0 && alreadyShowAds)
            DataManager.Instance.playNumber--;

        SaveAndLoad.Instance.TimeScaleRestoreController();
        // Time is restored and data saved before the scene reload, because static time control and
        // saved state outlive the scene.
        SaveAndLoad.Instance.SaveData();

        SoundManager.Instance.FadeOutAndPlayMusic(true);

        SceneManager.LoadScene(0);
    }

    public void TakeDamage(float damage)
    {
        // Hits are ignored entirely while either the card invincibility or a boost is active.
        if (cardManager.rottenMaggotInvincibile || invincibleState)
            return;

        if (!gameOver)
        {
            SoundManager.Instance.EnemyAttackedSound();
            StartCoroutine(ShakeCamera());
            StartCoroutine(DamagedColorAnimation());
        }

        ActiveBleedEffect(player.transform.position);

        // Damage is reduced by flat defense, then by the syringe fraction and card multiplier,
        // with a floor of 1. For example, damage 30, defense 10 and syringe 0.2 give 20 * 0.8 =
        // 16, while damage 5 gives 1.
        currentHealth -= Mathf.Max((damage - defensePoint) * (1f - syringeDefencePoint) * multipleDefencePoint, 1f);
        // TakeDamage never ends the run itself; HealthDown sees the zero health on its next tick.
        SetHealthText();
        cardManager.ActivateSyringe();
    }

    IEnumerator ShakeCamera()
    {
        if (isShaking)
            yield break;

        isShaking = true;

        float currentshakeDuration = shakeDuration;

        originalPos = Camera.main.transform.localPosition;

        while (currentshakeDuration > 0)
        {
            Camera.main.transform.localPosition = originalPos + UnityEngine.Random.insideUnitSphere * shakeAmount;

            // Unscaled time lets the shake finish even while time is stopped.
            currentshakeDuration -= Time.unscaledDeltaTime * decreaseFactor;

            yield return null;
        }

        Camera.main.transform.localPosition = originalPos;

        isShaking = false;
    }

    IEnumerator DamagedColorAnimation()
    {
        if (isColorChanged)
            yield break;

        isColorChanged = true;

        float lerpTime = 0f;
        while (lerpTime <= 1f)
        {
            bodySpriteR.color = Color.Lerp(Color.red, Color.white, lerpTime);
            // The red flash fades to white over 0.2 s of scaled time.
            lerpTime += Time.deltaTime * 5f;

            yield return null;
        }

        bodySpriteR.color = Color.white;
        isColorChanged = false;
    }

    public void SetHealthText()
    {
        // Negative health is clamped to 0 here, so the display and HealthDown's death check both
        // see 0.
        if (currentHealth <= 0f)
            currentHealth = 0f;

        if (!gameOver)
        {
            healthText.text = "" + currentHealth.ToString("0") + "/" + maxHealth.ToString("0");
            healthBar.fillAmount = currentHealth / maxHealth;
        }

        else
        {
            healthText.text = "0/" + maxHealth.ToString("0");
            healthBar.fillAmount = 0f;
        }
    }

    public void SetGoldText()
    {
        // Gold is floored before formatting, so a fractional amount is never rounded up.
        goldText.text = "" + Mathf.Floor((float)DataManager.Instance.currentGold).ToString("0");
    }

    public void SetDistanceText()
    {
        distanceText.text = "" + distance.ToString("0") + "m";
    }

    public void SetExp()
    {
        // At most one level is gained per call, and any surplus carries over. For example, with
        // level 0 needing 10, an exp of 35 becomes 25 at level 1, where 20.9 is needed.
        if (currentExp >= CalculateNeedExp())
        {
            currentExp -= CalculateNeedExp();
            level += 1;

            // Level-ups during a boost are queued rather than opening the card panel mid-boost.
            if (puffState || boostState || motherMaggotSummonState)
            {
                tempChoiceCardNumber++;
            }

            else
            {
                cardManager.ShuffleAndShowCard();
            }
        }

        expBar.fillAmount = (currentExp / (CalculateNeedExp()));
    }

    IEnumerator CheckRemainTempChoiceCardNumber()
    {
        // The half-second delay lets the boost visuals finish before a card choice opens; only one
        // queued card is paid out per call.
        yield return new WaitForSeconds(0.5f);
        if (tempChoiceCardNumber > 0)
        {
            cardManager.ShuffleAndShowCard();
            tempChoiceCardNumber -= 1;
        }
    }

    float CalculateNeedExp()
    {
        // Needed exp is (level + 1) * initExp * 1.045^level. With initExp 10, that gives 10 at
        // level 0, 20.9 at level 1 and about 32.8 at level 2.
        return (level + 1) * initExp * Mathf.Pow(1.045f, level);
    }

    public void ApplyHatCardAbility()
    {
        // A negative hat number means no hat is worn.
        if (DataManager.Instance.wearHatNumber < 0)
            return;

        // These two hat numbers grant three random card abilities from 0 to 16, since the upper
        // bound of the int Range is excluded; other hats apply their listed abilities in order.
        if (DataManager.Instance.wearHatNumber == 37 || DataManager.Instance.wearHatNumber == 74)
        {
            for (int i = 0; i < 3; i++)
            {
                cardManager.ApplyCardAbility(UnityEngine.Random.Range(0, 17));
            }

        }

        else
        {
            for (int i = 0; i < shopManager.normalHatPro[DataManager.Instance.wearHatNumber].cardAbilityNum.Length; i++)
            {
                cardManager.ApplyCardAbility(shopManager.normalHatPro[DataManager.Instance.wearHatNumber].cardAbilityNum[i]);
            }
        }
    }

    void ApplyConsumableItem()
    {
        // Each owned consumable is spent from the saved stock at run start, and its icon is shown.
        // Slot 0 extends the start boost, 1 adds gold gain, 2 enables the voodoo flag, 3 raises
        // the puff cap, and 4 grants a revive.
        if (DataManager.Instance.consumableItem[0] > 0)
        {
            DataManager.Instance.consumableItem[0] -= 1;
            consumableItemActivate[0] = true;
            consumableItemImage[0].SetActive(true);
            sumOfStartBoostDistance += consumableStartFurtherDistance;
        }

        if (DataManager.Instance.consumableItem[1] > 0)
        {
            DataManager.Instance.consumableItem[1] -= 1;
            consumableItemActivate[1] = true;
            consumableItemImage[1].SetActive(true);
            sumOfGetGoldAmount = consumableIncreaseGetGoldAmount + increaseGetGoldAmount;
        }

        else
        {
            // The gold bonus is set in both branches, so it never keeps a value from an earlier
            // run.
            sumOfGetGoldAmount = increaseGetGoldAmount;
        }

        // voodoo doll을 소지하게 함.
        if (DataManager.Instance.consumableItem[2] > 0)
        {
            DataManager.Instance.consumableItem[2] -= 1;
            consumableItemActivate[2] = true;
            consumableItemImage[2].SetActive(true);
            activateVoodoo = true;
        }

        if (DataManager.Instance.consumableItem[3] > 0)
        {
            DataManager.Instance.consumableItem[3] -= 1;
            consumableItemActivate[3] = true;
            consumableItemImage[3].SetActive(true);
            maxPuffNumber += consumableMaxPuffIncrease;
        }

        // 부활 기능
        if (DataManager.Instance.consumableItem[4] > 0)
        {
            DataManager.Instance.consumableItem[4] -= 1;
            consumableItemActivate[4] = true;
            consumableItemImage[4].SetActive(true);
            reviveNumber++;
        }
    }

    public void SetConsumableItemText()
    {
        for (int i = 0; i< consumableItemText.Length;i ++)
        {
            // Assumes the saved consumable array has at least as many entries as
            // consumableItemText.
            consumableItemText[i].text = "" + DataManager.Instance.consumableItem[i];
        }
    }

    public void ClickSettingButton()
    {
        if (!DataManager.Instance.tutorial[0] || cantOpenSetting)
            return;

        SoundManager.Instance.ClickSound();

        settingPanel.SetActive(true);

        // Before a run, settings open without pausing and hide give-up; during a run, they pause
        // time.
        if (!gameStart)
        {
            giveUpButtonGB.SetActive(false);
        }

        else
        {
            giveUpButtonGB.SetActive(true);
            SaveAndLoad.Instance.TimeScaleStopController();
        }

        SetSoundButton();
    }

    public void ClickResumeButton()
    {
        SoundManager.Instance.ClickSound();

        settingPanel.SetActive(false);

        if (gameStart)
            SaveAndLoad.Instance.TimeScaleRestoreController();
    }

    public void ClickGiveUpButton()
    {
        SoundManager.Instance.ClickSound();

        settingPanel.SetActive(false);
        // Setting gameOver stops the distance, drain and charge loops, and the result screen is
        // shown at once, without the death zoom.
        gameOver = true;
        SaveAndLoad.Instance.TimeScaleRestoreController();
        ShowResult();
    }

    void SetSoundButton()
    {
        // Sprite 1 marks a channel as on, and sprite 0 as off.
        if (!DataManager.Instance.bgmOff)
            bgmImage.sprite = musicOnOFFSprite[1];
        else
            bgmImage.sprite = musicOnOFFSprite[0];

        if (!DataManager.Instance.sfxOff)
            sfxImage.sprite = musicOnOFFSprite[1];
        else
            sfxImage.sprite = musicOnOFFSprite[0];
    }

    public void ChangeSoundState(bool bgm)
    {
        SoundManager.Instance.ClickSound();

        // Toggles the chosen channel. Muting sets its source volume to 0, and unmuting restores
        // SoundManager's scale for that channel.
        if (bgm)
        {
            if (!DataManager.Instance.bgmOff)
            {
                DataManager.Instance.bgmOff = true;
                SoundManager.Instance.BGMSource.volume = 0f;
                bgmImage.sprite = musicOnOFFSprite[0];
            }
            else
            {
                DataManager.Instance.bgmOff = false;
                SoundManager.Instance.BGMSource.volume = SoundManager.bgmVolumeScale;
                bgmImage.sprite = musicOnOFFSprite[1];
            }

        }

        else
        {
            if (!DataManager.Instance.sfxOff)
            {
                DataManager.Instance.sfxOff = true;
                SoundManager.Instance.SFXSource.volume = 0f;
                sfxImage.sprite = musicOnOFFSprite[0];
            }

            else
            {
                DataManager.Instance.sfxOff = false;
                SoundManager.Instance.SFXSource.volume = SoundManager.sfxVolumeScale;
                sfxImage.sprite = musicOnOFFSprite[1];
            }
        }
    }

    public void PostRank()
    {
        SoundManager.Instance.ClickSound();

        GPGSManager.Instance.PostRankScoreToLeaderBoard();
    }

    void OpenUnlockPanel()
    {
        // Shown only after the second tutorial is done; the static flag is cleared so the panel
        // appears once per unlock.
        if (unlockPanelOpen && DataManager.Instance.tutorial[1])
        {
            SetUnlockText();

            unlockPanelOpen = false;
            unlockPanel.SetActive(true);
        }
    }

    void SetUnlockText()
    {
        if (SaveAndLoad.languageNum == 1)
        {
            unlockText.text = "새로운 아이템이 언락됨!";
        }

        else if (SaveAndLoad.languageNum == 2)
        {
            unlockText.text = "Echipament deblocat!";
        }
        
        else if (SaveAndLoad.languageNum == 3)
        {
            // The Chinese text swaps to the shop's Arial font before setting the string.
            unlockText.font = shopManager.arialFont;
            unlockText.text = "解锁新装备!";
        }

        else
        {
            unlockText.text = "New Item unlocked!";
        }
    }

    public void CloseUnlockPanel()
    {
        SoundManager.Instance.ClickSound();
        unlockPanel.SetActive(false);
    }

    public void OpenAdsErrorPanel()
    {
        SetAdsErrorText();
        adsErrorPanel.SetActive(true);
    }

    public void CloseAdsErrorPanel()
    {
        SoundManager.Instance.ClickSound();
        adsErrorPanel.SetActive(false);
    }

    void SetAdsErrorText()
    {
        if (SaveAndLoad.languageNum == 1)
        {
            adsErrorText.text = "하루에 광고가 최대 20번 송출됩니다.\n각 광고는 24시간 이후 다시 정상 재생 됩니다.";
        }

        else
        {
            adsErrorText.text = "Ads are available 20 times per day.\nAds will refresh every 24 hours.";
        }
    }

    void OpenReviewPanel()
    {
        // Asks once for the lifetime of the save: after at least 8 plays and a total play time of
        // at least 600.
        if (!DataManager.Instance.reviewPanelOpen && DataManager.Instance.playNumber >= 8 && DataManager.Instance.sumOfPlayTime >= 600f)
        {
            SetReviewText();

            DataManager.Instance.reviewPanelOpen = true;
            reviewPanel.SetActive(true);
        }
    }

    void SetReviewText()
    {
        if (SaveAndLoad.languageNum == 1)
        {
            reviewExplanationText.text = "리뷰 남겨줄래?";
            yesReviewText.text = "응!";
            noReviewText.text = "아니오";
        }

        else if (SaveAndLoad.languageNum == 2)
        {
            reviewExplanationText.text = "Ne evalua!";
            yesReviewText.text = "Da!";
            noReviewText.text = "Nu";
        }

        else if (SaveAndLoad.languageNum == 3)
        {
            reviewExplanationText.font = shopManager.arialFont;
            yesReviewText.font = shopManager.arialFont;
            noReviewText.font = shopManager.arialFont;
            reviewExplanationText.text = "给我们评分!";
            yesReviewText.text = "是!";
            noReviewText.text = "没有";
        }

        else
        {
            reviewExplanationText.text = "Rate us!";
            yesReviewText.text = "Yes!";
            noReviewText.text = "Nope";
        }
    }

    public void YesReview()
    {
        // Opens the game's store listing so the player can leave a rating, then closes the prompt.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.FenbeRo.LabEscape");
        SoundManager.Instance.ClickSound();
        reviewPanel.SetActive(false);
    }

    public void NoReview()
    {
        SoundManager.Instance.ClickSound();
        reviewPanel.SetActive(false);
    }
}
