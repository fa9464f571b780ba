/*
 * Lets an instance of any subclass be tested directly in a condition, true when it is non-null.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class Nullable
{
    public static implicit operator bool(Nullable o)
    {
        return o != null;
    }
}
