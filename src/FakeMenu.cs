using UnityEngine;

/// <summary>
/// Marks a fake menu option under LevelController_210's FakeOptionContainer; its Animator holds the
/// "IsFade" bool.
/// </summary>
public class FakeMenu : MonoBehaviour {
}
