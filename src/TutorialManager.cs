using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public static bool puffTutorial;
}
