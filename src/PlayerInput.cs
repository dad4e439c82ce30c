using System;
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, as Unity generates them from the input action asset. Player map: Move
/// (W/A/S/D), Jump (space), J, K and Fire (F). UI map: Cancel (Esc).
/// </summary>
public class PlayerInput : IDisposable
{
    public class PlayerActions
    {
        public InputAction Move = new InputAction("w", "s", "a", "d");
        public InputAction Jump = new InputAction("space");
        public InputAction J = new InputAction("j");
        public InputAction K = new InputAction("k");
        public InputAction Fire = new InputAction("f");
    }
    public class UIActions
    {
        public InputAction Cancel = new InputAction("escape");
    }
    public PlayerActions Player = new PlayerActions();
    public UIActions UI = new UIActions();
    private InputAction[] AllActions => new[] { Player.Move, Player.Jump, Player.J, Player.K, Player.Fire, UI.Cancel };
    public void Enable()
    {
        foreach (var action in AllActions)
        {
            action.Enable();
        }
    }
    public void Dispose()
    {
        foreach (var action in AllActions)
        {
            action.Dispose();
        }
    }
}
