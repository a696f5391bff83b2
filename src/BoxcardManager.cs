using UnityEngine;
using UnityEngine.UI;

public class BoxcardManager : MonoBehaviour
{
    public GameManager gameManager;
    public GameObject boxPanel;
    public Text boxItemText;
    // In the order of DataManager.consumableItem.
    public string[] itemName = { "Start Boost", "Gold Bonus", "Voodoo Doll", "Extra Puff", "Revive" };

    bool showResultAfterClose;

    public void ShowBox(int boxNumber, bool showResult)
    {
        showResultAfterClose = showResult;
        boxItemText.text = "";

        for (int i = 0; i < boxNumber; i++)
        {
            int item = Random.Range(0, DataManager.Instance.consumableItem.Length);
            DataManager.Instance.consumableItem[item]++;
            boxItemText.text += (i > 0 ? "\n" : "") + itemName[item];
        }

        boxPanel.SetActive(true);
    }

    public void CloseBoxPanel()
    {
        SoundManager.Instance.ClickSound();
        boxPanel.SetActive(false);

        if (showResultAfterClose)
            gameManager.resultPanel.SetActive(true);
    }
}
