/*
 * Forwards mouse enter and exit on this object's collider to MouseEnterHidden and MouseExitHidden
 * on controller.
 */
using UnityEngine;

public class CheckMouseHandle : MonoBehaviour {

    public LevelController_5 controller;

    private void OnMouseEnter()
    {
        controller.MouseEnterHidden();
    }

    private void OnMouseExit()
    {
        controller.MouseExitHidden();
    }
}
