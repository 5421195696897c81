using UnityEngine;

/// <summary>
/// Base of the interactive framework's components: their event handlers are subscribed
/// </summary>
[RequireComponent( typeof( AutoSubscriber ) )]
public class ComponentBase : MonoBehaviour
{
}
