// The host's part: scene 0 as the scene file would hold it, built in code. Every object is named after the
// field that references it; art, sounds and prefabs are blank placeholders.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    public static void Build()
    {
        new GameObject("SaveAndLoad").AddComponent<SaveAndLoad>();
        SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        sound.BGMSource = sound.gameObject.AddComponent<AudioSource>();
        sound.SFXSource = sound.gameObject.AddComponent<AudioSource>();
        sound.boosterClip = new[] { Blank<AudioClip>("puffSound"), Blank<AudioClip>("startBoostSound") };
        sound.resultClip = new[] { Blank<AudioClip>("resultSound"), Blank<AudioClip>("unlockResultSound") };
        new GameObject("Main Camera").AddComponent<Camera>();

        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        game.gameStartAnim = game.gameObject.AddComponent<Animator>();
        game.gameStartAnim.events["GameStart"] = "ActivateStartTrigger";
        game.shopTween = new GameObject("shopTween").AddComponent<EasyTween>();
        game.shopTween.animatedObject = new GameObject("shop");
        game.shopTween.animationEnd = game.GameStartAnimationActivate;
        game.player = new GameObject("player");
        game.player.AddComponent<Player>();
        game.bodySprite = new GameObject("bodySprite");
        game.bodySprite.AddComponent<SpriteRenderer>();
        game.gameTitlePanel = new GameObject("gameTitlePanel");
        game.gameTitlePanel.AddComponent<Image>();
        game.levelFlag = Prefab("levelFlag");
        game.explosionEffect = new[] { Prefab("explosionEffect0"), Prefab("explosionEffect1") };
        game.consumableItemImage = new GameObject[5];
        game.consumableItemText = new Text[5];
        for (int i = 0; i < 5; i++)
        {
            game.consumableItemImage[i] = new GameObject("consumableItemImage" + i);
            game.consumableItemImage[i].AddComponent<Animator>();
            game.consumableItemText[i] = new GameObject("consumableItemText" + i).AddComponent<Text>();
        }
        game.consumableItemActivate = new bool[5];
        game.musicOnOFFSprite = new[] { Blank<Sprite>("soundOff"), Blank<Sprite>("soundOn") };
        game.nextGateDistance = new[] { 100f, 300f, 600f, 1000f, 1500f, 1e9f };
        game.multipleDefencePoint = game.multipleDecreaseHpDownSpeed = game.multipleIncreaseAdditionalHp = 1f;
        game.multipleIncreaseAdditionalExp = game.multipleIncreaseGoldDropRate = 1f;
        game.consumableStartFurtherDistance = 200f;
        game.consumableIncreaseGetGoldAmount = 0.5f;
        game.consumableMaxPuffIncrease = 1;
        game.consumableBonusLifeRecoverAmout = 0.5f;

        new GameObject("Spawner").AddComponent<Spawner>().spawnObject = new[] { Prefab("enemy"), Prefab("gold"), Prefab("box") };

        CardManager card = new GameObject("CardManager").AddComponent<CardManager>();
        card.cardImage = Enumerable.Range(0, 3).Select(i => new GameObject("cardImage" + i).AddComponent<Image>()).ToArray();
        card.cardSprite = Enumerable.Range(0, 17).Select(i => Blank<Sprite>("card" + i)).ToArray();

        // Hats 0 to 19 make five sets of four; every hat gives one card ability.
        ShopManager shop = new GameObject("ShopManager").AddComponent<ShopManager>();
        shop.normalHatPro = Enumerable.Range(0, 80).Select(i => new NormalHatPro { setNumber = i < 20 ? i / 4 : -1, cardAbilityNum = new[] { i % 17 } }).ToArray();
        shop.hatSetBonus = new[] { Bonus(0, 50f), Bonus(2, 5f), Bonus(5, 100f), Bonus(8, 0.1f), Bonus(6, 0.1f) };
        shop.upgradeAmountPerLevel = new[] { 20f, 0.05f, 2f, 0.05f, 0.05f, 100f, 0.05f, 0.1f, 0.1f };

        new GameObject("BoxcardManager").AddComponent<BoxcardManager>();

        foreach (MonoBehaviour behaviour in Host.objects.SelectMany(go => go.GetComponents<MonoBehaviour>()).ToArray())
            Fill(behaviour);

        foreach (string hidden in new[] { "gameTitlePanel", "resultPanel", "settingPanel", "quitPanel", "foundBoxPanel", "reviewPanel",
            "unlockPanel", "adsErrorPanel", "puff", "boosterEffect", "deadSprite", "confettiParticle", "cardPanel", "boxPanel" })
            GameObject.Find(hidden).SetActive(false);
        foreach (GameObject item in game.consumableItemImage)
            item.SetActive(false);
        game.result_bestRecordText.enabled = game.result_equippedmentUnlockText.enabled = false;
    }

    // Each empty reference gets its object: the scene's own script of that type, or a new object named after the field.
    static void Fill(MonoBehaviour behaviour)
    {
        foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            Type type = field.FieldType;
            if (field.GetValue(behaviour) != null || !type.IsSubclassOf(typeof(UnityEngine.Object)))
                continue;
            if (type == typeof(GameObject))
                field.SetValue(behaviour, new GameObject(field.Name));
            else if (type.Namespace == null)
                field.SetValue(behaviour, Host.objects.SelectMany(go => go.GetComponents<Component>()).First(type.IsInstanceOfType));
            else if (type.IsSubclassOf(typeof(Component)))
                field.SetValue(behaviour, new GameObject(field.Name).AddComponent(type));
            else
            {
                UnityEngine.Object blank = (UnityEngine.Object)Activator.CreateInstance(type);
                blank.name = field.Name;
                field.SetValue(behaviour, blank);
            }
        }
    }

    static T Blank<T>(string name) where T : UnityEngine.Object, new()
    {
        return new T { name = name };
    }

    static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        Host.objects.Remove(prefab);
        return prefab;
    }

    static HatSetBonus Bonus(int abilityNum, float amount)
    {
        return new HatSetBonus { abilityNum = abilityNum, amount = amount };
    }
}
