using System;
using System.Collections.Generic;

public static class Randomizer
{
    //--------------------------------------------------------------------------
    // a new list of the same items in random order
    public static List<T>  PermutateList<T>( List<T> list )
    {
        var  source = new List<T>( list );
        var  result = new List<T>( list.Count );
        while ( source.Count > 0 )
        {
            int  index = UnityEngine.Random.Range( 0, source.Count );
            result.Add( source[ index ] );
            source.RemoveAt( index );
        }
        return result;
    }

    //--------------------------------------------------------------------------
    // a random item of the list per call
    public static Func<T>  CreateRandomGenerator<T>( List<T> list )
    {
        return () => list[ UnityEngine.Random.Range( 0, list.Count ) ];
    }
}
