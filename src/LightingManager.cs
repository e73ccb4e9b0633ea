/*
 * Keeps the first instance as the static singleton and destroys the whole GameObject of any later
 * one; the light query is static and uses no instance state.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class LightingManager : MonoBehaviour
{
    public static LightingManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public static bool IsPositionInLight(Vector2 position)
    {
        return true;
    }
}
