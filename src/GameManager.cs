/*
 * Gives static access to the instance that woke last; GameOver only writes a log message.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    private void Awake() => Instance = this;

    public void GameOver() => Debug.Log("Game Over!");
}
