/*
 * Exposes a static Message method whose body ignores the string it receives.
 */
using UnityEngine;
using System;

public static class Environment
{
    public static void Message(string cheat)
    {
    }
}
