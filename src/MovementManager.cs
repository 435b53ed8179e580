using UnityEngine;

/// <summary>
/// A component of the character prefabs; the input manager only looks it up.
/// </summary>
public class MovementManager : MonoBehaviour
{
}
