/*
 * Declares PropertyAttribute markers for fields and methods; none of them holds any drawing logic.
 * Only the progress bar and the test button carry data, such as labels, the name of the method to
 * call and where the button is active.
 */
using System;
using UnityEngine;

public class BlendShapeAttribute : PropertyAttribute
{
}

public class EnumFlagsAttribute : PropertyAttribute
{
}

public class KeyActionAttribute : PropertyAttribute
{
}

public class AxisActionAttribute : PropertyAttribute
{
}

public class LayerAttribute : PropertyAttribute
{
}

public class ProgressBarAttribute : PropertyAttribute
{
    public bool hideWhenZero = false;
    public string label = null;
}

public class SceneAttribute : PropertyAttribute
{
}

[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
public class TestButtonAttribute : PropertyAttribute
{
    public string buttonLabel;
    public string methodName;

    public bool isActiveAtRuntime = true;
    public bool isActiveInEditor = true;

    /// <summary>
    /// order is the field inherited from PropertyAttribute, and it defaults to 1 here.
    /// AllowMultiple lets one method carry several buttons.
    /// </summary>
    public TestButtonAttribute(string buttonLabel, string methodName, int order = 1)
    {
        this.buttonLabel = buttonLabel;
        this.methodName = methodName;
        this.order = order;
    }
}
