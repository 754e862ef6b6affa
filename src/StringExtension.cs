/*
 * String helpers for casing, spacing, splitting and joining words and lines, parsing enums by
 * name, and filling brace placeholders. The helpers that use a pooled StringBuilder borrow it and
 * release it within the same call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Smooth.Pools;

public static class StringExtension
{
	/// <summary>
	/// Upper-cases the first character and lower-cases the rest, so "hELLO" becomes "Hello". An
	/// empty string is returned unchanged.
	/// </summary>
	public static string ToCapitalized(this string str)
	{
		return str.Length > 0 ? Char.ToUpper(str[0]) + (str.Length > 1 ? str.Substring(1).ToLower() : string.Empty) : str;
	}

	//\u00a0 is a spacebar character used in Arabic texts, - should be redundant. Tested: also works with e.g. '\t' (tab).
	public static string TrimSpaces(this string str) => str.Trim().Aggregate(string.Empty, (acc, c) => c == ' ' && acc.Last() == ' ' ? acc : acc + c);

	public static string RemoveSpaces(this string str) => str.Aggregate(string.Empty, (acc, c) => c == ' ' ? acc : acc + c);

	/// <summary>
	/// Words splits on single spaces, so a run of spaces gives empty words, which ToCapitalized
	/// leaves empty.
	/// </summary>
	public static string ToCapitalizedWords(this string str) => string.Concat(Words(str).Select(ToCapitalized).Intersperse(" ").ToArray());

	public static IEnumerable<string> Words(this string source) => source.Split(' ').Select(s => s.Trim());

	public static IEnumerable<string> Lines(this string source) => source.Split('\n');

	/// <summary>
	/// Every line, the last one included, is followed by '\n', so ["a", "b"] gives "a\nb\n".
	/// </summary>
	public static string Unlines(this IEnumerable<string> lines)
	{
		var builder = StringBuilderPool.Instance.Borrow();
		string separator = "\n";

		foreach (var line in lines)
		{
			builder.Append(line);
			builder.Append(separator);
		}

		var ret = builder.ToString();
		StringBuilderPool.Instance.Release(builder);
		return ret;
	}

	/// <summary>
	/// Each element gets a trailing space and TrimEnd removes the final one, so ["a", "b"] gives "a
	/// b". TrimEnd also strips any whitespace at the end of the last element.
	/// </summary>
	public static string Unwords(this string[] source) => string.Concat(source.Select(s => s + " ").ToArray()).TrimEnd();

	public static string CamelToTitle(this string source)
	{
		char first = char.ToUpper(source.FirstOrDefault());
		string last = source.Tail().Aggregate(string.Empty, (acc, c) => char.IsUpper(c) ? acc + " " + c : acc + c);
		return first + last;
	}

	public static Maybe<T> ReadEnum<T>(this string source) => Enum<T>.Values.Find(t => t.ToString() == source);

	/// <summary>
	/// Replaces each {key} with selector applied to the trimmed key, so "Hi { name }!" gives "Hi "
	/// + selector("name") + "!". An unclosed brace takes the rest of the string as its key.
	/// </summary>
	public static string FormatSelect(this string source, Func<string, string> selector)
	{
		string result = string.Empty;
		for (int i = 0; i < source.Length; i++)
		{
			char c = source[i];
			if (c == '{')
			{
				// Skips the '{'. After the inner loop, i rests on '}', which the outer loop's ++i
				// then steps past.
				++i;
				string key = string.Empty;
				for (; i < source.Length && source[i] != '}'; ++i)
					key += source[i];
				result += selector(key.Trim());
			}
			else
				result += c;
		}
		return result;
	}

	public static string ToUpperFirstLetter(this string source)
	{
		var stringChars = source.ToCharArray();
		stringChars[0] = Char.ToUpper(stringChars[0]);
		return new string(stringChars);
	}

	/// <summary>
	/// Puts a space before each upper-case letter not already preceded by one, so "HelloWorld"
	/// becomes "Hello World" and "Hello World" is unchanged. The string must be non-empty, since
	/// index 0 is read directly.
	/// </summary>
	public static string InsertWhitespaceBeforeUpper(this string source)
	{
		var sb = StringBuilderPool.Instance.Borrow();
		sb.Append(source[0]);
		foreach (var i in Enumerable.Range(1, source.Length - 1))
		{
			if (Char.IsUpper(source[i]) && source[i-1] != ' ')
				sb.Append(' ');
			sb.Append(source[i]);
		}
		var result = sb.ToString();
		StringBuilderPool.Instance.Release(sb);
		return result;
	}

#region Format helpers
	public static string Format(this string format, object arg0)
	{
		return string.Format(format, arg0);
	}
	public static string Format(this string format, object arg0, object arg1)
	{
		return string.Format(format, arg0, arg1);
	}
	public static string Format(this string format, params object[] args)
	{
		return string.Format(format, args);
	}
#endregion
}
