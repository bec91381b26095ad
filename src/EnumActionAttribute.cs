using UnityEngine;

/// <summary>
/// Creates  a popup box for an enum property.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Method)]
public class EnumActionAttribute : PropertyAttribute
{
    public System.Type enumType;

    public EnumActionAttribute(System.Type enumType)
    {
        this.enumType = enumType;
    }
}
