/// <summary>
/// Runs coroutines for those that are no MonoBehaviour, or may be deactivated
/// </summary>
public class CoroutineHost : Singleton<CoroutineHost>
{
}
