using UnityEngine.InputSystem;

/// <summary>
/// Stands for the class that Unity's Input System generates from the project's
/// InputSystem_Actions.inputactions asset: the Player map with Move (W/A/S/D) and ToggleLight (F).
/// </summary>
public class InputSystem_Actions
{
    public PlayerActions Player { get; } = new PlayerActions();

    public class PlayerActions
    {
        private readonly InputActionMap map = new InputActionMap();

        public PlayerActions()
        {
            Move = map.AddAction("Move");
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
            ToggleLight = map.AddAction("ToggleLight", "<Keyboard>/f");
        }

        public InputAction Move { get; }
        public InputAction ToggleLight { get; }

        public void Enable() => map.Enable();
        public void Disable() => map.Disable();
    }
}
