/*
 * Builds a circular point Light2D for the player from serialized colour, intensity and radii, and
 * switches it on or off each time the referenced input action fires. Awake applies the settings,
 * hooks up the toggle handler and turns the light on, while OnDestroy unhooks the handler.
 * OnValidate reruns the settings in the editor, and both inner and outer angles are pinned to 360
 * degrees, giving light in every direction.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;

[RequireComponent(typeof(Light2D))]
public class PlayerGlowLight3 : MonoBehaviour
{
    [SerializeField]
    private Light2D glowLight;
    [SerializeField]
    private InputActionReference toggleLightAction;

    // Statistik
    [SerializeField]
    private Color glowColor = Color.white;
    [SerializeField]
    private float intensity = 0.8f;
    [SerializeField]
    private float innerRadius = 0.5f;
    [SerializeField]
    private float outerRadius = 3.5f;

    private void Awake()
    {
        InitializeLight();

        if (toggleLightAction != null)
        {
            toggleLightAction.action.performed += ToggleLight;
        }
        else
        {
            Debug.LogWarning("Toggle light action reference is not set in PlayerGlowLight.");
        }

        // The light begins enabled no matter how the component was saved.
        SetLightActive(true);
    }

    private void OnDestroy()
    {
        if (toggleLightAction != null)
        {
            // Detaching the handler prevents the input action from calling this object after it is
            // gone.
            toggleLightAction.action.performed -= ToggleLight;
        }
    }

    private void ToggleLight(InputAction.CallbackContext context)
    {
        if (glowLight != null)
        {
            // The new state is the opposite of the light's present enabled flag, so changes made
            // elsewhere are kept.
            SetLightActive(!glowLight.enabled);
        }
    }

    private void SetLightActive(bool isActive)
    {
        if (glowLight != null)
        {
            glowLight.enabled = isActive;
        }
    }

    private void InitializeLight()
    {
        if (glowLight == null)
        {
            glowLight = GetComponent<Light2D>();
        }

        if (glowLight != null)
        {
            glowLight.lightType = Light2D.LightType.Point;
            ApplyLightSettings();
        }
    }

    private void ApplyLightSettings()
    {
        if (glowLight == null)
        {
            return;
        }

        glowLight.color = glowColor;
        glowLight.intensity = intensity;
        glowLight.pointLightInnerRadius = innerRadius;
        glowLight.pointLightOuterRadius = outerRadius;
        // Angles of 360 mean the light has no cone, overriding any angles set in the inspector.
        glowLight.pointLightInnerAngle = 360f;
        glowLight.pointLightOuterAngle = 360f;
    }

    private void OnValidate()
    {
        // Looked up here as well, since OnValidate can run in the editor before Awake.
        if (glowLight == null)
        {
            glowLight = GetComponent<Light2D>();
        }

        ApplyLightSettings();
    }
}
