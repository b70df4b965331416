// The wrapper class Unity's Input System generates from the project's input action asset ("Generate C# Class");
// the asset is missing here, so the class is written by hand and builds its actions in code. Only the map and
// actions the game reads are declared.
using System;
using UnityEngine.InputSystem;

public class PlayerControler : IDisposable
{
    public InputActionAsset asset { get; }
    readonly InputActionMap m_PlayerOnGround;
    readonly InputAction m_PlayerOnGround_Move, m_PlayerOnGround_MouseX, m_PlayerOnGround_MouseY;

    public PlayerControler()
    {
        asset = UnityEngine.ScriptableObject.CreateInstance<InputActionAsset>();
        m_PlayerOnGround = asset.AddActionMap("PlayerOnGround");
        m_PlayerOnGround_Move = m_PlayerOnGround.AddAction("Move");     // Vector2
        m_PlayerOnGround_MouseX = m_PlayerOnGround.AddAction("MouseX"); // float
        m_PlayerOnGround_MouseY = m_PlayerOnGround.AddAction("MouseY"); // float
    }

    public void Dispose() => UnityEngine.Object.Destroy(asset);
    public void Enable() => asset.Enable();
    public void Disable() => asset.Disable();

    public struct PlayerOnGroundActions
    {
        readonly PlayerControler m_Wrapper;
        public PlayerOnGroundActions(PlayerControler wrapper) { m_Wrapper = wrapper; }
        public InputAction Move => m_Wrapper.m_PlayerOnGround_Move;
        public InputAction MouseX => m_Wrapper.m_PlayerOnGround_MouseX;
        public InputAction MouseY => m_Wrapper.m_PlayerOnGround_MouseY;
        public InputActionMap Get() => m_Wrapper.m_PlayerOnGround;
        public void Enable() => Get().Enable();
        public void Disable() => Get().Disable();
    }
    public PlayerOnGroundActions PlayerOnGround => new PlayerOnGroundActions(this);
}
