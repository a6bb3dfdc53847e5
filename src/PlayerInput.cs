using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions (in Unity, generated from its input-actions asset): the Main map, with
/// the keys that the game's prompts name.
/// </summary>
public class PlayerInput
{
    public readonly MainActions Main = new MainActions();

    public void Enable()
    {
        Main.Movement.Enable();
        Main.ChangeMode.Enable();
        Main.ChangeMode1.Enable();
        Main.Interactive.Enable();
    }

    public void Disable()
    {
        Main.Movement.Disable();
        Main.ChangeMode.Disable();
        Main.ChangeMode1.Disable();
        Main.Interactive.Disable();
    }

    public class MainActions
    {
        public readonly InputAction Movement = new InputAction("WASD");
        public readonly InputAction ChangeMode = new InputAction("F");
        public readonly InputAction ChangeMode1 = new InputAction("R");
        public readonly InputAction Interactive = new InputAction("E");
    }
}
