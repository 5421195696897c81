using System;

/// <summary>
/// The game's logic is broken: a state it can't go on from
/// </summary>
public class BrokenLogicException : Exception
{
    public BrokenLogicException( string message ) : base( message )
    {
    }

    public BrokenLogicException( string format, params object[] args ) : base( Logs.Fmt( format, args ) )
    {
    }
}
