/// <summary>
/// The parents' gate: while it is open, the windows behind it keep still
/// </summary>
public class ParentalControl2 : Singleton<ParentalControl2>
{
    public bool  IsOpened;
}
