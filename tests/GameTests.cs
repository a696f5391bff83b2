using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh launch of the scene that example/ builds: no objects, no save file, time scale 1.
public class GameTests
{
    /// <summary>
    /// Captured console output is how tests observe the "sound:", "log:" and "leaderboard:" lines
    /// the game prints.
    /// </summary>
    StringWriter output = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one. The console is
    /// redirected before Launch so the lobby music line printed at launch is captured.
    /// </summary>
    public GameTests()
    {
        File.Delete("save.json");
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        Console.SetOut(output);
        Host.scene = Scene.Build;
        Host.Launch();
    }

    /// <summary>
    /// Saves first so that DataManager fields a test has just set are what the next launch loads.
    /// </summary>
    static void Relaunch()
    {
        SaveAndLoad.Instance.SaveData();
        Host.Launch();
    }

    /// <summary>
    /// Looked up on every access rather than cached, so after a Relaunch it resolves against the
    /// current launch.
    /// </summary>
    static GameManager game { get { return GameObject.Find("GameManager").GetComponent<GameManager>(); } }

    static DataManager Data { get { return DataManager.Instance; } }

    static GameObject Object(string name)
    {
        // Last picks the most recently registered object of that name. It throws if there is none.
        return Host.objects.Last(go => go.name == name);
    }

    static string Text(string name)
    {
        return Object(name).GetComponent<Text>().text;
    }

    static CardManager Cards { get { return GameObject.Find("CardManager").GetComponent<CardManager>(); } }

    /// <summary>
    /// The start button only begins the run after a delay; 1.6 s covers it, and gameStart stays
    /// false until then.
    /// </summary>
    static void StartRun()
    {
        game.ClickGameStartButton();
        Host.Run(1.6f);
    }

    /// <summary>
    /// tutorial[0] false marks a first run: settings and escape are ignored, and give-up opens
    /// found boxes at once.
    /// </summary>
    static void PassTutorial()
    {
        Data.tutorial[0] = true;
    }

    [Fact]
    public void SceneStartShowsTheHudAndTheTitleOnFirstLaunchOnly()
    {
        Assert.Equal("300/300", Text("healthText"));
        Assert.Equal("0", Text("goldText"));
        Assert.Equal("0m", Text("distanceText"));
        Assert.Equal(0f, Object("expBar").GetComponent<Image>().fillAmount);
        Assert.Equal("0", Text("consumableItemText4"));
        Assert.True(Object("gameTitlePanel").activeSelf);

        // A restart reload skips the title panel that a first launch shows.
        game.RestartGame();
        Assert.False(Object("gameTitlePanel").activeSelf);
    }

    [Fact]
    public void UpgradesAndACompleteHatSetReachTheAbilities()
    {
        Data.upgradeLevel[0] = 2;
        Data.upgradeLevel[2] = 1;
        Data.upgradeLevel[5] = 1;
        for (int i = 0; i < 7; i++)
            Data.hatPossess[i] = true;
        Relaunch();

        // Set 1 (hats 4 to 7) lacks hat 7: no bonus; set 0 adds 50 health.
        Assert.Equal("390/390", Text("healthText"));
        // Health 390 is 300 base plus 50 from set 0, leaving 40 from the upgrades.
        Assert.Equal(12f, game.defensePoint);
        Assert.Equal(100f, game.startFurtherDistance);

        // A start further distance of 100 boosts the run until the distance reaches it.
        StartRun();
        Assert.True(game.boostState);
        Host.Run(3f);
        Assert.False(game.boostState);
        Assert.True(game.distance >= 100f);
    }

    [Fact]
    public void CloseTitlePanelFadesThenHidesTheTitle()
    {
        game.CloseTitlePanel();
        Assert.False(Object("gameTitleText").GetComponent<Text>().enabled);
        Assert.True(Object("gameTitlePanel").activeSelf);
        Host.Run(0.6f);
        Assert.False(Object("gameTitlePanel").activeSelf);
    }

