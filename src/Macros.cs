/*
 * Keeps an ordered list of placeholder keys, each with a function yielding its current text and a
 * description. Replace substitutes every key in a string, calling each function anew on every
 * call; DescriptionText lists keys with descriptions, built once and rebuilt after each Add.
 */
using Smooth.Pools;
using System;
using System.Collections.Generic;

public class Macros
{
    List<Element> elements;
    List<string> descriptions;

    public Macros() : this(0)
    {
    }

    public Macros(int capacity)
    {
        elements = new List<Element>(capacity);
        descriptions = new List<string>(capacity);
    }

    string descriptionText;
    public string DescriptionText
    {
        get
        {
            if (descriptionText == null)
            {
                descriptionText = BuildDescriptionText();
            }

            return descriptionText;
        }
    }

    public void Add(string key, string description, object value)
    {
        // Captures value and calls ToString at each Replace, so a null value fails only then.
        Add(key, description, () => value.ToString());
    }

    public void Add(string key, string description, Func<string> value)
    {
        var element = new Element
        {
            key = key,
            value = value
        };

        elements.Add(element);
        descriptions.Add(description);

        // Invalidating the description text to force a recalculation
        descriptionText = null;
    }

    public string Replace(string str)
    {
        var builder = StringBuilderPool.Instance.Borrow();
        builder.Append(str);

        int count = elements.Count;
        for (int i = 0; i < count; i++)
        {
            Element element = elements[i];
            // Runs in insertion order, so a later key also matches text inserted by an earlier
            // value.
            builder.Replace(element.key, element.value());
        }

        str = builder.ToString();
        StringBuilderPool.Instance.Release(builder);

        return str;
    }

    string BuildDescriptionText()
    {
        var builder = StringBuilderPool.Instance.Borrow();

        int count = elements.Count;
        for (int i = 0; i < count; i++)
        {
            builder.AppendFormat("{0} - {1}\n", elements[i].key, descriptions[i]);
        }

        // Drops the trailing newline, so two entries give two lines with no newline after the
        // second.
        string description = builder.Length > 0 ? builder.ToString(0, builder.Length - 1) : string.Empty;
        StringBuilderPool.Instance.Release(builder);
        return description;
    }

    class Element
    {
        public string key;
        public Func<string> value;
    }
}
