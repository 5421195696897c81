using UnityEngine;

/// <summary>
/// Base of the components that move themselves with iTween
/// </summary>
public class iTweenHelper : MonoBehaviour
{
}
