using System.IO;
using UnityEngine;

public class SaveAndLoad : MonoBehaviour
{
    public static SaveAndLoad Instance;
    public static int languageNum;

    string savePath;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        if (Application.systemLanguage == SystemLanguage.Korean)
            languageNum = 1;
        else if (Application.systemLanguage == SystemLanguage.Romanian)
            languageNum = 2;
        else if (Application.systemLanguage == SystemLanguage.Chinese)
            languageNum = 3;
        else
            languageNum = 0;

        savePath = Path.Combine(Application.persistentDataPath, "save.json");
        if (File.Exists(savePath))
            DataManager.Instance = JsonUtility.FromJson<DataManager>(File.ReadAllText(savePath));
        else
            DataManager.Instance = new DataManager();
    }

    void Update()
    {
        DataManager.Instance.sumOfPlayTime += Time.deltaTime;
    }

    public void SaveData()
    {
        File.WriteAllText(savePath, JsonUtility.ToJson(DataManager.Instance));
    }

    public void ExitGame()
    {
        SaveData();
        Application.Quit();
    }

    public void TimeScaleStopController()
    {
        Time.timeScale = 0f;
    }

    public void TimeScaleRestoreController()
    {
        Time.timeScale = 1f;
    }
}
