using System;

/// <summary>
/// Marks a class that the save validator leaves out: its state is rebuilt, not saved.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class IgnoreSaveValidator : Attribute
{
}
