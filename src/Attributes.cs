/*
 * Three attributes that attach descriptive values to component classes and their fields; they
 * carry data only.
 */
using System;

//------------------------------------------------------------------------------
[AttributeUsage( AttributeTargets.Class )]
public class ComponentDescriptionAttribute : Attribute
{
    /// <summary>
    /// Name and WorkingScene default to empty strings rather than null, so readers need no null
    /// check.
    /// </summary>
    public string  Name = string.Empty;
    public bool    TargetUnused;
    public string  WorkingScene = string.Empty;
}

//------------------------------------------------------------------------------
[AttributeUsage( AttributeTargets.Class )]
public class UserComponentAttribute : Attribute
{
    public readonly string  Text;

    public UserComponentAttribute( string text )
    {
        Text = text;
    }
}

//------------------------------------------------------------------------------
[AttributeUsage( AttributeTargets.Field )]
public class UserPropertyAttribute : Attribute
{
    public readonly string  Text;

    public UserPropertyAttribute( string text )
    {
        Text = text;
    }
}
