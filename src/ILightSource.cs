using UnityEngine;

/// <summary>
/// A light that MonsterVision finds in the scene and that a monster chases while it moves.
/// </summary>
public interface ILightSource
{
    Transform GetTransform();
    bool IsMoving();
}
