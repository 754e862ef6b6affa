using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// A log backend that keeps the latest messages Unity logs (errors with their stack traces).
/// </summary>
public class UnityLog
{
    private const int maxMessages = 500;

    private readonly Queue<string> messages = new Queue<string>();

    public UnityLog()
    {
        Application.logMessageReceived += OnLogMessageReceived;
    }

    private void OnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        bool isError = type == LogType.Error || type == LogType.Exception || type == LogType.Assert;
        messages.Enqueue(isError
            ? string.Format("[{0}] {1}\n{2}", type, condition, stackTrace)
            : string.Format("[{0}] {1}", type, condition));
        while (messages.Count > maxMessages)
        {
            messages.Dequeue();
        }
    }

    public string GetLogString()
    {
        var builder = new StringBuilder();
        foreach (var message in messages)
        {
            builder.AppendLine(message);
        }
        return builder.ToString();
    }
}
