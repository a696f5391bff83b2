using System.Collections;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameManager gameManager;
    public GameObject[] spawnObject;
    public float spawnDelay = 2f;

    public void StartSpawnObject()
    {
        StartCoroutine(SpawnObjectCor());
    }

    IEnumerator SpawnObjectCor()
    {
        while (!gameManager.gameOver)
        {
            yield return new WaitForSeconds(spawnDelay);

            // Objects appear at x 11, where the level flags appear, and scroll in from there.
            if (!gameManager.gameOver)
                Instantiate(spawnObject[Random.Range(0, spawnObject.Length)], new Vector3(11f, Random.Range(gameManager.minY, gameManager.maxY), 0f), Quaternion.identity);
        }
    }
}