    [Fact]
    public void StartTakesOneOfEachItemAndBoostsToItsDistance()
    {
        Data.consumableItem = new[] { 2, 1, 1, 1, 1 };
        game.ClickGameStartButton();
        // A second click during the start delay takes no further items.
        game.ClickGameStartButton();
        Assert.Equal(new[] { 1, 0, 0, 0, 0 }, Data.consumableItem);
        Assert.Equal(1, game.reviveNumber);
        Assert.Equal(2, game.maxPuffNumber);
        Assert.True(game.activateVoodoo);
        Assert.False(GameManager.gameStart);

        Host.Run(1.6f);
        Assert.True(GameManager.gameStart);
        Assert.False(Object("shop").activeSelf);
        Assert.True(game.boostState);
        // The boost start holds the time scale at 0 for about a second, then it returns to 1.
        Assert.Equal(0f, Time.timeScale);
        Host.Run(1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Object("consumableItemImage0").activeSelf);
        Host.Run(4f);
        Assert.False(game.boostState);
        Assert.True(game.distance >= 200f);
        Assert.True(game.currentHealth < 300f);
        Assert.True(game.currentPuffChargeTime > 0f);

        // The level flag is excluded because it also spawns at x 11. The first other spawned clone
        // must appear there within the play band.
        GameObject spawned = Host.objects.First(go => go.name.EndsWith("(Clone)") && go.name != "levelFlag(Clone)");
        Assert.Equal(11f, spawned.transform.position.x);
        Assert.InRange(spawned.transform.position.y, game.minY, game.maxY);
    }

    [Fact]
    public void DistanceGrowsWithSpeedAndAFlagAppearsBeforeTheGate()
    {
        StartRun();
        Host.Run(2f);
        // Two seconds give 14 to 20 m, which is about 7 to 10 m per second.
        Assert.InRange(game.distance, 14f, 20f);
        Assert.DoesNotContain(Host.objects, go => go.name == "levelFlag(Clone)");

        Host.Run(9f);
        GameObject flag = Host.objects.Single(go => go.name == "levelFlag(Clone)");
        Assert.Equal(11f, flag.transform.position.x);
        Assert.InRange(game.distance, 85f, 100f);
    }

    [Fact]
    public void DrainGrowsWithDistanceAndEndsTheRunAtZero()
    {
        StartRun();
        Host.Run(2f);
        float before = game.currentHealth;
        Host.Run(1f);
        float nearStart = before - game.currentHealth;
        game.distance = 1000f;
        before = game.currentHealth;
        Host.Run(1f);
        // Health drain scales with distance: at 1000 m one second costs over five times what it
        // costs near the start.
        Assert.True(before - game.currentHealth > 5f * nearStart);

        game.currentHealth = 1f;
        Host.Run(0.2f);
        Assert.True(game.gameOver);
        Assert.True(Object("deadSprite").activeSelf);
        Assert.Contains("sound: playerDeathClip", output.ToString());
        Host.Run(1.8f);
        Assert.True(Camera.main.orthographicSize < 5f);
        Assert.True(Object("boxPanel").activeSelf);
        // The health text is floored at 0 rather than showing a negative value.
        Assert.Equal("0/300", Text("healthText"));
    }

    [Fact]
    public void AReviveItemRevivesWithInvincibilityInsteadOfDying()
    {
        Data.consumableItem[4] = 1;
        StartRun();
        game.currentHealth = 1f;
        // Reaching zero with a revive item pauses time first. The revive lands 1.5 s later at half
        // of 300 health and uses up the revive.
        Host.Run(1.2f);
        Assert.Equal(0f, Time.timeScale);
        Host.Run(1.5f);
        Assert.False(game.gameOver);
        Assert.Equal(150f, game.currentHealth);
        Assert.True(game.invincibleState);
        Assert.Equal(0, game.reviveNumber);
        Host.Run(2f);
        Assert.False(game.invincibleState);
        Assert.True(game.currentHealth < 150f);
    }

