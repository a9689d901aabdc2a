// Stand-in for the ProMouse plugin: reads and moves the system cursor, which is Host.MousePosition.
using UnityEngine;

public class ProMouse
{
    static readonly ProMouse instance = new ProMouse();

    public static ProMouse Instance { get { return instance; } }

    public Vector2 GetLocalMousePosition() { return Host.MousePosition; }

    public void SetCursorPosition(int x, int y) { Host.MousePosition = new Vector3(x, y, 0); }
}
