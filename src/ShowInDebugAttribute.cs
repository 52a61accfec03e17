using System;

/// <summary>
/// Marks a field that the debug views show.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ShowInDebugAttribute : Attribute
{
}