    [Fact]
    public void PuffChargesThenGivesAFastInvincibleBoost()
    {
        // Puff is refused before the run starts, even with no charge.
        game.ClickPuffButton();
        Assert.False(game.puffState);

        game.puffChargeTime = 2f;
        StartRun();
        game.ClickPuffButton();
        Assert.False(game.puffState);
        Host.Run(2.1f);
        Assert.Equal(1, game.currentPuffNumber);
        Assert.Equal("1", Text("puffNumberText"));

        // Puff is also refused while the puff tutorial flag is set.
        TutorialManager.puffTutorial = true;
        game.ClickPuffButton();
        Assert.False(game.puffState);
        TutorialManager.puffTutorial = false;

        game.ClickPuffButton();
        Assert.True(game.puffState && game.invincibleState);
        Assert.Equal(game.boosterSpeed, GameManager.playerMoveSpeed);
        Assert.Equal(0, game.currentPuffNumber);
        Assert.Contains("sound: puffSound", output.ToString());
        Host.Run(5.2f);
        Assert.False(game.puffState || game.invincibleState);
        Assert.Equal(game.moveSpeed, GameManager.playerMoveSpeed);

        // A stocked puff is still refused once the game is over.
        game.currentPuffNumber = 1;
        game.gameOver = true;
        game.ClickPuffButton();
        Assert.False(game.puffState);
    }

    [Fact]
    public void PuffIsRefusedDuringTheStartBoost()
    {
        Data.consumableItem[0] = 1;
        StartRun();
        game.currentPuffNumber = 1;
        game.ClickPuffButton();
        Assert.False(game.puffState);
    }

    [Fact]
    public void DamageTakesDefenceAndCardsIntoAccountAndIsAtLeastOne()
    {
        // 40 damage costs 30, so 10 defence is subtracted. The 5 hit below would go negative and
        // is raised to the minimum of 1.
        game.TakeDamage(40f);
        Assert.Equal(270f, game.currentHealth);
        Assert.Equal("270/300", Text("healthText"));
        Assert.Contains("sound: enemyAttackedClip", output.ToString());
        Assert.Equal(Color.red.g, game.bodySprite.GetComponent<SpriteRenderer>().color.g, 1);
        Host.Run(0.3f);
        Assert.Equal(Color.white, game.bodySprite.GetComponent<SpriteRenderer>().color);

        game.TakeDamage(5f);
        Assert.Equal(269f, game.currentHealth);

        Cards.ApplyCardAbility(5);
        game.TakeDamage(40f);
        // Card 5 scales damage by 0.8 after defence: (40 - 10) × 0.8 = 24, so 269 becomes 245.
        Assert.Equal(245f, game.currentHealth);

        game.invincibleState = true;
        game.TakeDamage(40f);
        Assert.Equal(245f, game.currentHealth);
    }

    [Fact]
    public void SyringeCardHalvesDamageForThreeSecondsAfterAHit()
    {
        game.TakeDamage(40f);
        game.TakeDamage(40f);
        // Without the card, two hits of 40 cost 30 each.
        Assert.Equal(240f, game.currentHealth);

        Cards.ApplyCardAbility(10);
        game.TakeDamage(40f);
        Host.Run(2f);
        game.TakeDamage(40f);
        // 240 - 30 - 15: the first hit arms the syringe and the hit 2 s later is halved.
        Assert.Equal(195f, game.currentHealth);
        Host.Run(1.5f);
        game.TakeDamage(40f);
        // This hit is 3.5 s after the first and is still halved, so each hit restarts the 3 s
        // window.
        Assert.Equal(180f, game.currentHealth);
        Host.Run(3.1f);
        Assert.Equal(0f, game.syringeDefencePoint);
    }

    [Fact]
    public void RottenMaggotCardBlocksDamageForFiveSeconds()
    {
        Cards.ApplyCardAbility(11);
        game.TakeDamage(40f);
        Assert.Equal(300f, game.currentHealth);
        Host.Run(5.1f);
        game.TakeDamage(40f);
        Assert.Equal(270f, game.currentHealth);
    }

