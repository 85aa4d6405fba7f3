using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions; in Unity this class is generated from the .inputactions asset.
/// </summary>
public class InputSystem_Actions
{
    public PlayerActions Player { get; } = new PlayerActions();

    public class PlayerActions
    {
        public InputAction Move { get; } = new InputAction("Move");
        public InputAction Look { get; } = new InputAction("Look");
        public InputAction Interact { get; } = new InputAction("Interact");
        public InputAction Dodge { get; } = new InputAction("Dodge");
        public InputAction Escape { get; } = new InputAction("Escape");
        public InputAction ControllerBack { get; } = new InputAction("ControllerBack");
        public InputAction Map { get; } = new InputAction("Map");
    }
}
