using System;
using UnityEngine;

[Serializable]
public class NormalHatPro
{
    public bool possess;
    // -1: in no set
    public int setNumber = -1;
    public int[] cardAbilityNum;
}

[Serializable]
public class HatSetBonus
{
    // Index of the upgradable ability, in DataManager.upgradeLevel's order.
    public int abilityNum;
    public float amount;
}

public class ShopManager : MonoBehaviour
{
    public GameManager gameManager;
    public NormalHatPro[] normalHatPro;
    // One per set number.
    public HatSetBonus[] hatSetBonus;
    // What one upgrade level adds, in DataManager.upgradeLevel's order.
    public float[] upgradeAmountPerLevel;
    public Font arialFont;

    float[] setBonusAmount = new float[9];

    public void SetHatPossess()
    {
        for (int i = 0; i < normalHatPro.Length; i++)
        {
            normalHatPro[i].possess = DataManager.Instance.hatPossess[i];
        }
    }

    public void IncreaseUpgradeAbilityByHatSetBonus()
    {
        for (int set = 0; set < hatSetBonus.Length; set++)
        {
            bool allPossessed = true;
            for (int i = 0; i < normalHatPro.Length; i++)
            {
                if (normalHatPro[i].setNumber == set && !normalHatPro[i].possess)
                    allPossessed = false;
            }

            if (allPossessed)
                setBonusAmount[hatSetBonus[set].abilityNum] += hatSetBonus[set].amount;
        }
    }

    public void UpgradeAbilityApply()
    {
        gameManager.maxHealth = gameManager.basicMaxHealth + UpgradedAmount(0);
        gameManager.decreaseHpDownSpeed = UpgradedAmount(1);
        gameManager.defensePoint = gameManager.basicDefensePoint + UpgradedAmount(2);
        gameManager.increaseAdditionalHp = UpgradedAmount(3);
        gameManager.increaseAdditionalExp = UpgradedAmount(4);
        gameManager.startFurtherDistance = UpgradedAmount(5);
        gameManager.increaseGetGoldAmount = UpgradedAmount(6);
        gameManager.increasePuffScale = UpgradedAmount(7);
        gameManager.increasePuffTime = UpgradedAmount(8);
    }

    float UpgradedAmount(int ability)
    {
        return DataManager.Instance.upgradeLevel[ability] * upgradeAmountPerLevel[ability] + setBonusAmount[ability];
    }
}
