using System;

/// <summary>
/// Marks a saved member that the automatic protobuf setup leaves to the code that saves it.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class IgnoreAutoProtobuf : Attribute
{
}
