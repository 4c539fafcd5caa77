/*
 * Wraps Unity's Debug logging with overloads that take one object or a composite format string
 * with arguments. The green, red and blue variants wrap the text in color tags. Mapping builds a
 * single log line from any number of values, ending each with "; " and expanding arrays in braces
 * through MappingArray.
 */
using System;
using System.Text;
using UnityEngine;

public static class DebugF
{
    /// <summary>
    /// Вывод значений переменных
    /// </summary>
    public static void Mapping(params object[] args)
    {
        StringBuilder result = new StringBuilder();

        // An empty call still logs a line, so it stays visible in the console.
        if (args.Length == 0)
        {
            result.Append("No items to mapping");
        }
        else
        {
            foreach (var arg in args)
            {
                if (arg == null)
                    result.Append("null; ");
                else if (arg is Array)
                    MappingArray(result, arg as Array);
                else
                    result.Append(arg.ToString() + "; ");
            }
        }
        Debug.Log(result.ToString());
    }

    private static void MappingArray(StringBuilder result, Array array)
    {
        if (array == null)
        {
            result.Append("{ null }");
            return;
        }

        if (array.Length == 0)
        {
            result.Append("{ }");
            return;
        }

        // The first element is written without a leading comma, so ", " appears only between
        // items.
        result.Append("{ " + array.GetValue(0).ToString());
        for (int i = 1; i < array.Length; i++)
            result.Append(", " + array.GetValue(i).ToString());
        result.Append(" }; ");
    }

    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void Log(string format, params object[] args)
    {
        Debug.Log(string.Format(format, args));
    }

    public static void LogGreen(object message)
    {
        // The color tags are Unity rich-text markup, so the console shows the message tinted
        // rather than showing the tags.
        Debug.Log("<color=green>" + message.ToString() + "</color>");
    }

    public static void LogGreen(string format, params object[] args)
    {
        Debug.Log("<color=green>" + string.Format(format, args) + "</color>");
    }

    public static void LogRed(object message)
    {
        Debug.Log("<color=red>" + message.ToString() + "</color>");
    }

    public static void LogRed(string format, params object[] args)
    {
        Debug.Log("<color=red>" + string.Format(format, args) + "</color>");
    }

    public static void LogBlue(object message)
    {
        Debug.Log("<color=blue>" + message.ToString() + "</color>");
    }

    public static void LogBlue(string format, params object[] args)
    {
        Debug.Log("<color=blue>" + string.Format(format, args) + "</color>");
    }

    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }

    public static void LogWarning(string format, params object[] args)
    {
        Debug.LogWarning(string.Format(format, args));
    }

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }

    public static void LogError(string format, params object[] args)
    {
        Debug.LogError(string.Format(format, args));
    }
}
