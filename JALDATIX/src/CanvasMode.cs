/// <summary>
/// How a label that follows a world object reaches its canvas; numbered as the engine's canvas
/// render modes.
/// </summary>
public enum CanvasMode
{
    Overlay = 0,    // screen-space overlay canvas
    Camera  = 1,    // screen-space canvas drawn by a camera
    World   = 2,    // world-space canvas: the label stays where it is
}