    [Fact]
    public void LevelUpOpensTheCardChoiceAndChoosingAppliesIt()
    {
        // Seeding makes the three offered cards repeatable.
        UnityEngine.Random.InitState(5);
        game.currentExp = 12f;
        game.SetExp();
        Assert.True(Cards.cardPanel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        // 12 exp passes the level 1 threshold of 10. The 2 left over fill 2 / 20.9 of the next
        // level's bar.
        Assert.Equal(2f / 20.9f, Object("expBar").GetComponent<Image>().fillAmount, 3);
        Assert.Equal(new[] { "card5", "card0", "card1" }, Cards.cardImage.Select(image => image.sprite.name));

        Cards.ChooseCard(0);
        Assert.Equal(0.8f, game.multipleDefencePoint, 3);
        Assert.False(Cards.cardPanel.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LevelUpsDuringABoostWaitUntilItEndsOneAtATime()
    {
        StartRun();
        game.currentPuffNumber = 1;
        game.ClickPuffButton();
        // Level-ups during a puff are queued, not shown. Each SetExp call with enough exp adds one
        // to tempChoiceCardNumber.
        game.currentExp = 40f;
        game.SetExp();
        game.SetExp();
        Assert.False(Cards.cardPanel.activeSelf);
        Assert.Equal(2, game.tempChoiceCardNumber);

        // When the puff ends, one queued choice opens and the rest stay counted.
        Host.Run(5.7f);
        Assert.True(Cards.cardPanel.activeSelf);
        Assert.Equal(1, game.tempChoiceCardNumber);
    }

    [Fact]
    public void MotherMaggotBoostsAndProtectsThenRestores()
    {
        Cards.ApplyCardAbility(12);
        Assert.True(game.motherMaggotSummonState && game.invincibleState);
        Assert.Equal(30f, GameManager.playerMoveSpeed);
        Assert.True(game.boosterEffect.activeSelf);
        // The summon sound plays after a short delay, not on the call itself.
        Host.Run(0.1f);
        Assert.Contains("sound: motherMaggotClip", output.ToString());

        Host.Run(5f);
        Assert.False(game.motherMaggotSummonState || game.invincibleState || game.boosterEffect.activeSelf);
        Assert.Equal(game.moveSpeed, GameManager.playerMoveSpeed);
    }

    [Fact]
    public void ExplosionEffectIsGoneTwoSecondsLater()
    {
        // The effect keeps the given position and is removed about 2 s later.
        game.ActiveExplosionEffect(new Vector3(1f, 2f, 0f), 1);
        GameObject effect = Object("explosionEffect1(Clone)");
        Assert.Equal(2f, effect.transform.position.y);
        Assert.Contains("sound: explosionClip", output.ToString());
        Host.Run(2.1f);
        Assert.DoesNotContain(effect, Host.objects);

        game.ActiveBleedEffect(Vector3.forward);
        Assert.Contains("log: 测试", output.ToString());
    }

    [Fact]
    public void SettingsPauseTheRunAndGiveUpShowsResults()
    {
        game.ClickSettingButton();
        // Settings are ignored until the first tutorial flag is set. Before a run there is no
        // give-up button.
        Assert.False(game.settingPanel.activeSelf);

        PassTutorial();
        game.ClickSettingButton();
        Assert.True(game.settingPanel.activeSelf);
        Assert.False(game.giveUpButtonGB.activeSelf);
        game.ClickResumeButton();

        game.ClickGameStartButton();
        game.ClickSettingButton();
        // During the start delay settings are ignored. Once the run starts, they pause time and
        // offer give-up.
        Assert.False(game.settingPanel.activeSelf);
        Host.Run(1.6f);
        game.ClickSettingButton();
        Assert.True(game.giveUpButtonGB.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        game.ClickResumeButton();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(game.settingPanel.activeSelf);

        game.ClickSettingButton();
        game.ClickGiveUpButton();
        Assert.True(game.gameOver);
        Assert.True(game.resultPanel.activeSelf);
        Assert.Contains("sound: resultSound", output.ToString());
    }

    [Fact]
    public void SoundButtonsMuteAndUnmuteAndSwapTheirIcon()
    {
        // true toggles music and false toggles effects. Each call flips the state and swaps the
        // icon.
        game.ChangeSoundState(true);
        Assert.True(Data.bgmOff);
        Assert.Equal(0f, SoundManager.Instance.BGMSource.volume);
        Assert.Equal("soundOff", game.bgmImage.sprite.name);
        game.ChangeSoundState(true);
        Assert.Equal(SoundManager.bgmVolumeScale, SoundManager.Instance.BGMSource.volume);
        Assert.Equal("soundOn", game.bgmImage.sprite.name);

        game.ChangeSoundState(false);
        Assert.Equal(0f, SoundManager.Instance.SFXSource.volume);
        // Output is cleared so the check below sees only what switching effects back on prints;
        // switching on plays no sound.
        output.GetStringBuilder().Clear();
        game.ChangeSoundState(false);
        Assert.DoesNotContain("sound:", output.ToString());
        Assert.Equal("soundOn", game.sfxImage.sprite.name);
    }

    [Fact]
    public void MusicAndEffectsSwitchedOffStaySilentAfterARelaunch()
    {
        Assert.Contains("sound: lobbyMusic", output.ToString());
        Data.bgmOff = Data.sfxOff = true;
        Relaunch();
        output.GetStringBuilder().Clear();
        game.ClickGameStartButton();
        Host.Run(2f);
        Assert.DoesNotContain("sound:", output.ToString());
    }

    [Fact]
    public void EscapeOpensQuitBeforeARunAndPausesDuringIt()
    {
        Host.PressKey("escape");
        // One short step lets a frame read the key.
        Host.Run(0.02f);
        Assert.False(game.quitPanel.activeSelf);

        PassTutorial();
        Host.PressKey("escape");
        Host.Run(0.02f);
        Assert.True(game.quitPanel.activeSelf);
        game.CloseQuitPanel();
        Assert.False(game.quitPanel.activeSelf);

        game.ClickGameStartButton();
        Host.PressKey("escape");
        Host.Run(0.02f);
        Assert.False(game.settingPanel.activeSelf);
        Host.Run(1.6f);
        Host.PressKey("escape");
        Host.Run(0.02f);
        Assert.True(game.settingPanel.activeSelf && game.giveUpButtonGB.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        game.ClickResumeButton();

        // With the card choice open, escape does not open settings.
        game.currentExp = 10f;
        game.SetExp();
        Host.PressKey("escape");
        Host.Run(0.02f);
        Assert.False(game.settingPanel.activeSelf);
    }

    [Fact]
    public void YesQuitGameSavesAndQuits()
    {
        Data.currentGold = 42;
        // Quitting writes the save file before signalling quit.
        game.YesQuitGame();
        Assert.True(Host.quit);
        Assert.Contains("\"currentGold\":42", File.ReadAllText("save.json"));
    }

    [Fact]
    public void ResultsShowRecordGateAndGoldThenFoundBoxesAskForAnAd()
    {
        PassTutorial();
        StartRun();
        // 320 m beats the empty record and passes the first gate, so gate level becomes 2 and 600
        // m is shown as the next gate.
        game.distance = 320f;
        game.getBoxNumber = 2;
        game.player.GetComponent<Player>().sumOfGoldThisRound = 25f;
        game.ClickSettingButton();
        game.ClickGiveUpButton();

        Assert.Equal("320m", Text("result_currentDistance"));
        Assert.Equal(320f, Data.farthestDistance);
        Assert.True(game.result_bestRecordText.enabled && game.result_equippedmentUnlockText.enabled);
        Assert.Equal(2, Data.gateLevel);
        Assert.Equal("600m", Text("result_nextLevelDistance"));
        Assert.Equal("25", Text("result_GoldText"));
        Assert.True(game.foundBoxPanel.activeSelf);
        Assert.False(game.resultPanel.activeSelf);

        // When the ad cannot be shown, the error panel opens and no box items are granted.
        game.YesSeeAdsAndOpenBox();
        Assert.True(game.adsErrorPanel.activeSelf);
        Assert.Equal(0, Data.consumableItem.Sum());

        game.NoOpenBoxAndShowResultPanel();
        Assert.False(game.foundBoxPanel.activeSelf);
        Assert.True(game.resultPanel.activeSelf);
        Assert.Contains("sound: unlockResultSound", output.ToString());
    }

    [Fact]
    public void WithEveryGateUnlockedResultsSayAllUnlocked()
    {
        PassTutorial();
        // At gate level 5 no next distance exists, so the unlock-all text is shown.
        Data.gateLevel = 5;
        game.ClickGiveUpButton();
        Assert.Equal("Unlock All Stuff!", Text("result_nextLevelDistance"));
        Assert.True(game.resultPanel.activeSelf);
        Assert.Contains("sound: resultSound", output.ToString());
    }

    [Fact]
    public void FirstRunOpensItsBoxesAtOnceThenShowsResults()
    {
        // On a first run found boxes open without an ad, one line per item granted.
        game.getBoxNumber = 2;
        game.ClickGiveUpButton();
        Assert.True(Object("boxPanel").activeSelf);
        Assert.False(game.foundBoxPanel.activeSelf);
        Assert.Equal(2, Data.consumableItem.Sum());
        Assert.Equal(2, Text("boxItemText").Split('\n').Length);

        game.boxcardManager.CloseBoxPanel();
        Assert.False(Object("boxPanel").activeSelf);
        Assert.True(game.resultPanel.activeSelf);
    }

    [Fact]
    public void FirstRunWithNoBoxShowsAnEmptyBoxPanel()
    {
        // With no boxes the panel still opens, with empty text.
        game.ClickGiveUpButton();
        Assert.True(Object("boxPanel").activeSelf);
        Assert.Equal("", Text("boxItemText"));
        Assert.Equal(0, Data.consumableItem.Sum());
    }

    [Fact]
    public void DoubleGoldAsksForAnAdAndShowsTheAdsError()
    {
        // A failed ad leaves gold unchanged.
        game.X2GoldButtonClick();
        Assert.True(game.adsErrorPanel.activeSelf);
        Assert.StartsWith("Ads are available", Text("adsErrorText"));
        Assert.Equal(0, Data.currentGold);
    }

    [Fact]
    public void RestartSavesCountsThePlayAndReloadsWithTheUnlockNotice()
    {
        Data.tutorial[1] = true;
        StartRun();
        game.distance = 150f;
        game.ClickGiveUpButton();
        game.RestartGame();

        // Restarting marks the first tutorial as done, counts the play and saves before reloading.
        Assert.True(Data.tutorial[0]);
        Assert.Equal(1, Data.playNumber);
        Assert.Contains("\"playNumber\":1", File.ReadAllText("save.json"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, game.distance);
        Assert.False(GameManager.gameStart);
        Assert.True(Object("unlockPanel").activeSelf);
        Assert.Equal("New Item unlocked!", Text("unlockText"));
        // The first restart prints no ad line. The second restart, at play number 2, prints one.
        Assert.DoesNotContain("no full-screen ad", output.ToString());
        output.GetStringBuilder().Clear();
        // Lobby music starts about a second after the reload.
        Host.Run(1.1f);
        Assert.Contains("sound: lobbyMusic", output.ToString());

        game.RestartGame();
        Assert.Equal(2, Data.playNumber);
        Assert.Contains("no full-screen ad", output.ToString());
    }

    [Fact]
    public void PostRankHandsTheBestDistanceToTheLeaderboard()
    {
        Data.farthestDistance = 1234f;
        game.PostRank();
        Assert.Contains("leaderboard: would post 1234", output.ToString());
    }

    [Fact]
    public void NoticesFollowTheSystemLanguage()
    {
        CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");
        // Eight plays with 600 s of play time bring up the review panel at launch.
        Data.playNumber = 8;
        Data.sumOfPlayTime = 600f;
        Relaunch();
        Assert.True(game.reviewPanel.activeSelf);
        Assert.Equal("리뷰 남겨줄래?", Text("reviewExplanationText"));
        game.OpenAdsErrorPanel();
        Assert.StartsWith("하루에", Text("adsErrorText"));
        game.YesReview();
        Assert.False(game.reviewPanel.activeSelf);
        Assert.Contains("log: open https://", output.ToString());

        // Once the panel has opened, a later launch does not show it again until reviewPanelOpen
        // is cleared.
        Relaunch();
        Assert.False(game.reviewPanel.activeSelf);

        CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
        Data.reviewPanelOpen = false;
        Relaunch();
        Assert.Equal("给我们评分!", Text("reviewExplanationText"));
        // Chinese text uses the shop's Arial font.
        Assert.Same(game.shopManager.arialFont, game.reviewExplanationText.font);

        CultureInfo.CurrentUICulture = new CultureInfo("ro-RO");
        Data.reviewPanelOpen = false;
        Relaunch();
        Assert.Equal("Ne evalua!", Text("reviewExplanationText"));
        game.NoReview();
        Assert.False(game.reviewPanel.activeSelf);
    }

    [Fact]
    public void WornHatAppliesItsCardsAtTheRunStart()
    {
        Data.wearHatNumber = 5;
        Relaunch();
        StartRun();
        Assert.Equal(0.8f, game.multipleDefencePoint, 3);
    }

    [Fact]
    public void NoHatAppliesNoCard()
    {
        StartRun();
        Assert.Equal(1f, game.multipleDefencePoint);
        Assert.Equal(1f, game.multipleIncreaseGoldDropRate);
    }

    /// <summary>
    /// Seeded after Relaunch and before StartRun, so the three cards drawn at run start repeat for
    /// both hats.
    /// </summary>
    [Fact]
    public void HatsThirtySevenAndSeventyFourApplyThreeRandomCards()
    {
        foreach (int hat in new[] { 37, 74 })
        {
            Data.wearHatNumber = hat;
            Relaunch();
            UnityEngine.Random.InitState(1);
            StartRun();
            Assert.Equal(1.1f, game.multipleIncreaseGoldDropRate, 3);
            Assert.Equal(0.9f, game.multipleDecreaseHpDownSpeed, 3);
            Assert.Equal(1.2f, game.multipleIncreaseAdditionalHp, 3);
        }
    }

    [Fact]
    public void ProgressSurvivesARelaunchButNotTheAdFreePurchase()
    {
        Data.currentGold = 77;
        Data.farthestDistance = 512f;
        Data.gateLevel = 3;
        Data.tutorial = new[] { true, true };
        Data.consumableItem[2] = 4;
        Data.upgradeLevel[8] = 2;
        Data.hatPossess[9] = true;
        Data.wearHatNumber = 9;
        Data.sfxOff = true;
        Data.playNumber = 6;
        // adbreakerON is set here but must read false after the relaunch. The other fields must
        // come back as set.
        Data.adbreakerON = true;
        Relaunch();
        Host.Run(1f);

        Assert.Equal("77", Text("goldText"));
        Assert.Equal("4", Text("consumableItemText2"));
        Assert.Equal(new object[] { 512f, 3, true, true, 2, true, 9, true, 6, false },
            new object[] { Data.farthestDistance, Data.gateLevel, Data.tutorial[0], Data.tutorial[1], Data.upgradeLevel[8], Data.hatPossess[9],
                Data.wearHatNumber, Data.sfxOff, Data.playNumber, Data.adbreakerON });
        // One second of running adds about 1 to the total play time.
        Assert.Equal(1f, Data.sumOfPlayTime, 1);
    }
}
